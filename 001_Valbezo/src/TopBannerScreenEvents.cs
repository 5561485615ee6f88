/*
 * Drives the top banner: the money label, the XP bar with its grade, the player name and picture,
 * the free-coins and promo buttons, and the ad banner. OnEnable subscribes to money and
 * notification events, fills every field from shop and score data, shows the ad banner and
 * instantiates a banner object. OnDisable hides and destroys that object and removes the
 * notification handlers. Update keeps button visibility in step with the flags and the game state.
 * After a mission, DisplayXPAnimation chains a "+XP" scale tween, then the counter and bar fill,
 * then EndXpUpdate, which redraws the final state and raises XpAnimationFinished.
 */
using UnityEngine;
using System;
using Valbezo;

public class TopBannerScreenEvents : MonoBehaviour
{
	public UILabel _LabelMoney;
	public UILabel labelGrade;

	public UIAnchor refAnchorForPopup;
	public UIButton offerButton;
	[SerializeField]
	private UIButton _promoButton;

    [SerializeField]
    private UISprite _xpBar;
    [SerializeField]
    private UILabel _xpStats;
    [SerializeField]
    private UILabel _xpLevelThreshold;
    [SerializeField]
    private UILabel _xpWon;
	[SerializeField]
	private UISprite _gradeSprite;
	[SerializeField]
	private UILabel _profileName;
	[SerializeField]
	private UITexture _profilePict;
	
	[SerializeField]
	private GameObject _bannerAds;
	private GameObject _bannerAdsInstance;
	
	public AbstractValbezoPopup popupDollar;

	private UIPanel _localPopupCommon;
	private UIPanel _localPopupDollar;
	private bool _bHideOfferWall = false;
    private bool _promosEnable = true;
    private bool _freeEnable = true;

    /// <summary>
    /// Awake sets this to the banner that woke most recently. The profile callbacks write through
    /// it, so they update whichever banner is current when they return.
    /// </summary>
    private static TopBannerScreenEvents _instance = null;
    public static TopBannerScreenEvents Instance { get { return _instance; } }

    public delegate void XpAnimationFinishedHandler();
    public event XpAnimationFinishedHandler XpAnimationFinished;

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Runs when all popups or all floating texts finish. Ads are disabled first if the no-ads item
    /// is owned. The banner is shown again only if neither kind is still on screen.
    /// </summary>
    void RelaunchAds()
    {
        GameItem NoAdsItem = Shop.Instance.GetGameItem("NoAdvertisementItem");
        if (NoAdsItem != null && NoAdsItem.IsOwned)
            Ads.Instance.DisableAds();
        
        if (!NotificationsManager.DisplayingPopup && !NotificationsManager.DisplayingFloatingText)
            Ads.Instance.ShowBanner(name);
    }

