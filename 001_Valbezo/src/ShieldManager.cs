/*
 * Keeps a bunker shield's hit points between play sessions by storing the hp and the time of the
 * last counted heal in the local shared settings. The shield regains 75 hp, capped at 750, for
 * every full 24 minutes of real time. Outside a mission, reads first run HealWithTime, which
 * catches the stored hp and date up with the clock. During a mission, the Bunker's live hit points
 * are used instead. MissionStarts and MissionIsOver pass the stored value into and out of a
 * mission, Repair applies an extra heal, and owning ArmorAutoRepairItem keeps the shield full.
 * Start must run before the properties are used, because it sets Instance and loads or initialises
 * the stored values.
 */
using UnityEngine;
using System;
using Valbezo;

public class ShieldManager : MonoBehaviour
{
    /// <summary>
    /// With 750 max and 75 per heal, a shield at zero takes ten heals, or 240 minutes, to become
    /// full.
    /// </summary>
    public static readonly int maxBunkerShieldHp = 750;
    public static readonly int timeBetweenTwoHealInMinutes = 24;
    private static readonly TimeSpan timeBetweenTwoHeals = new TimeSpan(0, timeBetweenTwoHealInMinutes, 0);
    public static readonly int healAmount = 75;

    private static ShieldManager _instance = null;
    /// <summary>
    /// Stays null until this component's Start has run.
    /// </summary>
    public static ShieldManager Instance { get { return _instance; } }

    // Shield data

    public int CurrentShieldHp
    {
        // During a mission, the Bunker's live value is used. Otherwise the stored value is first
        // caught up, which may rewrite the saved settings.
        get
        {
            if (ValbezoGame.IsInGame())
            {
                return Bunker.Instance.shieldPointProperties.hitPoint;
            }
            else
            {
                HealWithTime();

                return _lastBunkerShieldHp;
            }
        }
    }

    public float CurrentShieldRatio
    {
        get
        {
            // For example, 375 hp gives 0.5.
            return CurrentShieldHp / (float)maxBunkerShieldHp;
        }
    }

    public TimeSpan TimeBeforeShieldHeal
    {
        get
        {
            if (ValbezoGame.IsInGame())
            {
                // The stored date is only read here, so full periods that have passed are removed
                // locally. For example, 50 minutes since the date becomes 26 and then 2, which
                // returns 22 minutes. Because the test uses >, exactly 24 minutes gives zero.
                TimeSpan timeFromLastHeal = DateTime.Now.Subtract(_lastBunkerShieldDate);

                while (timeFromLastHeal.TotalMinutes > timeBetweenTwoHealInMinutes)
                {
                    timeFromLastHeal = timeFromLastHeal.Subtract(timeBetweenTwoHeals);
                }

                return timeBetweenTwoHeals.Subtract(timeFromLastHeal);
            }
            else
            {
                HealWithTime();
                // After the catch-up, less than a full period is left since the date (exactly one
                // period at most), so the result runs from 0 to 24 minutes.
                return timeBetweenTwoHeals.Subtract(DateTime.Now.Subtract(_lastBunkerShieldDate));
            }
        }
    }

    public int ShieldHpAfterNextHeal
    {
        get
        {
            if (ValbezoGame.IsInGame())
            {
                // Starts at one heal for the coming heal and adds one for each full period already
                // passed. At 50 minutes, two loops give 225 on top of the live hp before the
                // clamp.
                int healAmount = ShieldManager.healAmount;
                TimeSpan timeFromLastHeal = DateTime.Now.Subtract(_lastBunkerShieldDate);

                while (timeFromLastHeal.TotalMinutes > timeBetweenTwoHealInMinutes)
                {
                    timeFromLastHeal = timeFromLastHeal.Subtract(timeBetweenTwoHeals);
                    healAmount += ShieldManager.healAmount;
                }

                return Mathf.Clamp(Bunker.Instance.shieldPointProperties.hitPoint + healAmount, 0, maxBunkerShieldHp);
            }
            else
            {
                HealWithTime();
                // The catch-up has already applied the heals that were due, so only the next
                // single heal is added.
                return Mathf.Clamp(_lastBunkerShieldHp + ShieldManager.healAmount, 0, maxBunkerShieldHp);
            }
        }
    }

    public float ShieldRatioAfterNextHeal
    {
        get
        {
            return ShieldHpAfterNextHeal / (float)maxBunkerShieldHp;
        }
    }

    /// <summary>
    /// The time of the last counted heal step, moved forward in whole periods rather than to now,
    /// so that partial progress toward the next heal is kept.
    /// </summary>
    [HideInInspector]
    public DateTime _lastBunkerShieldDate;
    [HideInInspector]
    public int _lastBunkerShieldHp;

