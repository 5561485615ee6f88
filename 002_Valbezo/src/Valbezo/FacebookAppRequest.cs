/*
 * Facebook app requests (invitations and gifts between players): who may receive one, and a
 * request as the player receives it.
 */
namespace Valbezo
{
	public static class FacebookAppRequest
	{
		/// <summary>
		/// Which friends the request dialog lists.
		/// </summary>
		public enum FacebookAppRequestFilter
		{
			all
		}

		public class AppRequestData
		{
			public string id;
			public string fromName;
			public string data;
		}
	}
}