    void OnEnable() 
	{
		// These handlers are removed in OnDisable, so enabling the banner again does not stack
		// them.
		NotificationsManager.AllPopupAreFinished += RelaunchAds;
		NotificationsManager.AllFloatingTextAreFinished += RelaunchAds;
		
		Shop.Instance.moneyHasChangedEvent += MoneyHasChanged;
		_LabelMoney.text = Shop.Instance.CurrentMoney.ToString();

		ValbezoDebug.Log("[Ads] Valbezo.Ads.ShowBanner.");
        GameItem NoAdsItem = Shop.Instance.GetGameItem("NoAdvertisementItem");
        if (NoAdsItem != null && NoAdsItem.IsOwned)
            Ads.Instance.DisableAds();
		Ads.Instance.ShowBanner(name);

        ScoreManager.LevelInfo currentLevelInfo = ScoreManager.GetCurrentLevelInfo();
        ManageXp(currentLevelInfo);
        ValbezoDebug.Log("[Gameplay] Current XP " + currentLevelInfo.currentXp);

        _xpWon.text = string.Empty;
        _xpWon.gameObject.SetActive(false);
        _xpWon.GetComponent<TweenScale>().enabled = false;
		
		ValbezoDebug.Log("[TopBanner] OfferWall is "+Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.OfferWall));
		// Read once per enable; Update uses this flag to hide or show the free-coins button.
		_bHideOfferWall = !Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.OfferWall);
		
		_promosEnable = PromoMenuScreen.HasAtLeastOneOffer();

        offerButton.isEnabled = _freeEnable;
        _promoButton.isEnabled = _promosEnable;
		
		UpdateConnectionUI();
		
		// OnDisable destroys this instance, so each enable creates exactly one.
		_bannerAdsInstance = (GameObject)Instantiate(_bannerAds);
		NavigationManager.SetActiveState(_bannerAdsInstance.transform, true);
    }
	
	public void UpdateConnectionUI()
	{
		// The name comes from the first signed-in service in this order: Google Play, Facebook,
		// Odnoklassniki. With none signed in, the name is cleared. The picture is handled
		// separately below: Facebook fetches it, Odnoklassniki already delivered it with the name,
		// and otherwise it is cleared.
		if(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice") && UserGameCenter.Instance.IsSignedIn())
		{
			// google play user
			_profileName.text = UserGameCenter.Instance.GetPlayerName();
		}
		else if(FacebookSystem.Instance.IsLoggedIn)
		{
			// facebook user
			FacebookSystem.Instance.ProfileDetailsHelper.GetProfileName("me", delegate(string res, string id)
			{
				TopBannerScreenEvents._instance._profileName.text = res;
			});
		}
		else if(OdnoklassnikiSystem.Instance.IsLoggedIn)
		{
			OdnoklassnikiSystem.Instance.ProfileDetailsHelper.GetProfileNameAndPicture("me",
				delegate(string res, string id, Texture2D texture)
			{
				TopBannerScreenEvents._instance._profileName.text = res;
				
				if(texture != null)
				{
					_profilePict.mainTexture = texture;
					// With a picture, the grade and name labels move to x 153. Without one, only
					// the grade label moves back to x 89 and the name label stays where it is.
					labelGrade.transform.localPosition = new Vector3(153, labelGrade.transform.localPosition.y, 0);
					_profileName.transform.localPosition = new Vector3(153, _profileName.transform.localPosition.y, 0);
				}
			});
		}
		else
		{
			_profileName.text = string.Empty;
		}
		
		// picture part
		if(FacebookSystem.Instance.IsLoggedIn)
		{
			FacebookSystem.Instance.ProfileDetailsHelper.GetTextureFromFbId("me",
				delegate(bool success, string id, Texture2D texture)
			{
				if(success)
				{
					_profilePict.mainTexture = texture;
					labelGrade.transform.localPosition = new Vector3(153, labelGrade.transform.localPosition.y, 0);
					_profileName.transform.localPosition = new Vector3(153, _profileName.transform.localPosition.y, 0);
				}
			});
		}
		else if(OdnoklassnikiSystem.Instance.IsLoggedIn)
		{
		}
		else
		{
			_profilePict.mainTexture = null;
			labelGrade.transform.localPosition = new Vector3(89, labelGrade.transform.localPosition.y, 0);
		}
	}

	void OnDisable()
	{
		ValbezoDebug.Log("[Ads] Valbezo.Ads.HideBanner.");
		Ads.Instance.HideBanner();
		
		Destroy(_bannerAdsInstance);
		
		NotificationsManager.AllPopupAreFinished -= RelaunchAds;
		NotificationsManager.AllFloatingTextAreFinished -= RelaunchAds;
		Shop.Instance.moneyHasChangedEvent -= MoneyHasChanged;
	}

	public void MoveEnvelope() // Call from anywhere in order to move the envelope of Free $$
	{
		// save Rotation
		Quaternion currentRotation = offerButton.transform.localRotation;
		
		// Every tween on the button restarts from its beginning. The rotation saved above is then
		// put back, so the restart does not change the button's current angle.
		UITweener[] uiTweeners = offerButton.GetComponents<UITweener>();
		foreach(UITweener uiTweener in uiTweeners)
		{
			uiTweener.ResetToBeginning();
			uiTweener.enabled = true;
		}
		
		// keep Rotation
		offerButton.transform.localRotation = currentRotation;
		
		// save Rotation
		currentRotation = _promoButton.transform.localRotation;
		
		uiTweeners = _promoButton.GetComponents<UITweener>();
		foreach(UITweener uiTweener in uiTweeners)
		{
			uiTweener.ResetToBeginning();
			uiTweener.enabled = true;
		}
		
		// keep Rotation
		_promoButton.transform.localRotation = currentRotation;
	}

    public void EnablePromosOffers(bool enable)
    {
        // The promo button also needs at least one offer, so passing true can still leave it
        // disabled; the free-coins button follows enable directly.
        _promosEnable = enable && PromoMenuScreen.HasAtLeastOneOffer();
        _promoButton.isEnabled = _promosEnable;
        _freeEnable = enable;
        offerButton.isEnabled = _freeEnable;
    }

    public void SetInPromoMenu(bool inPromoMenu)
    {
        // While in the promo menu the button is disabled but drawn in the default tab colour;
        // outside it, the disabled colour is the usual disabled tab colour.
        _promoButton.disabledColor = inPromoMenu ? NavigationBarBFF.Instance._defaultTabColor : NavigationBarBFF.Instance._disableTabColor;
        _promoButton.isEnabled = !inPromoMenu;
    }

	// private part
	
	void Update()
	{
		// SetActive is called only when the wanted and actual states differ, so this per-frame
		// check does nothing most frames.
		bool offerIsActive = offerButton.gameObject.activeSelf;
		if(_bHideOfferWall && offerIsActive)
		{
			offerButton.gameObject.SetActive(false);
		}
		else if(!_bHideOfferWall && !offerIsActive)
		{
			offerButton.gameObject.SetActive(true);
		}
		
		bool promoButtonIsActive = _promoButton.gameObject.activeSelf;
		// The promo button is hidden during gameplay and shown otherwise.
		if (ValbezoGame.IsInGame() && promoButtonIsActive)
        {
            _promoButton.gameObject.SetActive(false);
        }
		else if(!ValbezoGame.IsInGame() && !promoButtonIsActive)
		{
			_promoButton.gameObject.SetActive(true);
		}
	}

    public void ManageXp(ScoreManager.LevelInfo currentLevelInfo)
    {
        _xpBar.fillAmount = currentLevelInfo.Progression;
        // A delta of zero or less marks the last level. In that case both numbers show that
        // level's XP threshold, e.g. a threshold of 5000 shows "5000 / 5000". levels[levelIndex -
        // 1] requires a levelIndex of at least 1.
        if (currentLevelInfo.CurrentLevelDeltaXp > 0)
        {
            _xpStats.text = currentLevelInfo.CurrentXpInLevel.ToString();
            _xpLevelThreshold.text = " / " + currentLevelInfo.CurrentLevelDeltaXp;
        }
        else
        {
            ScoreManager.Level maxLevel = StaticGameData.levels[currentLevelInfo.levelIndex - 1];
            _xpStats.text = maxLevel.xpThreshold.ToString();
            _xpLevelThreshold.text = " / " + maxLevel.xpThreshold.ToString();
        }

        labelGrade.text = ValbezoLocManager.GetLocalisation(currentLevelInfo.keyLoc);
        _gradeSprite.spriteName = currentLevelInfo.spriteName;
        _gradeSprite.MakePixelPerfect();
    }

    void XpBarAnimation()
    {
        // After a promotion, the count runs to the previous level's full delta and the bar fills
        // to 1, so both end full for the old level. Without a promotion, both run from the
        // previous values to the current ones. Either way they take 2 seconds.
        if (ScoreManager.Instance.HasBeenPromotedThisMission)
        {
            ValbezoDebug.Log("PROMOTED WINING " + ScoreManager.Instance.NbXpEarned);
            _xpStats.GetComponent<TextCounter>().StartCounting(ScoreManager.Instance.PreviousLevelInfo.CurrentXpInLevel,
            ScoreManager.Instance.PreviousLevelInfo.CurrentLevelDeltaXp, 2);

            _xpBar.GetComponent<FillTween>().StartFilling(ScoreManager.Instance.PreviousLevelInfo.Progression, 1, 2);
        }
        else
        {
            ValbezoDebug.Log("NOT PROMOTED WINING " + ScoreManager.Instance.NbXpEarned);
            _xpStats.GetComponent<TextCounter>().StartCounting(ScoreManager.Instance.PreviousLevelInfo.CurrentXpInLevel,
                                    ScoreManager.GetCurrentLevelInfo().CurrentXpInLevel, 2);

            _xpBar.GetComponent<FillTween>().StartFilling(ScoreManager.Instance.PreviousLevelInfo.Progression,
                ScoreManager.GetCurrentLevelInfo().Progression, 2);
        }

        // The counter finishes only in a later Update, so subscribing after starting still catches
        // the end event.
        _xpStats.GetComponent<TextCounter>().EndTextCounting -= EndXpUpdate;
        _xpStats.GetComponent<TextCounter>().EndTextCounting += EndXpUpdate;
    }

    public void DisplayXPAnimation()
    {
        // The "+XP" label is made active even when nothing was earned; EndXpUpdate hides it again.
        _xpWon.gameObject.SetActive(true);
        if (ScoreManager.Instance.NbXpEarned > 0)
        {
            _xpWon.text = "+" + ScoreManager.Instance.NbXpEarned;
            TweenScale tween = _xpWon.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.Play(true);
            // When the tween finishes it calls XpBarAnimation by name, so renaming that method
            // breaks the chain.
            tween.eventReceiver = gameObject;
            tween.callWhenFinished = "XpBarAnimation";
        }
        else
        {
            XpBarAnimation();
        }
    }

    private void EndXpUpdate()
    {
        _xpWon.gameObject.SetActive(false);

        // Redraws from current data, so after a promotion the display switches from the old
        // level's full bar to the new level's values.
        ManageXp(ScoreManager.GetCurrentLevelInfo());

        if (XpAnimationFinished != null)
            XpAnimationFinished();
    }
	
	private void MoneyHasChanged(int newMoney)
	{
		try
		{
			// Any exception while setting the label is logged as a warning and ignored.
			_LabelMoney.text = newMoney.ToString();
		} catch
		{
			ValbezoDebug.LogWarning("An error has occured in TopBannerScreenEvents.MoneyHasChanged. Exception caught and ignored.");
		}
	}
	
	private void CashClick()
	{
        CoinsPopupManager.DisplayCoinsPopup();
	}
}
