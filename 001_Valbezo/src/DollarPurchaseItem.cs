/*
 * Shop button for one currency pack, named by inAppName. Init reads the Shop entry and shows three
 * things: its quantity minus any FreeMoney bonus as the main amount, the bonus on separate labels,
 * and the store price. A missing entry hides the button. ActionClick checks that the shop is
 * enabled and not already buying, opens the buying popup, then starts the purchase.
 */
using UnityEngine;
using Valbezo;

public class DollarPurchaseItem : MonoBehaviour {

    [SerializeField]
    private UILabel _amountLabel = null;

    [SerializeField]
    private UILabel _freeAmountLabel = null;

    [SerializeField]
    private UILabel _freeLabel = null;

    [SerializeField]
    private UILabel _realMoneyPrice = null;

    private PopupDollar _enclosingPopup = null;
    [SerializeField]
    private string inAppName = string.Empty;

    public void Init (PopupDollar popup)
    {
        ShopEntry inApp = Shop.Instance.GetShopInApp (inAppName);
        _enclosingPopup = popup;
        if (inApp != null) {

            // Only the first item is read below, whatever the count.
            if (inApp.ItemCount != 1) {
                ValbezoDebug.LogError("[DollarPurchaseItem] Bad configuration! A dollar pack has seral items... defaulting to the first one.");
            }

            int freeDollarAmount = 0;

            if (inApp.HasTag("FreeMoney")) {
                string freeMoneyAmount = inApp.GetTagValue("FreeMoney");

                // Example: quantity 1200 with FreeMoney tag "200" shows 1000 and +200. A
                // non-numeric tag shows the full 1200 and hides both bonus labels.
                if (int.TryParse(freeMoneyAmount, out freeDollarAmount)) {
                    _freeAmountLabel.text = "+" + inApp.GetTagValue("FreeMoney");
                    _freeAmountLabel.gameObject.SetActive (true);
                    _freeLabel.gameObject.SetActive (true);
                } else {
                    freeDollarAmount = 0;
                    _freeAmountLabel.gameObject.SetActive (false);
                    _freeLabel.gameObject.SetActive (false);
                }

            } else {
                _freeAmountLabel.gameObject.SetActive (false);
                _freeLabel.gameObject.SetActive (false);
            }

            _amountLabel.text = (inApp.GetItemAt(0).Quantity - freeDollarAmount).ToString();

            if (_realMoneyPrice != null){
                _realMoneyPrice.text = inApp.DisplayedPrice;
            }
        } else {
            ValbezoDebug.LogError("[DollarPurchaseItem] Unable to find the shop in-app " + inAppName);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Order matters: both shop-state checks come before the popup, and the popup is requested
    /// before Buy is called.
    /// </summary>
    private void ActionClick()
    {
        ShopEntry inApp = Shop.Instance.GetShopInApp(inAppName);

        if (inApp == null) {
            ValbezoDebug.LogError("[DollarPurchaseItem] Should not be here. in-app can't be null.");
            return;
        }

        if(!Shop.Instance.Enabled) {
            CoinsPopupManager.DisplayShopNoShopPopup();
            return;
        }

        if(Shop.Instance.Buying) {
            CoinsPopupManager.DisplayShopBusyPopup();
            return;
        }

        CoinsPopupManager.DisplayShopBuyingPopup(inApp);

        if(!inApp.Buy())
        {
            ValbezoDebug.LogError("[DollarPurchaseItem] Should not be here. A coins in-app should always be available");
        }
    }
}
