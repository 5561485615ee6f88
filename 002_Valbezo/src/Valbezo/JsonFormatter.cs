/*
 * Pretty-prints a JSON string, outside string literals only. It adds a line break and four-space
 * indents after opening brackets, before closing brackets and after commas, and a space after
 * colons. Every other character, including existing whitespace, is copied unchanged.
 */
using System.Text;
using System.Linq;
using Valbezo.Extensions;

namespace Valbezo
{
	/// <summary>
	/// This is an simple json formatter class that will
	/// work in all environments within the Unity application.
	/// </summary>
	public class JsonFormatter
	{
		const string INDENT_STRING = "    ";

		public static string FormatJson(string str)
		{
			int indent = 0;
			bool quoted = false;
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < str.Length; i++)
			{
				char ch = str[i];
				switch (ch)
				{
				case '[':
				case '{':
					sb.Append(ch);
					if (!quoted)
					{
						sb.AppendLine();
						// Raises the level first, then appends INDENT_STRING once per level.
						Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
					}
					break;
				case ']':
				case '}':
					if (!quoted)
					{
						sb.AppendLine();
						Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
					}
					sb.Append(ch);
					break;
				case '"':
					sb.Append(ch);
					bool escaped = false;
					int index = i;
					// Counts the backslashes just before the quote, and an odd count means the
					// quote is escaped. For \\" (two backslashes) the quote still ends the string.
					while (index > 0 && str[--index] == '\\')
						escaped = !escaped;
					if (!escaped)
						quoted = !quoted;
					break;
				case ',':
					sb.Append(ch);
					if (!quoted)
					{
						sb.AppendLine();
						Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
					}
					break;
				case ':':
					sb.Append(ch);
					if (!quoted)
						sb.Append(" ");
					break;
				default:
					sb.Append(ch);
					break;
				}
			}
			return sb.ToString();
		}
	}
}
