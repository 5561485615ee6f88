/*
 * Refreshes the shield HUD every frame from the shield manager: the current and after-next-heal
 * fill bars, warning icons, a countdown to the next heal and the repair-popup button. Start points
 * the button at LaunchPopup on this object, or removes it when no popup is assigned. LaunchPopup
 * asks the notification system to show that popup, adding a tutorial argument during the fake
 * briefing of the second-mission tutorial.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShieldGaugeDisplayer : MonoBehaviour
{

    [SerializeField] UISprite _shieldHpGauge;
    [SerializeField] UISprite _shieldHpGaugeAfterHeal;
    [SerializeField] UILabel _shieldTimer;
    [SerializeField] UIButtonMessage _shieldRepairPopupButton;
    [SerializeField] AbstractValbezoPopup _shieldRepairPopup;

    [SerializeField] List<UISprite> _shieldWarning = new List<UISprite>();

    /// <summary>
    /// The button calls a method by name, so LaunchPopup must keep that name; without a popup, the
    /// button object is destroyed.
    /// </summary>
    void Start()
    {
        if (_shieldRepairPopupButton != null)
        {
            if(_shieldRepairPopup != null)
            {
                _shieldRepairPopupButton.target = this.gameObject;
                _shieldRepairPopupButton.functionName = "LaunchPopup";
            }
            else
            {
                Destroy(_shieldRepairPopupButton.gameObject);
            }
        }
    }

    void Update()
    {
        Color healthyColor = new Color(112f / 255f, 198f / 255f, 234f / 255f);
        Color criticalColor = new Color(255f / 255f, 30f / 255f, 30f / 255f);
        Color healthyAfterHealColor = new Color(13f / 255f, 128f / 255f, 158f / 255f);
        Color criticalAfterHealColor = new Color(160f / 255f, 15f / 255f, 15f / 255f);

        // Nothing is refreshed while no shield manager exists.
        ShieldManager shieldManager = ShieldManager.Instance;
        if (shieldManager == null)
        {
            return;
        }

        bool autoRepairItemIsOwned = Valbezo.Shop.Instance.GetGameItem("ArmorAutoRepairItem").IsOwned;

        float currentShieldRatio = shieldManager.CurrentShieldRatio;
        if (_shieldHpGauge != null)
        {
            _shieldHpGauge.fillAmount = currentShieldRatio;
            // Below 30% both bars switch to red tones; the warning sprites use a lower 25% cutoff.
            _shieldHpGauge.color = (currentShieldRatio < 0.3f ? criticalColor : healthyColor);
        }

        foreach (UISprite sprite in _shieldWarning)
        {
            sprite.enabled = shieldManager.CurrentShieldRatio < 0.25f;
        }

        if (_shieldHpGaugeAfterHeal != null)
        {
            float shieldRatioAfterNextHeal = shieldManager.ShieldRatioAfterNextHeal;
            _shieldHpGaugeAfterHeal.fillAmount = shieldRatioAfterNextHeal;
            _shieldHpGaugeAfterHeal.color = (currentShieldRatio < 0.3f ? criticalAfterHealColor : healthyAfterHealColor);
        }

        if (_shieldTimer != null)
        {
            // The countdown is hidden when the shield is practically full (99.9% or more) or the
            // auto-repair item is owned.
            if (shieldManager.CurrentShieldRatio >= 0.999f || autoRepairItemIsOwned)
            {
                _shieldTimer.enabled = false;
            }
            else
            {
                _shieldTimer.enabled = true;
                _shieldTimer.text = TextFromTimeSpan(shieldManager.TimeBeforeShieldHeal);
            }
        }

        if (_shieldRepairPopupButton != null)
        {
            // The button shows in game outside the fake briefing, and anywhere when the
            // auto-repair item is not owned.
            _shieldRepairPopupButton.gameObject.SetActive((ValbezoGame.IsInGame() && !IsInFakeBrief) || !autoRepairItemIsOwned);
        }
    }

    string TextFromTimeSpan(System.TimeSpan dt)
    {
        if (dt.TotalSeconds < 0)
        {
            return Valbezo.ValbezoLocManager.GetLocalisation("ArmorPopup_MoreInTime").Replace("@Time@", "00:00");
        }
        string timeString = string.Format("{0:00}:{1:00}", Mathf.FloorToInt((float)dt.TotalMinutes), dt.Seconds);
        return Valbezo.ValbezoLocManager.GetLocalisation("ArmorPopup_MoreInTime").Replace("@Time@", timeString);
    }

    /// <summary>
    /// An exact type match, so subclasses of TutoSecondMission do not count.
    /// </summary>
    bool IsInFakeBrief
    {
        get
        {
            return TutoManager.Instance != null && TutoManager.Instance.GetType() == typeof(TutoSecondMission) && ((TutoSecondMission)TutoManager.Instance).DisplayFakeBrief;
        }
    }

    void LaunchPopup()
    {
        // Passes a tuto argument only during the fake briefing while the bunker shield is not
        // full; otherwise it passes no arguments.
        if (IsInFakeBrief && Bunker.Instance.shieldPointProperties.HitPointRatio < 1f)
        {
            string[] args = new string[] { "tuto" };
            NotificationsManager.AskForPopup(_shieldRepairPopup, args, false);
        }
        else
        {
            string[] args = new string[] { };
            NotificationsManager.AskForPopup(_shieldRepairPopup, args, false);
        }
    }
}
