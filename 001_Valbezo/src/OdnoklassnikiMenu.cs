/*
 * Shows the login state of the Odnoklassniki system on a menu: a connect button text plus the
 * player's name and picture. Login and logout handlers are attached the first time a navigation
 * switch reaches its middle on this screen, and each event just redraws the UI. Clicking connect
 * either starts a login or, when already logged in, opens a confirmation popup whose YesConfirm
 * callback logs out.
 */
using UnityEngine;

public class OdnoklassnikiMenu : MonoBehaviour 
{
	public AbstractValbezoPopup popupConfirm;
	
	[SerializeField]
	UILabel _connectButton;
	[SerializeField]
	UILabel _FbName;
	[SerializeField]
	UITexture _FbPict;

	/// <summary>
	/// Makes onSwitchMiddle attach the event handlers only once, however often the screen is
	/// visited.
	/// </summary>
	bool _bFirstTime = true;

    public void InitializeOdnoklassniki()
    {
        if (Valbezo.OdnoklassnikiSystem.Instance.IsEnabled)
        {
            Valbezo.OdnoklassnikiSystem ok = Valbezo.OdnoklassnikiSystem.Instance;

            // Already logged in: the login event will not fire for this menu, so OnLogin runs now.
            if (ok.IsLoggedIn) {
                OnLogin(true);
            }
            ok.loginCompletedEvent += OnLogin;

            ok.loggedOutEvent += OnLogout;
        }
    }

	void onSwitchMiddle()
	{
		if(_bFirstTime)
		{
			InitializeOdnoklassniki();
			_bFirstTime = false;
		}
		
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);

        updateUI();
    }

	void OnDestroy()
	{
		// Unsubscribing runs even when nothing was subscribed, which C# event removal tolerates.
		Valbezo.OdnoklassnikiSystem.Instance.loginCompletedEvent -= OnLogin;
		Valbezo.OdnoklassnikiSystem.Instance.loggedOutEvent -= OnLogout;
	}
	
	void OnEnable()
	{
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
	}
	
	void OnApplicationPause(bool bPause)
	{
	}
	
	void OnConnectClick()
	{
		if(Valbezo.OdnoklassnikiSystem.Instance.IsEnabled)
		{
			Valbezo.OdnoklassnikiSystem ok = Valbezo.OdnoklassnikiSystem.Instance;
			
			if(ok.IsLoggedIn)
			{
				string[] param = new string[4];
				param[0] = "FacebookMenu_DisconnectConfirmTitle";
				param[1] = "FacebookMenu_DisconnectConfirmDesc";
				param[2] = name;
				param[3] = "YesConfirm";
				NotificationsManager.AskForPopup(popupConfirm, (PopupArguments)param, false);
			}
			else
			{
				ok.Login(null);
			}
		}
	}
	
	void YesConfirm()
	{
		if(Valbezo.OdnoklassnikiSystem.Instance.IsLoggedIn)
		{
			Valbezo.OdnoklassnikiSystem.Instance.Logout();
			
			updateUI();
		}
	}
	
	void updateUI()
	{
		if(Valbezo.OdnoklassnikiSystem.Instance.IsLoggedIn)
		{
			_connectButton.text = Valbezo.ValbezoLocManager.GetLocalisation("FacebookMenu_Connected");
			
			// The name and picture arrive in a callback. A null texture leaves the previous
			// picture in place.
			Valbezo.OdnoklassnikiSystem.Instance.ProfileDetailsHelper.GetProfileNameAndPicture("me", (string res, string id, Texture2D texture) => {
				_FbName.text = res;
				if (texture != null) {
					_FbPict.mainTexture = texture;
				}
			});
		}
		else
		{
			_connectButton.text = Valbezo.ValbezoLocManager.GetLocalisation("FacebookMenu_Connect");
			_FbName.text = "";
			_FbPict.mainTexture = null;
		}
	}
	
	void OnLogin(bool succeed)
	{
		updateUI();
	}
	
	void OnLogout()
	{
		updateUI();
	}
}
