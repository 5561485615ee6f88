/*
 * Pauses the game, grants one free air support item and shows its icon with a localized title and
 * description. ShowPopup hides all five icons first. It expects exactly three string arguments: a
 * title key, a description key and the EDropType name of the drop. The name is compared with each
 * EDropType name, and the matching item is given one unit. UpdateSpecific pauses again on every
 * call until OK or back sets the close flag, and only then does the game resume.
 */
using UnityEngine;

public class PopupFreeAirSupportGiftBFF : AbstractValbezoPopup
{
    [SerializeField]
    private UILabel titleLabel = null;
    [SerializeField]
    private UILabel descLabel = null;
    [SerializeField]
    private UISprite airSupportExplosive = null;
    [SerializeField]
    private UISprite airSupportBurn = null;
    [SerializeField]
    private UISprite airSupportAmmo = null;
    [SerializeField]
    private UISprite airSupportHealth = null;
    [SerializeField]
    private UISprite airSupportSupplies = null;

    /// <summary>
    /// Stops UpdateSpecific from pausing again after the popup is closed.
    /// </summary>
    private bool _bClosePopupCalled = false;

    private void OnClickOK()
    {
        // Set before Resume so that a later UpdateSpecific call does not pause the game again.
        _bClosePopupCalled = true;
        InGameScene.Resume();
        OnFinish();
    }

    public override void ShowPopup(object[] args)
    {
        _bClosePopupCalled = false;

        airSupportExplosive.enabled = false;
        airSupportBurn.enabled = false;
        airSupportAmmo.enabled = false;
        airSupportHealth.enabled = false;
        airSupportSupplies.enabled = false;

        // With null arguments every icon stays hidden and nothing is granted.
        if (args == null)
        {
            return;
        }

        // A wrong argument count only logs, so the labels keep their previous text and nothing is
        // given.
        if (args.Length != 3)
        {
            ValbezoDebug.Log("I need a title, a desc key loc, and a airsupport type.");
        }
        else
        {
            titleLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(args[0] as string);
            descLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(args[1] as string);
            string airSupportType = args[2] as string;

            // Without a shop the labels are already set, but no icon is shown and no item is
            // granted.
            if (Valbezo.Shop.Instance == null)
            {
                ValbezoDebug.Log("No shop, can't give free airsupport.");
                return;
            }

            // The checks are separate ifs, but the names differ, so at most one matches; an
            // unknown name leaves all icons hidden.
            if (airSupportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE.ToString()))
            {
                airSupportExplosive.enabled = true;
                Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportAreaBombing).Give(1);
            }
            if (airSupportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM.ToString()))
            {
                airSupportBurn.enabled = true;
                Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportIncendiaryBombing).Give(1);
            }
            if (airSupportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO.ToString()))
            {
                airSupportAmmo.enabled = true;
                Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportAmmoRecovery).Give(1);
            }
            if (airSupportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH.ToString()))
            {
                airSupportHealth.enabled = true;
                Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportFieldRepair).Give(1);
            }
            if (airSupportType.Equals(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL.ToString()))
            {
                airSupportSupplies.enabled = true;
                Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportSupplies).Give(1);
            }

        }
    }

    public override void UpdateSpecific()
    {
        // Pausing on every update keeps the game paused while the popup is open, even if something
        // else resumes it.
        if (_bClosePopupCalled == false)
        {
            InGameScene.Pause();
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickOK();
    }
}