    /// <summary>
    /// Returns the caught-up stored hp. When the shield is full, the date is reset to now so that
    /// the first heal after damage in this mission comes a full period after the mission start.
    /// </summary>
    public int MissionStarts()
    {
        HealWithTime();

        if (_lastBunkerShieldHp >= maxBunkerShieldHp)
        { // If the shield is at 100% of its power, we store BunkerDate to be right now
            _lastBunkerShieldDate = DateTime.Now;
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", DateTime.Now.ToBinary().ToString());
        }

        LogEverything();

        return _lastBunkerShieldHp;
    }
    /// <summary>
    /// Only hp is stored; the date is left alone, so the current heal period keeps running from
    /// where it was.
    /// </summary>
    public void MissionIsOver(int shieldHp)
    {
        _lastBunkerShieldHp = shieldHp;
        UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", _lastBunkerShieldHp);
        LogEverything();
    }

    /// <summary>
    /// During a mission, each full period that has passed adds a heal to the live hp and moves the
    /// date forward by one period. One more heal for the repair follows. The result is copied into
    /// the stored hp and the event is raised so that listeners see the change.
    /// </summary>
    public void Repair()
    {
        if (ValbezoGame.IsInGame())
        {
            TimeSpan timeFromLastHeal = DateTime.Now.Subtract(_lastBunkerShieldDate);

            while (timeFromLastHeal.TotalMinutes > timeBetweenTwoHealInMinutes)
            {
                Bunker.Instance.shieldPointProperties.hitPoint += healAmount;

                _lastBunkerShieldDate = _lastBunkerShieldDate.AddMinutes(timeBetweenTwoHealInMinutes);
                timeFromLastHeal = DateTime.Now.Subtract(_lastBunkerShieldDate);
            }

            Bunker.Instance.shieldPointProperties.hitPoint += healAmount;
            _lastBunkerShieldHp = Bunker.Instance.shieldPointProperties.hitPoint;
            Bunker.Instance.RaiseHitPointHasChangedEvent();

            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", _lastBunkerShieldHp);
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", _lastBunkerShieldDate.ToBinary().ToString());
        }
        else
        {
            // Outside a mission, the due heals are applied first, then one clamped extra heal; the
            // date is unchanged.
            HealWithTime();
            _lastBunkerShieldHp = Mathf.Clamp(_lastBunkerShieldHp + healAmount, 0, maxBunkerShieldHp);
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", _lastBunkerShieldHp);
        }
    }

    void Start() 
	{
        _instance = this;

        DateTime now = System.DateTime.Now;

        string bunkerDate;
        
        // If either key is missing, both are reset to a full shield and the current time. With ||,
        // a missing hp skips reading the date, which is why bunkerDate is assigned inside the
        // block.
        if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", out _lastBunkerShieldHp) ||
            !UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", out bunkerDate))
        {   // No shield hp nor date stored, we initialize them
            _lastBunkerShieldHp = maxBunkerShieldHp;
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", _lastBunkerShieldHp);

            bunkerDate = now.ToBinary().ToString();
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", bunkerDate);
        }

        long bunkerTick;   // Ticks of our last bunker state

        // A stored date that cannot be parsed is replaced with now, while the stored hp is kept.
        if (!long.TryParse(bunkerDate, out bunkerTick))
        {
            ValbezoDebug.LogError("[ShieldManager] Could not parse stored date");
            bunkerTick = now.ToBinary();
            bunkerDate = bunkerTick.ToString();
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", bunkerDate);
        }

        // Reconstructing the bunker's date from its tick
        _lastBunkerShieldDate = DateTime.FromBinary(bunkerTick);

        // If the last bunker date is later than the current one : it means this date has been forged, so we reset it
        if (_lastBunkerShieldDate > DateTime.Now)
        {
            _lastBunkerShieldDate = now;
            bunkerDate = now.ToBinary().ToString();
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", bunkerDate);
        }

        // Called now and again on every shop reload so that the shop items get the damaged-shield
        // dependency again.
        OnShopReinit();
        Shop.Instance.shopHasBeenLoaded += OnShopReinit;
        
        // Pending notifications are dropped at startup and scheduled again when the app is paused.
        LocalNotification.Instance.DeleteAllNotifications();

        LogEverything();
    }

    /// <summary>
    /// Makes both repair items depend on the shield being below max, so they are satisfied only
    /// while it is damaged.
    /// </summary>
    private void OnShopReinit()
    {
        ShopEntry armorRepairItem = Shop.Instance.GetShopItem("ArmorRepair");
        if (armorRepairItem == null)
            ValbezoDebug.LogError("[ShieldManager] There is no \"ArmorRepair\" item in the shop!");
        else
            armorRepairItem.AddDependency(new DamagedShieldDependency());

        ShopEntry armorRepairTutoItem = Shop.Instance.GetShopItem("ArmorRepairTuto");
        if (armorRepairTutoItem == null)
            ValbezoDebug.LogError("[ShieldManager] There is no \"ArmorRepairTuto\" item in the shop!");
        else
            armorRepairTutoItem.AddDependency(new DamagedShieldDependency());
    }

