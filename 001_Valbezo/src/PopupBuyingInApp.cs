/*
 * Shows a busy message while a shop entry's purchase runs, then reacts to the result the entry
 * reports through PurchaseCompleted. ShowPopup subscribes to that event and hides the button, and
 * InAppPurchaseComplete unsubscribes, clears _inApp and picks the message. Success, account-again,
 * cancel and already-bought-today results start the auto-dismiss timer that UpdateSpecific
 * advances each frame. Catalog and purchase errors leave the timer stopped and show the button
 * instead, so the popup stays open until it is clicked or back is pressed.
 */
using UnityEngine;
using Valbezo.TaskMonad;
using Valbezo;
using Valbezo.Extensions;

public class PopupBuyingInApp : AbstractValbezoPopup
{
    private static string _shopBusyKeyLoc = "Menu_InAppPopup_Busy";
    private static string _shopSuccessKeyLoc = "Menu_InAppPopup_Success";
    private static string _shopCancelKeyLoc = "Menu_InAppPopup_Cancel";
    private static string _shopErrorKeyLoc = "Menu_InAppPopup_ErrorUnknown";
    private static string _shopErrorAlreadyBoughtToday = "Menu_InAppPopup_ErrorAlreadyBoughtToday";


    [SerializeField]
    private UILabel _label = null;
    [SerializeField]
    private UIButton _button = null;
    [SerializeField]
    private GameObject _hideOnResult = null;

    private ShopEntry _inApp = null;

    [SerializeField]
    private float _autoDismissTime = 2.0f;
    /// <summary>
    /// A value of -1 means the timer is stopped; any value of 0 or more counts seconds since a
    /// closing result arrived.
    /// </summary>
    private float _timerAutoDismiss = -1.0f;

    public override void UpdateSpecific()
    {
        if (_timerAutoDismiss >= 0)
        {
            _timerAutoDismiss += Time.deltaTime;
            // Starting from 0.01 with the default 2.0, the popup closes on the first frame the sum
            // passes 2 seconds; setting -1 first keeps OnFinish from running again on later
            // frames.
            if (_timerAutoDismiss > _autoDismissTime)
            {
                _timerAutoDismiss = -1;
                OnFinish();
            }
        } 
    }

    public override void ShowPopup(object[] args)
    {
        // Needs a ShopEntry or a subclass of it in args[0]; otherwise the popup logs and closes at
        // once.
        if (args.Length < 1 || !args[0].GetType().IsDerivedFromType<ShopEntry>())
        {
            ValbezoDebug.LogError("[PopupBuyingInApp] No in app...");
            OnFinish();
			return;
		}

		if (_inApp != null)
		{
			ValbezoDebug.LogError("[PopupBuyingInApp] Another purchase is in process. Aborting.");
		}

        // Stops any timer left from an earlier result, so the popup cannot close while this
        // purchase is still busy.
        _timerAutoDismiss = -1;
        _inApp = (ShopEntry)args[0];
        _inApp.PurchaseCompleted += this.InAppPurchaseComplete;

        ChangeText(_shopBusyKeyLoc);
        _button.gameObject.SetActive(false);
    }

	private void InAppPurchaseComplete(string arg1, Shop.EPurchaseResult ePurchaseResult)
	{
		// Unsubscribing before clearing _inApp keeps this entry from calling the popup again, and
		// leaves _inApp null for the check in ShowPopup.
		_inApp.PurchaseCompleted -= this.InAppPurchaseComplete;
		_inApp = null;

		switch (ePurchaseResult)
		{
			case Shop.EPurchaseResult.Success:
			case Shop.EPurchaseResult.SuccessAccountAgain:
				this.ChangeText(_shopSuccessKeyLoc);
				this._timerAutoDismiss = 0.01f;
				if (_hideOnResult != null)
				{
					_hideOnResult.SetActive(false);
				}
				break;
			case Shop.EPurchaseResult.Cancel:
				this.ChangeText(_shopCancelKeyLoc);
				this._timerAutoDismiss = 0.01f;
				if (_hideOnResult != null)
				{
					_hideOnResult.SetActive(false);
				}
				break;
            case Shop.EPurchaseResult.ErrorAlreadyBoughtToday:
                this.ChangeText(_shopErrorAlreadyBoughtToday);
                this._timerAutoDismiss = 0.01f;
                if (_hideOnResult != null)
                {
                    _hideOnResult.SetActive(false);
                }
                break;
            case Shop.EPurchaseResult.ErrorCatalog:
            case Shop.EPurchaseResult.ErrorPurchase:
				// Unlike the other results this sets no timer; the shown button becomes the way to
				// close.
				this.ChangeText(_shopErrorKeyLoc);
				try
				{
					this._button.gameObject.SetActive(true);
				}
				catch (System.Exception)
				{
				}
				if (_hideOnResult != null)
				{
					_hideOnResult.SetActive(false);
				}
				break;
		}
	}

	private void ChangeText(string text)
    {
        if (_label != null)
        {
            _label.text = ValbezoLocManager.GetLocalisation(text);
        }
    }

    public override void OnBackActionCalled()
    {
        // Back only closes once the button is visible, which happens after an error; while busy,
        // and while a success or cancel message waits for its timer, back is only logged.
        if (_button.gameObject.activeInHierarchy)
        {
            this.OnClick();
        }
        else
        {
            ValbezoDebug.Log("[PopupBuyingInApp] attempt to back while buying...");
        }
    }

    private void OnClick()
    {
        OnFinish();
    }

}
