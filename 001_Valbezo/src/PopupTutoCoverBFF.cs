/*
 * Extends the tutorial popup with a button that appears only when the equipped tap weapon lacks
 * piercing bullets. Pressing the button closes the popup like back and then opens the armory.
 * ShowPopup runs the base setup first, so the pause, the OK timer and the input handling are in
 * place before the button check.
 */
using UnityEngine;

public class PopupTutoCoverBFF : PopupTutoBFF
{
    [SerializeField]
    private UIButton _buttonPiercing = null;

    public override void ShowPopup(object[] args)
    {
        base.ShowPopup(args);

        // Starts as true, which hides the button unless a known tap weapon lacks its piercing
        // bullets upgrade.
        bool isElligible = true;	// This is used to hide the button

        // Has piercing bullets on equipped weapons?
        AbstractWeapon tap = AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP);
        AbstractWeapon.EWeapon tapWeapon = (tap != null) ? tap.Type : AbstractWeapon.EWeapon.E_NONE;

        // Only the shotgun and simple rifle are checked; any other tap weapon, or none, logs an
        // error and leaves the button hidden.
        if (tapWeapon == AbstractWeapon.EWeapon.E_SHOTGUN)
        {
            isElligible = Valbezo.Shop.Instance.GetGameItem("PowerShotgunPiercingBullets").IsOwned;
        }
        else if (tapWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE)
        {
            isElligible = Valbezo.Shop.Instance.GetGameItem("PowerRiflePiercingBullets").IsOwned;
        }
        else
        {
            ValbezoDebug.LogError("[PopupTutoCoverBFF] No tap weapon equipped!");
        }

		// We hide the button, if we want
        _buttonPiercing.gameObject.SetActive(!isElligible);

        if (!isElligible)
        {
            UIButtonMessage buttonMessage = _buttonPiercing.GetComponent<UIButtonMessage>();
            if (buttonMessage != null)
            {
                // Routes the button's click to OnArmoryButton on this popup.
                buttonMessage.target = gameObject;
                buttonMessage.functionName = "OnArmoryButton";
            }
            else
            {
                ValbezoDebug.LogError("[PopupTutoCoverBFF] No tap weapon equipped!");
            }
        }
    }

    private void OnArmoryButton()
    {
        // Closes first, which resumes the game, notifies TutoManager and messages the target, and
        // then opens the armory.
        OnBackActionCalled();

        // Go to the armory
        HUDInGameBFFControl.Instance.OnCoverTutoArmory();
    }
}