    void OnApplicationPause(bool pause)
    {
        // With auto-repair owned, the shield stays full, so no notification is scheduled and none
        // is deleted.
        if (Shop.Instance.GetGameItem("ArmorAutoRepairItem").IsOwned)
            return;

        if (pause)
        {
            // We want to know when bunker will be fully repaired
            TimeSpan totalRepairTime = new TimeSpan(0,0,0);

            int tempBunkerShieldHp = _lastBunkerShieldHp;
            
            // Counts the heal periods needed from the stored hp. For example, 600 hp needs two
            // heals (675, 750), so the time is the stored date plus 48 minutes; a full shield
            // gives zero time.
            while(tempBunkerShieldHp < maxBunkerShieldHp)
            {
                totalRepairTime += timeBetweenTwoHeals;
                tempBunkerShieldHp += healAmount;
            }

            // The time is counted from the last heal date, not from now, so a period already
            // partly passed is included.
            var localNotificationTime = _lastBunkerShieldDate.Add(totalRepairTime);

            ValbezoDebug.Log("[ShieldManager] Last bunker heal or damage : " + _lastBunkerShieldDate + " and was at " + _lastBunkerShieldHp + "/" + maxBunkerShieldHp + " shield hp.");
            ValbezoDebug.Log("[ShieldManager] Complete healing should occur on " + localNotificationTime + ". Current time is " + System.DateTime.Now);

            // If the full-repair time has already passed, for example with a full shield, no
            // notification is created.
            if (localNotificationTime > DateTime.Now) // Bunker is not repaired yet
            {
                ValbezoDebug.Log("[ShieldManager] Next notificationTime is: " + localNotificationTime);

                LocalNotification.Instance.CreateNotification(Valbezo.ValbezoLocManager.GetLocalisation("Notification_ArmorFull_Title"), 
                                                              Valbezo.ValbezoLocManager.GetLocalisation("Notification_ArmorFull_Desc"),
                                                              localNotificationTime);
            }
            else
            {
                ValbezoDebug.Log("[ShieldManager] No notification since the bunker is already ready: " + (localNotificationTime - DateTime.Now));
            }
        }
        else
        {
            // On resume, notifications are cleared because the player is back in the app.
            LocalNotification.Instance.DeleteAllNotifications();
        }
    }

    private void HealWithTime()
    {
        bool updatedValues = false;

        // Auto-repair pins the shield to full and moves the date to now on every call.
        if (Shop.Instance.GetGameItem("ArmorAutoRepairItem").IsOwned)
        {
            _lastBunkerShieldDate = System.DateTime.Now;
            _lastBunkerShieldHp = maxBunkerShieldHp;
            updatedValues = true;
        }
        else
        {
            TimeSpan timeFromLastHeal = DateTime.Now.Subtract(_lastBunkerShieldDate);

            // Each full period moves the date by exactly one period and adds one clamped heal. For
            // example, with the date at 10:00, now at 10:50 and hp at 500, two steps give 10:48
            // and 650 hp.
            while (timeFromLastHeal.TotalMinutes > timeBetweenTwoHealInMinutes)
            {
                updatedValues = true;
                _lastBunkerShieldDate = _lastBunkerShieldDate.AddMinutes(timeBetweenTwoHealInMinutes);
                _lastBunkerShieldHp = Mathf.Clamp(_lastBunkerShieldHp + healAmount, 0, maxBunkerShieldHp);
                timeFromLastHeal = DateTime.Now.Subtract(_lastBunkerShieldDate);
            }
        }

        // The settings are written only when something changed, so most reads do not write to the
        // save.
        if (updatedValues)
        {
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldHp", _lastBunkerShieldHp);
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_ENV_DICT_LOCAL_SHARED_SETTINGS, "bunkerShieldDate", _lastBunkerShieldDate.ToBinary().ToString());
        }
    }

    private void LogEverything()
    {
        // Reading these properties outside a mission can itself run HealWithTime and save.
        ValbezoDebug.Log("[ShieldManager] CurrentShield Hp is : " + CurrentShieldHp
            + ", next heal is in : " + TimeBeforeShieldHeal.TotalMinutes + " minutes ( last time was : " + _lastBunkerShieldDate + " ).");
    }

    /// <summary>
    /// Satisfied only while the shield is below max. The virtual save is ignored, and the check
    /// reads Instance, so ShieldManager must have started first.
    /// </summary>
    private class DamagedShieldDependency : Dependency
    {
        public override bool IsDependencySatisfied()
        {
            return (Instance.CurrentShieldHp < maxBunkerShieldHp);
        }

        public override bool IsDependencyVirtuallySatisfied(Valbezo.VirtualShopSave virtualSave)
        {
            return (Instance.CurrentShieldHp < maxBunkerShieldHp);
        }

        public override bool CheckIntegrity()
        {
            return true;
        }
        
        public override bool IsGameplayDependency
        {
            get { return true; }
        }
    }
}
