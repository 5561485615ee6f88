using System.Collections.Generic;

namespace Valbezo.Utils
{
	/// <summary>
	/// Character data (text or CDATA) inside an element; it has no children and no attributes.
	/// </summary>
	public class XMLTextNode : IXMLNode
	{
		private string _text;
		private List<IXMLNode> _children = new List<IXMLNode>();
		private List<XMLAttribute> _attributes = new List<XMLAttribute>();

		public XMLTextNode(string text)
		{
			_text = text;
		}

		public XMLNodeType type { get { return XMLNodeType.CHARDATA; } }
		public string value { get { return _text; } }
		public List<IXMLNode> Children { get { return _children; } }
		public List<XMLAttribute> Attributes { get { return _attributes; } }
	}
}
