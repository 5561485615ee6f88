/*
 * Facebook menu that logs the player in or out, shows their profile name and picture, and pays a
 * one-time currency bonus for each of three liked pages. Like states come from
 * LikesHelper.RequestLikes, which runs after a successful login, on enable and on resume.
 * _isAskingLike keeps at most one request pending, and LikesConfirmation clears it. Rewards are
 * recorded in the save per page ID, so each page pays only once across sessions. updateUI redraws
 * everything from the three liked flags and the login state.
 */
using UnityEngine;
using Valbezo;

public class FacebookMenu : MonoBehaviour 
{
    /// <summary>
    /// Page IDs used for the like checks and as part of each page's reward save key.
    /// </summary>
    private const string ValbezoID    = "YOUR_FIRST_PAGE_ID";
    private const string AMAID      = "YOUR_SECOND_PAGE_ID";
    private const string HOGID      = "YOUR_THIRD_PAGE_ID";
        
    /// <summary>
    /// Shown by OnConnectClick to confirm logout. It receives title and description keys, this
    /// object's name, and the YesConfirm method name.
    /// </summary>
    public AbstractValbezoPopup popupConfirm = null;

    [SerializeField]
    private UILabel _connectButton = null;

    [SerializeField]
    private UILabel _likeDescription = null;
    
    [SerializeField]
    private UISprite _HOGLike  = null;
    [SerializeField]
    private UISprite _AMALike  = null;
    [SerializeField]
    private UISprite _ValbezoLike = null;

    [SerializeField]
    private UILabel _HOGLikeAmount  = null;
    [SerializeField]
    private UILabel _AMALikeAmount  = null;
    [SerializeField]
    private UILabel _ValbezoLikeAmount = null;

    [SerializeField]
    private UISprite _HOGLikeAmountCoins = null;
    [SerializeField]
    private UISprite _AMALikeAmountCoins = null;
    [SerializeField]
    private UISprite _ValbezoLikeAmountCoins = null;

    //card
    [SerializeField]
    private UILabel _FbName = null;
    [SerializeField]
    private UITexture _FbPict = null;

    private bool _isValbezoPageLiked = false;
    private bool _isAMAPageLiked = false;
    private bool _isHOGPageLiked = false;

    private bool _isAskingLike = false;

    /// <summary>
    /// Bonus paid per liked page, also shown as the amount on each page's reward label.
    /// </summary>
    public int GivenBonusDollar = 500;
    private bool _bFirstTime = true;

    /// <summary>
    /// If the player is already logged in, the login handling runs at once; the subscriptions then
    /// cover later logins and logouts.
    /// </summary>
    public void InitializeFacebook()
    {
        if(FacebookSystem.Instance.IsEnabled)
        {
            FacebookSystem fbSystem = FacebookSystem.Instance;

            if (fbSystem.IsLoggedIn) {
                OnFacebookLogin (true);
            }
            fbSystem.loginCompletedEvent += OnFacebookLogin;

            //event
            fbSystem.loggedOutEvent += OnFacebookLogout;
        }
    }

    void onSwitchMiddle()
    {
        // _bFirstTime limits the subscription to the first call, so handlers are not added twice.
        if (_bFirstTime)
        {
            InitializeFacebook();
            _bFirstTime = false;
        }


        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
		
		if (_likeDescription != null)
		{
			_likeDescription.text  = ValbezoLocManager.GetLocalisation("FacebookMenu_Description");
		}
		
        updateUI();
    }

    void OnDestroy ()
    {
        FacebookSystem.Instance.loginCompletedEvent -= OnFacebookLogin;
        FacebookSystem.Instance.loggedOutEvent -= OnFacebookLogout;
    }

