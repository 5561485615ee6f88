using System.Xml;

namespace Valbezo.Utils
{
	/// <summary>
	/// Parses an XML text; Parse returns the root element, or null when the text is not XML.
	/// </summary>
	public class XMLParser
	{
		private string _content;

		public XMLParser(string content)
		{
			_content = content;
		}

		public XMLElement Parse()
		{
			XmlDocument document = new XmlDocument();
			try
			{
				document.LoadXml(_content);
			}
			catch (XmlException e)
			{
				ValbezoDebug.LogError("[XMLParser] Invalid XML: " + e.Message);
				return null;
			}
			return new XMLElement(document.DocumentElement);
		}
	}
}
