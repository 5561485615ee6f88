/*
 * A game-centre driver (Game Circle, Google Play games services, debug): what UserGameCenter needs
 * from any of them.
 */
using System;

namespace Valbezo
{
	public interface IUserGameCenter
	{
		void Initialize(Action<EUserGameCenterResult> completionCallback);

		bool IsSignedIn();
	}
}
