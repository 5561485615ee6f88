/*
 * Button handlers for the about screen: support opens a prefilled mail draft, and the three legal
 * buttons open the URLs held by LegalTermsSystem. Arriving on the screen hides the top banner.
 */
using ValbezoDispatcher;
using ValbezoWinRT;
using UnityEngine;
using ValbezoNative;
using Valbezo;

public class AboutMenu : MonoBehaviour {

	void OnSupportClick()
	{
		Application.OpenURL ("mailto:support@publisher.example?subject=Hills%20of%20Glory%203D%20Android");
	}

	void onSwitchMiddle()
	{
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
	}

	void OnEulaClick()
	{
		Application.OpenURL(Valbezo.LegalTermsSystem.Instance.UrlEULA);
	}

	void OnPrivacyPolicyClick()
	{
		Application.OpenURL(Valbezo.LegalTermsSystem.Instance.UrlPrivacyPolicy);
	}

	void OnTosClick()
	{
		Application.OpenURL(Valbezo.LegalTermsSystem.Instance.UrlTermsOfService);
	}
}
