/*
 * Which Facebook pages the player likes. Facebook sign-in is not available here, so the likes can
 * never be read: requests fail and no page is known as liked.
 */
using System;

namespace Valbezo
{
	public class FacebookLikesHelper
	{
		/// <summary>
		/// Asks which of the given pages the player likes; answers whether the likes could be read.
		/// </summary>
		public void RequestLikes(Action<bool> callback, string[] pageIds)
		{
			ValbezoDebug.Log("[FacebookSystem] No session: likes of " + (pageIds == null ? 0 : pageIds.Length) + " page(s) cannot be read.");
			if (callback != null)
			{
				callback(false);
			}
		}

		/// <summary>
		/// Without a session no like has been read, so no page is known as liked.
		/// </summary>
		public bool IsLiked(string pageId)
		{
			return false;
		}
	}
}
