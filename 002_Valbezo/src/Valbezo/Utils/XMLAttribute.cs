/*
 * A name and value pair copied from an XML element's attribute.
 */
namespace Valbezo.Utils
{
	public class XMLAttribute
	{
		public readonly string name;
		public readonly string value;

		public XMLAttribute(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}
}
