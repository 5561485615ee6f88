using System.Collections.Generic;

namespace Valbezo.Utils
{
	/// <summary>
	/// A node of a parsed XML document: an element (value = its tag name) or character data
	/// (value = the text).
	/// </summary>
	public interface IXMLNode
	{
		XMLNodeType type { get; }
		string value { get; }
		List<IXMLNode> Children { get; }
		List<XMLAttribute> Attributes { get; }
	}
}
