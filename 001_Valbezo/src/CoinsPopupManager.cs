/*
 * Static entry points that send shop and coin feedback to NotificationsManager. The static methods
 * read the serialized popups, the floating-text prefab and the localisation keys through
 * _instance. Awake subscribes to SerializedPriceEntry.needNewCoinsPopup so that price entries can
 * open the coins popup. Purchase results and reward amounts become floating texts built from
 * localised strings. The buying popup receives the shop entry as its argument. Awake must run
 * before the static calls; methods that check _instance only log an error and show nothing while
 * it is null.
 */
using UnityEngine;
using Valbezo;

public class CoinsPopupManager : MonoBehaviour {

    // ----------------------------------------
    // Serialized
    // ----------------------------------------
    [SerializeField]
    private AbstractValbezoPopup _coinsPopup = null;
    [SerializeField]
    private SkippableFloatingText _floatingTextPrefab = null;
    [SerializeField]
    private PopupBuyingInApp _buyingPopup = null;
    /// <summary>
    /// Localisation keys, one per purchase outcome or reward. Each is resolved to text at display
    /// time.
    /// </summary>
    [SerializeField]
    private string _shopSuccessKeyLoc = "Menu_InAppPopup_Success";
    [SerializeField]
    private string _shopCancelKeyLoc = "Menu_InAppPopup_Cancel";
    [SerializeField]
    private string _shopBusyKeyLoc = "Menu_InAppPopup_ErrorBusy";
    [SerializeField]
    private string _shopNoShopKeyLoc = "Menu_InAppPopup_ErrorNoShop";
    [SerializeField]
    private string _shopErrorKeyLoc = "Menu_InAppPopup_ErrorUnknown";
    [SerializeField]
    private string _shopErrorAlreadyBoughtToday = "Menu_InAppPopup_ErrorAlreadyBoughtToday";
    [SerializeField]
    private string _HasWatchVideoKeyLoc = "Menu_FreeCoinsPopup_Success";

    // ------------------
    // Singleton
    // ------------------
    private static CoinsPopupManager _instance = null;

    void Awake ()
    {
        _instance = this;
        // The handler ignores both prices and always opens the coins popup.
        SerializedPriceEntry.needNewCoinsPopup += SerializedPriceEntry_needNewCoinsPopup;
    }

    void Destroy ()
    {
        // Removes the handler added in Awake.
        SerializedPriceEntry.needNewCoinsPopup -= SerializedPriceEntry_needNewCoinsPopup;
    }

    void SerializedPriceEntry_needNewCoinsPopup (VirtualPrice arg1, VirtualPrice arg2)
    {
        DisplayCoinsPopup ();
    }

    /// <summary>
    /// Shared by the shop-result methods. It resolves keyLoc to localised text and queues it with
    /// the serialized prefab, or logs an error when the instance or prefab is missing.
    /// </summary>
    static void DisplayFloatingText (string keyLoc)
    {
        if (_instance != null)
        {
            if (_instance._floatingTextPrefab != null)
            {
                NotificationsManager.AskForFloatingText (_instance._floatingTextPrefab, ValbezoLocManager.GetLocalisation (keyLoc));
            }
            else
            {
                ValbezoDebug.LogError ("[CoinsPopupManager] Cannot display null floating text.");
            }
        }
        else
        {
            ValbezoDebug.LogError ("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
        }
    }

    static void DisplayPopup (AbstractValbezoPopup popup)
    {
        if (popup != null)
        {
            // No argument array is passed, so the popup opens without parameters.
            NotificationsManager.AskForPopup (popup, null, true);
        }
        else
        {
            ValbezoDebug.LogError ("[CoinsPopupManager] Cannot display null popup.");
        }
    }


    public static void DisplayCoinsPopup ()
    {
        if (_instance == null)
        {
            ValbezoDebug.LogError ("[CoinsPopupManager] No instance!");
            return;
        }
        DisplayPopup (_instance._coinsPopup);
    }

    public static void DisplayShopBusyPopup ()
    {
        if (_instance == null)
        {
            ValbezoDebug.LogError ("[CoinsPopupManager] No instance!");
            return;
        }
        DisplayFloatingText (_instance._shopBusyKeyLoc);
    }

    public static void DisplayShopNoShopPopup ()
    {
        DisplayFloatingText (_instance._shopNoShopKeyLoc);
    }

    public static void DisplayShopBuyingPopup (ShopEntry inApp)
    {
        if (_instance == null)
        {
            ValbezoDebug.LogError ("[CoinsPopupManager] No instance!");
            return;
        }
        // The entry is wrapped in an object array so that the popup receives it as its only
        // argument.
        NotificationsManager.AskForPopup (_instance._buyingPopup, new object[] { inApp }, true);
    }

    /// <summary>
    /// Both success codes share one key, and already-have-product shares the generic error key with
    /// shop error. Any result not listed here shows nothing.
    /// </summary>
    public static void DisplayShopResultPopup (Shop.EPurchaseResult ePurchaseResult)
    {
        switch (ePurchaseResult)
        {
        case Shop.EPurchaseResult.SUCCESS:
        case Shop.EPurchaseResult.SUCCESS_NO_VALIDATION:
            DisplayFloatingText (_instance._shopSuccessKeyLoc);
            break;
        case Shop.EPurchaseResult.FAIL_CANCELED:
            DisplayFloatingText (_instance._shopCancelKeyLoc);
            break;
        case Shop.EPurchaseResult.FAIL_ALREADY_BOUGHT_TODAY:
            DisplayFloatingText (_instance._shopErrorAlreadyBoughtToday);
            break;
        case Shop.EPurchaseResult.FAIL_ALREADY_HAVE_PRODUCT:
        case Shop.EPurchaseResult.FAIL_SHOP_ERROR:
            DisplayFloatingText (_instance._shopErrorKeyLoc);
            break;
        }
    }

    public static void DisplayHasWatchVideo (int amount)
    {
        if (_instance != null)
        {
            if (_instance._floatingTextPrefab != null)
            {
                if (_instance._HasWatchVideoKeyLoc == string.Empty)
                {
                    ValbezoDebug.LogError ("[CoinsPopupManager] _HasWatchVideoKeyLoc undefined ! ");
                    return;
                }
                var strToDisplay = ValbezoLocManager.GetLocalisation (_instance._HasWatchVideoKeyLoc);
                // Example: an amount of 50 turns a text like "Get @Number@ coins" into "Get 50
                // coins". Every occurrence is replaced.
                strToDisplay = strToDisplay.Replace ("@Number@", amount.ToString ());
                NotificationsManager.AskForFloatingText (_instance._floatingTextPrefab, strToDisplay);
            }
            else
            {
                ValbezoDebug.LogError ("[CoinsPopupManager] Cannot display null floating text.");
            }
        }
        else
        {
            ValbezoDebug.LogError ("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
        }

    }

}
