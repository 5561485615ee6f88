/*
 * Answer of a Facebook request (graph API call, feed dialog): the response text, or the error text
 * (null when none).
 */
namespace Valbezo
{
	public class ValbezoFBResult
	{
		public ValbezoFBResult(string text, string error)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
	}
}
