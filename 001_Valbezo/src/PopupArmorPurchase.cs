/*
 * Shows an armor-repair purchase popup that pauses the game while open and, in tutorial mode,
 * keeps OK disabled until the bunker's shield is back at full hit points. ShowPopup records
 * whether the game was already paused and then pauses it. It picks the tutorial or the normal shop
 * entry from its first argument, and in tutorial mode it subscribes CheckShieldHp to the bunker's
 * hit point event. OnClickOK closes the popup and drops that subscription. It resumes only a pause
 * it caused, tells TutoManager, and hands the tutorial exit to the static fakeBrief once.
 */
using UnityEngine;

/// <summary>
/// Tuto popup. When closed, checks the tuto manager var' to display the next UI message.
/// </summary>
public class PopupArmorPurchase : AbstractValbezoPopup
{
    /// <summary>
    /// Remembers whether the game was already paused so that closing does not resume a pause set by
    /// something else.
    /// </summary>
    private bool _wasPausedBeforeShowPopup;

    [SerializeField]
    private UIButton _buttonOk = null;
    [SerializeField]
    private GameObject _tutoObject = null;
    [SerializeField]
    private GameObject _inAppObject = null;

    private bool _isInTuto = false;

    /// <summary>
    /// Notified only when a tutorial popup closes, then reset to null, so each assigned brief is
    /// told at most once.
    /// </summary>
    public static BriefPanelBFF fakeBrief = null;

    private void OnClickOK()
    {
        OnFinish();

        if (_isInTuto)
        {
            // CheckShieldHp may already have removed itself; removing a handler that is not
            // subscribed does nothing for a C# event.
            Bunker.Instance.HitPointHasChanged -= CheckShieldHp;
        }
        
        if (InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
        {
            InGameScene.Resume();
        }

        if (TutoManager.Instance != null)
        {
            TutoManager.Instance.PopupHasDisapeared();
        }

        if (_isInTuto && fakeBrief != null)
        {
            fakeBrief.HasExitedArmorPurchase();

            fakeBrief = null;
        }
    }

       
    public override void UpdateSpecific()
    {
        ArmorRepairSerializedPriceEntry priceEntry = GetComponentInChildren<ArmorRepairSerializedPriceEntry>();

        if (priceEntry != null)
        {
            priceEntry.ReInit();

        }
        
        // Whenever the tutorial entry's dependencies are not satisfied, the view switches to the
        // in-app content.
        Valbezo.ShopEntry shopEntry = Valbezo.Shop.Instance.GetShopItem("ArmorRepairTuto");
        if (!shopEntry.DependenciesAreSatisfied(false))
        {
            _tutoObject.SetActive(false);
            _inAppObject.SetActive(true);
        }

    }

    public override void ShowPopup(object[] args)
    {
        _wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
        if (InGameScene.IsInGame)
        {
            InGameScene.Pause();
        }
        if (_buttonOk != null)
        {
            _buttonOk.isEnabled = true;
        }
        _isInTuto = false;
        if (_tutoObject != null)
        {
            // The first argument is read as a string; "tuto" selects the tutorial entry, and
            // anything else selects the regular repair entry.
            if (args.Length > 0 && (args[0] as string).Equals("tuto"))
            {
                GetComponentInChildren<ArmorRepairSerializedPriceEntry>().ShopEntryName = "ArmorRepairTuto";
                _tutoObject.SetActive(true);
                _inAppObject.SetActive(false);
                // OK stays disabled until CheckShieldHp sees a full shield.
                _buttonOk.isEnabled = false;

                Bunker.Instance.HitPointHasChanged += CheckShieldHp;
                _isInTuto = true;
            }
            else
            {
                GetComponentInChildren<ArmorRepairSerializedPriceEntry>().ShopEntryName = "ArmorRepair";
                _tutoObject.SetActive(false);
                _inAppObject.SetActive(true);
                _buttonOk.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Enables OK only when the shield hit points equal their maximum, then unsubscribes so later
    /// hits cannot affect the button.
    /// </summary>
    private void CheckShieldHp(Bunker b)
    {
        if (b.shieldPointProperties.hitPoint == b.shieldPointProperties.maxHitPoint)
        {
            _buttonOk.isEnabled = true;

            Bunker.Instance.HitPointHasChanged -= CheckShieldHp;
        }
    }

    public override void OnBackActionCalled()
    {
        // In the tutorial, back closes the popup only once the shield is full, so the repair step
        // cannot be skipped.
        if (!_isInTuto || Bunker.Instance.shieldPointProperties.hitPoint == Bunker.Instance.shieldPointProperties.maxHitPoint)
        {
            OnClickOK();     
        }

        return;
    }
}
