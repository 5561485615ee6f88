/*
 * Sign-in contract: sign in with a result callback, sign out, and read the player name.
 */
using UnityEngine;

namespace Valbezo {
	internal interface IUserSignIn {

		void SignIn(System.Action<EUserGameCenterResult> completionCallback);
		void SignOut();

		string GetPlayerName();
	}

}
