/*
 * Drives one air-support entry in the shop panel. Init finds its child widgets and has to run
 * first. Refresh reads the shop item named airSupportName and sets a state, a button label and a
 * locked or unlocked look. ActionButtonClick then buys the support, calls it, or does both,
 * according to that state. Calling consumes one owned unit and launches it through
 * AirSupportManager, then switches away from the parent panel.
 */
using ValbezoDispatcher;
using UnityEngine;

public class AirSupportItemBFF : MonoBehaviour {

    public AirSupportManager.EDropType airSupportType;
    public string airSupportName;
    private UIButton _buyButton;
    private string _buyLabelKeyLoc = string.Empty;
    private UILabel _buyLabel;
    private UISprite _crateSprite;
    private SerializedPriceEntry _price;
    private WeaponItemLockedBFF _locked;
    [SerializeField]
    private UILabel _labelNormalPrice;
    [SerializeField]
    private UISprite _spriteDollar;

    private AirSupportState _airSupportState;

    /// <summary>
    /// Chosen by Refresh and read by ActionButtonClick; in E_LOCKED a click does nothing beyond a
    /// Refresh.
    /// </summary>
    private enum AirSupportState
    {
        E_CALLABLE = 0,
        E_BUYABLE = 1,
        E_LOCKED = 2
    }

    /// <summary>
    /// Locked items hide the buy button and price, show the locked overlay and draw the crate in
    /// black.
    /// </summary>
    private void Unlock(bool unlocked)
    {
        _buyButton.gameObject.SetActive(unlocked);
        _crateSprite.color = unlocked ? Color.white : Color.black;
        _locked.gameObject.SetActive(!unlocked);
        _price.gameObject.SetActive(unlocked);
    }

    public void Refresh()
    {
        var shopItem = Valbezo.Shop.Instance.GetGameItem(airSupportName);

        // With no shop item under airSupportName nothing is changed, so the previous state and
        // visuals stay.
        if (shopItem != null)
        {
            _labelNormalPrice.enabled = true;
            _spriteDollar.enabled = true;

            // The price entry is bound whenever the item can be bought or is already owned, before
            // the state is picked.
            if (shopItem.DependenciesAreSatisfied() || shopItem.IsOwned)
            {
                if (_price != null)
                    _price.ShopEntry = Valbezo.Shop.Instance.GetShopEntry(airSupportName);
                else
                    ValbezoDebug.LogError("[AirSupportItem] _price ( SerializedShopEntry ) is null!!! (1)");
            }

            if (shopItem.DependenciesAreSatisfied() == false)
            {
                // Owned stock can still be called in game while dependencies are unmet; anything
                // else stays locked.
                if (shopItem.IsOwned && ValbezoGame.IsInGame())
                {
                    _airSupportState = AirSupportState.E_CALLABLE;
                    BuyLabelKeyLoc = "Menu_Call";
                    _labelNormalPrice.enabled = false;
                    _spriteDollar.enabled = false;

                    Unlock(true);

                    if (_price != null)
                        _price.gameObject.SetActive(true);
                    else
                        ValbezoDebug.LogError("[AirSupportItem] _price ( SerializedShopEntry ) is null!!! (2)");
                }
                else
                {
                    _airSupportState = AirSupportState.E_LOCKED;

                    if (_locked != null)
                        _locked.SetShopItem(shopItem);
                    else
                        ValbezoDebug.LogError("[AirSupportItem] _locked ( WeaponItemLocked ) is null!!!");

                    Unlock(false);
                }
            }
            else
            {
                Unlock(true);

                // Example in game: OwnedCount 2 gives E_CALLABLE with the price hidden, and
                // OwnedCount 0 gives E_BUYABLE labelled buy-and-call. Outside the game the item is
                // only buyable.
                if (ValbezoGame.IsInGame())
                {
                    if (shopItem.OwnedCount > 0)
                    {
                        _airSupportState = AirSupportState.E_CALLABLE;
                        BuyLabelKeyLoc = "Menu_Call";
                        _labelNormalPrice.enabled = false;
                        _spriteDollar.enabled = false;
                    }
                    else
                    {
                        _airSupportState = AirSupportState.E_BUYABLE;
                        BuyLabelKeyLoc = "Menu_BuyAndCall";
                    }
                }
                else
                {
                    _airSupportState = AirSupportState.E_BUYABLE;
                    BuyLabelKeyLoc = "Menu_Buy";
                }
            }
        }
    }

