/*
 * Coin purchase popup that logs analytics on entry and exit and shows either the in-app purchase
 * content or its alternative, depending on the build type. While open it pauses the game.
 * ShowPopup records the earlier pause state, and OnExit restores it and logs whether
 * OnPurchaseHasBeenMadeWithinMenu was called in between.
 */
using System.Collections.Generic;
using Valbezo.Dynamic;
using UnityEngine;
using Valbezo.Extensions;
using Valbezo;

public class PopupDollar : AbstractValbezoPopup
{

    /// <summary>
    /// True when the game was already paused as the popup opened; OnExit then leaves it paused.
    /// </summary>
    private bool _wasPausedBeforeShowPopup = false;

    [SerializeField]private GameObject _inAppGameObject;
    [SerializeField]private GameObject _noInAppGameObject;

    private bool _purchaseHasBeenMade;

    public override void ShowPopup(object[] args)
    {
        _purchaseHasBeenMade = false;

        Valbezo.Analytics.instance.LogEvent("coinsPopupEnters", new Dictionary<string, string>());

        // in app enabled?
        bool inAppEnabled = true;
        // In-app purchases stay on unless this build variable exists and equals "premium"; a
        // missing variable counts as enabled.
        if (BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type"))
        {
            inAppEnabled = !BuildConfigVariables.Instance["valbezo.application.type"].Equals("premium");
        }
        
        if (_inAppGameObject != null)
        {
            _inAppGameObject.SetActive(inAppEnabled);
        }

        if (_noInAppGameObject != null)
        {
            _noInAppGameObject.SetActive(!inAppEnabled);
        }

        if (inAppEnabled == true)
        {
            // Each child purchase item receives this popup through Init; skipped when in-app
            // purchases are off.
            DollarPurchaseItem[] dollarPurchaseItems = this.GetComponentsInChildren<DollarPurchaseItem>();

            foreach (DollarPurchaseItem item in dollarPurchaseItems)
            {
                item.Init(this);
            }
        }

        // Example: opened from a paused game, this is true and closing keeps the pause; opened
        // during play, it is false and closing resumes.
        _wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;

        if (InGameScene.IsInGame)
        {
            InGameScene.Pause();
        }
    }

    private void OnExit()
    {
        if (_purchaseHasBeenMade)
        {
            Valbezo.Analytics.instance.LogEvent("coinsPopupLeaveWithPurchase", new Dictionary<string, string>());
        }
        else
        {
            Valbezo.Analytics.instance.LogEvent("coinsPopupLeaveWithoutPurchase", new Dictionary<string, string>());
        }

        // Reset so that a later opening starts with no purchase recorded.
        _purchaseHasBeenMade = false;
        OnFinish();

        if (InGameScene.IsInGame && _wasPausedBeforeShowPopup == false)
        {
            InGameScene.Resume();
        }
    }

    public override void OnBackActionCalled()
    {
        this.OnExit();
    }

    public void OnPurchaseHasBeenMadeWithinMenu()
    {
        _purchaseHasBeenMade = true;
    }
}
