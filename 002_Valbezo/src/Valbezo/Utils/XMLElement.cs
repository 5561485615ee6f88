using System.Collections.Generic;
using System.Xml;

namespace Valbezo.Utils
{
	/// <summary>
	/// An element with its attributes and, in document order, its child elements and text;
	/// comments and whitespace between elements are left out.
	/// </summary>
	public class XMLElement : IXMLNode
	{
		private string _name;
		private List<IXMLNode> _children = new List<IXMLNode>();
		private List<XMLAttribute> _attributes = new List<XMLAttribute>();

		public XMLElement(XmlElement element)
		{
			_name = element.Name;

			foreach (XmlAttribute attribute in element.Attributes)
			{
				_attributes.Add(new XMLAttribute(attribute.Name, attribute.Value));
			}

			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					_children.Add(new XMLElement((XmlElement)child));
				}
				else if (child is XmlText || child is XmlCDataSection)
				{
					_children.Add(new XMLTextNode(child.Value));
				}
			}
		}

		public XMLNodeType type { get { return XMLNodeType.ELEMENT; } }
		public string value { get { return _name; } }
		public List<IXMLNode> Children { get { return _children; } }
		public List<XMLAttribute> Attributes { get { return _attributes; } }
	}
}
