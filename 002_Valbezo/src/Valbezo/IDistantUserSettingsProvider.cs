/*
 * A cloud-save service for the player's UserSettings (Google Play saved games, ...): answers come
 * back as DistantUserSettingsResult.
 */
using System;

namespace Valbezo
{
	public interface IDistantUserSettingsProvider
	{
		void Initialize(Action<DistantUserSettingsResult> OnConflictDetectedByDistantSaveProvider);

		void SaveOnServer(UserSettings saveData, Action<DistantUserSettingsResult> onComplete);

		void LoadFromServer(Action<DistantUserSettingsResult> onComplete);

		/// <summary>
		/// Sends the save chosen after a Conflicting answer, with that answer's resultToken.
		/// </summary>
		void ResolveConflict(UserSettings resolvedSave, string conflictToken, Action<DistantUserSettingsResult> onComplete);

		void CleanSave(Action<EUserSettingsResult> onComplete);
	}
}
