/*
 * The legal terms: the player's answer to the age question (COPPA), kept in the save store under
 * Options/AgeCriteriaMet and saved at once, and the addresses of the legal documents, read from the
 * build configuration.
 */
using System;

namespace Valbezo
{
	public class LegalTermsSystem : LegalTermsVisitor
	{
		private const string AGE_CRITERIA_KEY = "AgeCriteriaMet";

		private static LegalTermsSystem _instance;

		public static LegalTermsSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LegalTermsSystem();
				}
				return _instance;
			}
		}

		private LegalTermsSystem()
		{
		}

		public void Initialize(Action completionAction)
		{
			ValbezoDebug.Log("[LegalTermsSystem] Age criteria " + (IsAgeCriteriaSet ? (AgeCriteriaMet ? "met" : "not met") : "not answered yet"));

			if (completionAction != null)
			{
				completionAction();
			}
		}

		/// <summary>
		/// True once the age question has been answered, whatever the answer.
		/// </summary>
		public bool IsAgeCriteriaSet
		{
			get
			{
				bool met;
				return UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, AGE_CRITERIA_KEY, out met);
			}
		}

		public bool AgeCriteriaMet
		{
			get
			{
				bool met;
				return UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, AGE_CRITERIA_KEY, out met) && met;
			}
			set
			{
				ValbezoDebug.Log("[LegalTermsSystem] Age criteria answered: " + (value ? "met" : "not met"));
				UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, AGE_CRITERIA_KEY, value);
				UserSettingsSystem.Instance.Save();
			}
		}

		public string UrlEULA
		{
			get { return BuildConfigVariables.Instance.GetVariable("valbezo.legalterms.url.eula"); }
		}

		public string UrlPrivacyPolicy
		{
			get { return BuildConfigVariables.Instance.GetVariable("valbezo.legalterms.url.privacypolicy"); }
		}

		public string UrlTermsOfService
		{
			get { return BuildConfigVariables.Instance.GetVariable("valbezo.legalterms.url.termsofservice"); }
		}
	}
}