    void OnEnable () {
        // Skipped while a like request is pending, so repeated enables do not stack requests.
        if (FacebookSystem.Instance.IsLoggedIn && !_isAskingLike) {
            _isAskingLike = true;
            ValbezoDebug.Log ("OnEnable RequestLikes");
            FacebookSystem.Instance.LikesHelper.RequestLikes ((res) => {
                LikesConfirmation(res);
            }, new string[] { HOGID, AMAID, ValbezoID });
        }
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);

    }

    void OnApplicationPause(bool bPause)
    {
        // On resume the likes are requested again, so likes made while the app was in the
        // background are picked up.
        if (!bPause)
        {
            if (!_isAskingLike && FacebookSystem.Instance.IsLoggedIn)
            {
                _isAskingLike = true;
                FacebookSystem.Instance.LikesHelper.RequestLikes((res) =>
                {

                    LikesConfirmation(res);
                }, new string[] { HOGID, AMAID, ValbezoID });
            }
        }
    }

    /// <summary>
    /// Reads the save flag FacebookPageLikedAndRewarded_ plus the page ID; only a stored 1 blocks
    /// the reward. The flag is written only when Shop.Instance exists, so without a shop the page
    /// stays eligible for the next check.
    /// </summary>
    private void GiveBonusMoneyOnce(string page)
    {
        ValbezoDebug.Log(page + " was liked !");
        int alreadyLiked;


        bool wasLiked = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.SAVE, "FacebookPageLikedAndRewarded_" + page, out alreadyLiked);

		if(wasLiked && alreadyLiked==1) {
            return;
		}

        if (Shop.Instance != null)
        {
            ValbezoDebug.Log("Player gains money !");
            Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(GivenBonusDollar);
            alreadyLiked = 1;
            UserSettingsSystem.CurrentSave.SetStoredValue (EEnvDict.SAVE, "FacebookPageLikedAndRewarded_" + page, alreadyLiked);
        }
    }

    private void OnConnectClick()
    {     

        if (FacebookSystem.Instance.IsEnabled)
        {
            FacebookSystem fbSystem = FacebookSystem.Instance;

            if (fbSystem.IsLoggedIn)
            {
                string[] args = new string[4];
                args[0] = "FacebookMenu_DisconnectConfirmTitle";
                args[1] = "FacebookMenu_DisconnectConfirmDesc";
                // args[2] is this GameObject's name and args[3] is the name of YesConfirm.
                args[2] = name;
                args[3] = "YesConfirm";

                NotificationsManager.AskForPopup(popupConfirm, args, false);
            }
            else
            {
                // The outcome arrives through loginCompletedEvent and is handled by
                // OnFacebookLogin.
                fbSystem.Login(string.Empty, null);
            }
        }
    }

    /// <summary>
    /// Named in the confirm popup's arguments. It logs out only if the player is still logged in,
    /// then redraws.
    /// </summary>
    private void YesConfirm() {
        if(FacebookSystem.Instance.IsLoggedIn)
        {
            FacebookSystem.Instance.Logout ();
            updateUI ();
        }
    }

    private void OnHOGLikeClick()
    {
        Application.OpenURL ("https://www.facebook.com/YOUR_THIRD_PAGE_ID");
    }

    private void OnAMALikeClick()
    {
        Application.OpenURL ("https://www.facebook.com/YOUR_SECOND_PAGE_ID");
    }
    
    private void OnValbezoLikeClick()
    {
        Application.OpenURL ("https://www.facebook.com/YOUR_FIRST_PAGE_ID");
    }

	/// <summary>
	/// A liked page shows its like sprite and hides its reward amount and coin icon; an unliked
	/// page shows the reverse. The name and picture are filled in when their callbacks return.
	/// </summary>
	private void updateUI(){
        _HOGLikeAmount.text = GivenBonusDollar.ToString();
        _AMALikeAmount.text = GivenBonusDollar.ToString();
        _ValbezoLikeAmount.text = GivenBonusDollar.ToString();

		_HOGLike.enabled = _isHOGPageLiked;		
		_AMALike.enabled = _isAMAPageLiked;
		_ValbezoLike.enabled = _isValbezoPageLiked;

        _HOGLikeAmount.enabled = !_isHOGPageLiked;
        _HOGLikeAmountCoins.enabled = !_isHOGPageLiked;
        _AMALikeAmount.enabled = !_isAMAPageLiked;
        _AMALikeAmountCoins.enabled = !_isAMAPageLiked;
        _ValbezoLikeAmount.enabled = !_isValbezoPageLiked;
        _ValbezoLikeAmountCoins.enabled = !_isValbezoPageLiked;

        if (FacebookSystem.Instance.IsLoggedIn)
        {

            _connectButton.text = ValbezoLocManager.GetLocalisation("FacebookMenu_Connected");

            FacebookSystem.Instance.ProfileDetailsHelper.GetProfileName("me", (string res, string id) => 
            {
                _FbName.text = res;
            });

            FacebookSystem.Instance.ProfileDetailsHelper.GetTextureFromFbId("me", (success, id, texture) =>
            {
                if (success)
                {
                    _FbPict.mainTexture = texture;
                }
            });

        }
        else
        {
            _connectButton.text = ValbezoLocManager.GetLocalisation("FacebookMenu_Connect");

            _FbName.text = string.Empty;
            _FbPict.mainTexture = null;
        }
	}

    /// <summary>
    /// On failure the liked flags keep their previous values. The UI is still redrawn and the
    /// pending flag is cleared, so a later request can run.
    /// </summary>
    void LikesConfirmation(bool success)
    {
        FacebookSystem fbSystem = FacebookSystem.Instance;

        ValbezoDebug.Log("[Facebook][Menu] Likes Confirmation : " + success);

        if (success)
        {
            _isHOGPageLiked = fbSystem.LikesHelper.IsLiked(HOGID);
            _isAMAPageLiked = fbSystem.LikesHelper.IsLiked(AMAID);
            _isValbezoPageLiked = fbSystem.LikesHelper.IsLiked(ValbezoID);
            if (_isHOGPageLiked)
            {
                GiveBonusMoneyOnce(HOGID);
            }

            if (_isAMAPageLiked)
            {
                GiveBonusMoneyOnce(AMAID);
            }

            if (_isValbezoPageLiked)
            {
                GiveBonusMoneyOnce(ValbezoID);
            }
        }

        updateUI();

        _isAskingLike = false;
    }

    /// <summary>
    /// A failed login only redraws. A successful one starts a like check unless one is already
    /// pending.
    /// </summary>
    private void OnFacebookLogin(bool succeed)
    {
        if (!_isAskingLike && succeed)
        {
            _isAskingLike = true;

            ValbezoDebug.Log("OnFacebookLogin RequestLikes");
            FacebookSystem.Instance.LikesHelper.RequestLikes(LikesConfirmation, new string[] { HOGID, AMAID, ValbezoID });
        }

        updateUI();
    }

    private void OnFacebookLogout()
    {
        updateUI();
    }
}