    private string BuyLabelKeyLoc
    {
        get { return _buyLabelKeyLoc; }
        // The key is stored and localised only when Init found the label; otherwise the old key is
        // kept.
        set
        {
            if (_buyLabel != null)
            {
                _buyLabelKeyLoc = value;
                _buyLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(_buyLabelKeyLoc);
            }
            else
                ValbezoDebug.LogError("[AirSupportItem] _buyLabel ( UILabel ) is null!!!");
        }
    }

    /// <summary>
    /// Refresh and Unlock use the fields set here without null checks, so Init has to run before
    /// them; AirSupportPanelBFF does this once per panel.
    /// </summary>
    public void Init()
    {
        _price = GetComponentInChildren<SerializedPriceEntry>();
        _locked = GetComponentInChildren<WeaponItemLockedBFF>();
        _locked.Init();
        _buyButton = GetComponentInChildren<UIButton>();

        var allUILabels = GetComponentsInChildren<UILabel>();

        // Children are matched by exact GameObject name; if several match, the last one found
        // wins.
        foreach (var label in allUILabels)
        {
            if (label.name.Equals("Label_ActionText"))
            {
                _buyLabel = label;
            }
        }

        var allUISprites = GetComponentsInChildren<UISprite>();

        foreach (var sprite in allUISprites)
        {
            if (sprite.name.Equals("Sprite_Crate"))
            {
                _crateSprite = sprite;
            }
        }

        Refresh();
    }

    private void CallAirSupport(Valbezo.GameItem airSupport)
    {
        // Outside the game nothing is launched; the item falls back to buyable and is redrawn.
        if (!ValbezoGame.IsInGame())
        {
            _airSupportState = AirSupportState.E_BUYABLE;
            Refresh();
            return;
        }

        // A launch needs the manager idle and Use to succeed. The parent UIPanel is then switched
        // away with no transition.
        if (AirSupportManager.Instance.LaunchedOrWaiting == false)
        {
            if (airSupport.Use() == true)
            {
                AirSupportManager.Instance.LaunchAirSupport(airSupportType);

                NavigationManager.LaunchSwitchStatic(transform.parent.GetComponent<UIPanel>(), null, ETransitionType.None);
            }
        }
        // Calling either bombing type in game unlocks E_ACHIEVEMENT_02.
        if(airSupport.Name.Equals(StaticGameData.airSupportIncendiaryBombing) ||
            airSupport.Name.Equals(StaticGameData.airSupportAreaBombing))
        {
            Valbezo.UserGameCenterBFF.Instance.UnlockAchievements(Valbezo.EAchievementsBFF.E_ACHIEVEMENT_02);
        }
        
    }


    private void ActionButtonClick()
    {
        // The same name is looked up twice: the shop item is used for buying, the game item for
        // using.
        var shopItemWeapon = Valbezo.Shop.Instance.GetShopItem(airSupportName);
        var shopItemAirSupport = Valbezo.Shop.Instance.GetGameItem(airSupportName);

        if (_airSupportState == AirSupportState.E_BUYABLE)
        {
            // When buying is refused, only a lack of money gets a response (the coins popup); the
            // other branches just log.
            if (shopItemWeapon.CanBeBought == false)
            {
                if (shopItemWeapon.DependenciesAreSatisfied() == false)
                {
                    ValbezoDebug.LogError("[AirSupportItem] Should not be here, all dependencies are satisfied.");
                }
                else if (shopItemWeapon.PlayerHasEnoughMoney() == false)
                {
                     CoinsPopupManager.DisplayCoinsPopup();
                }
                else
                {
                    ValbezoDebug.LogError("[AirSupportItem] Should not be here : Player has enough money and dependencies are satisfied but cannot be bought? Is the air support buyable : " + shopItemWeapon.CanBeBought);
                }
            }
            else
            {
                // A successful buy goes straight on to calling, which gives the buy-and-call
                // behaviour in game.
                var buyingSuccessful = shopItemWeapon.Buy();

                if (buyingSuccessful == false)
                {
                    ValbezoDebug.LogError("[WeaponItem] Should not be here : The shop indicates the item can be bought but buying it returns false...");
                }
                else
                {
                    CallAirSupport(shopItemAirSupport);
                }
            }
        }
        else if (_airSupportState == AirSupportState.E_CALLABLE)
        {
            CallAirSupport(shopItemAirSupport);
        }

        // Refresh runs after every click so that label, price and state match the new owned count.
        Refresh();
    }
}
