/*
 * Tells an element node from a text node in parsed XML.
 */
namespace Valbezo.Utils
{
	public enum XMLNodeType
	{
		ELEMENT,
		CHARDATA
	}
}
