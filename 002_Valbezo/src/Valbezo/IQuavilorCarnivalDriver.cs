/*
 * A rewards-service driver (Android plugin or in-memory fake) that QuavilorCarnivalSystem forwards
 * to.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	interface IQuavilorCarnivalDriver
	{
		void Initialize(Action onInitComplete);

		bool IsLoggedIn
		{
			get;
		}

		/// <summary>
		/// Answers with the prizes waiting to be given to the player.
		/// </summary>
		void Connect(Action<EQuavilorCarnivalResult, List<QuavilorCarnivalPrize>> onComplete);

		void MarkPrizesDelivered(List<QuavilorCarnivalPrize> prizes, Action<EQuavilorCarnivalResult> onComplete);

		void GetCurrentCarnivalActivity(Action<EQuavilorCarnivalResult, QuavilorCarnivalActivity> onComplete);

		void RequestCurrentCarnivalActivityCompletion(Action<EQuavilorCarnivalResult> onComplete);

		void ShowCarnivalApp();
	}
}
