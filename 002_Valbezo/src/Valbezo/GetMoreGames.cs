/*
 * The "more games" page of the publisher: it comes from an online service that is not reachable
 * here, so there is never a page to display.
 */
namespace Valbezo
{
	public class GetMoreGames
	{
		private static GetMoreGames _instance;

		public static GetMoreGames instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GetMoreGames();
				}
				return _instance;
			}
		}

		private GetMoreGames()
		{
		}

		/// <summary>
		/// Displays the more-games page; returns whether a page was displayed.
		/// </summary>
		public bool DisplayGMG()
		{
			ValbezoDebug.Log("[GetMoreGames] No more-games service on this platform: nothing displayed.");
			return false;
		}
	}
}
