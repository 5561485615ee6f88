/*
 * Start-up step for the age check: once the legal terms system has initialized, it finishes at
 * once if the age criterion is already set, and otherwise shows the serialized popup and finishes
 * when the player answers.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerCOPPA : SystemInitializer {
	
	[SerializeField]
	private COPPAPopup _coppaPopup = null;
	
	public override string Name{
		get{
			return "COPPA";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.LegalTermsSystem.Instance.Initialize( delegate() {
			if (! Valbezo.LegalTermsSystem.Instance.IsAgeCriteriaSet)
			{
				if (_coppaPopup != null)
				{
					// The popup receives two actions, yes and then no. Yes marks the criterion as
					// met. No either quits the app without calling back, when the build variable
					// asks for that, or marks the criterion as not met and finishes.
					NotificationsManager.AskForPopup(_coppaPopup, new object[] { new System.Action(delegate()
                    {
                        Valbezo.LegalTermsSystem.Instance.AgeCriteriaMet = true;
                        finishCallback.Invoke();
                        return;
                    }), new System.Action(delegate()
                    {
                        if(BuildConfigVariables.Instance.GetVariableAsBool("valbezo.legalterms.forcequitonno"))
                        {
                            Application.Quit();
                        }
                        else
                        {
                            Valbezo.LegalTermsSystem.Instance.AgeCriteriaMet = false;
                            finishCallback.Invoke();
                        }
                        return;
                    }) }, false);

                }
				else
				{
					// Without a popup, the criterion is set to not met and start-up continues.
					ValbezoDebug.LogError("[SystemsInitializationStage] No COPPA popup!!");
					
					Valbezo.LegalTermsSystem.Instance.AgeCriteriaMet = false;
					finishCallback.Invoke();
				}
			}
			else
			{
				finishCallback.Invoke();
			}
		});
	
	}
}
