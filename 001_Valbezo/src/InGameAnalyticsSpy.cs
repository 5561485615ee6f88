/*
 * Counts kills by kind and ammunition use per weapon during a mission, keeping each count in a
 * SpiedEvent that persists a running total and an unsent remainder in the user save. Start builds
 * the counters and subscribes to the global death, ammo and mission-finished events, and the
 * scene-exit event or OnDestroy removes those subscriptions. When the mission-finished event
 * fires, every counter logs one analytics event per whole step it has gathered, then writes its
 * total and leftover remainder back to the save.
 */
using System;
using Valbezo.Extensions;
using UnityEngine;
using System.Collections.Generic;

public class InGameAnalyticsSpy : MonoBehaviour {
    /// <summary>
    /// Save key prefix for each running total; remainders use their own prefix.
    /// </summary>
    const string pref = "stats_";

    /// <summary>
    /// Values 0 to 6 double as indexes into the kill counters built in Start, so this order must
    /// match that array; OTHER lies far outside it and is never used as an index.
    /// </summary>
    private enum EHittableType {
        TROOPER,
        RED_TROOPER,
        TANK,
        RED_TANK,
        CHICKEN,
        BUILDINGS,
        CRATE,
        OTHER = 42
    }

    /// <summary>
    /// Both values are loaded in the constructor, falling back to zero when nothing is saved, and
    /// are only written back by SendToAnalyticsAndSaveRemainder.
    /// </summary>
    private class SpiedEvent{
        private string _saveEntryNameForTotal;
        private int _currentTotalNumber;

        private string _saveEntryNameForAnalyticsRemainder;
        private int _currentAnalyticsRemainder;

        private bool _sendToAnalytics;
        private string _analyticsEventName;
        private int _analyticsSendindStep;

        /// <summary>
        /// Counter that is saved but never reported: sending is off, so the step set here is not
        /// used.
        /// </summary>
        public SpiedEvent(string eventName) {
            _sendToAnalytics = false;

            _saveEntryNameForTotal = pref + eventName;
            _saveEntryNameForAnalyticsRemainder = "analyticsRemainder_" + eventName;
            _analyticsEventName = eventName;
            _analyticsSendindStep = 10000;

            if(!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.DEFAULT, _saveEntryNameForAnalyticsRemainder, out _currentAnalyticsRemainder)){
                _currentAnalyticsRemainder = 0;
            }

            if(!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.DEFAULT, _saveEntryNameForTotal, out _currentTotalNumber)){
                _currentTotalNumber = 0;
            }
        }

        public SpiedEvent(string eventName, int analyticsSendindStep) {
            _sendToAnalytics = true;

            _saveEntryNameForTotal = pref + eventName;
            _saveEntryNameForAnalyticsRemainder = "analyticsRemainder_" + eventName;
            _analyticsEventName = eventName;
            _analyticsSendindStep = analyticsSendindStep;

            if(!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.DEFAULT, _saveEntryNameForAnalyticsRemainder, out _currentAnalyticsRemainder)){
                _currentAnalyticsRemainder = 0;
            }

            if(!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.DEFAULT, _saveEntryNameForTotal, out _currentTotalNumber)){
                _currentTotalNumber = 0;
            }
        }

        public void SendToAnalyticsAndSaveRemainder(){
            // Send to analytics
            if(_sendToAnalytics){
                // Whole steps become events and only the leftover is kept: a remainder of 237 with
                // step 100 sends two events and saves 37.
                int numberToBeSent = _currentAnalyticsRemainder / _analyticsSendindStep;
                _currentAnalyticsRemainder %= _analyticsSendindStep;

                for (int i = 0; i < numberToBeSent; i++) {
                    Valbezo.Analytics.instance.LogEvent(_analyticsEventName, new Dictionary<string, string>());
                }
            }

            // keep remainder for next time
            Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.DEFAULT, _saveEntryNameForAnalyticsRemainder, _currentAnalyticsRemainder);
            Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.DEFAULT, _saveEntryNameForTotal, _currentTotalNumber);
        }

        /// <summary>
        /// The total and the remainder grow together, but only the remainder shrinks when events
        /// are sent.
        /// </summary>
        public void IncrementValue(int addition){
            _currentAnalyticsRemainder += addition;
            _currentTotalNumber += addition;
        }

        public void IncrementValue(){
            IncrementValue(1);
        }
    }

    private SpiedEvent[] _spiedValues;
    private Dictionary<AbstractWeapon.EWeapon, int> _weaponToSpiedValuesIndex;
    /// <summary>
    /// Equals the number of kill counters, so the weapon counters start right after them in
    /// _spiedValues.
    /// </summary>
    static readonly int _weaponFirstIndex = 7;

    public InGameAnalyticsSpy() {
        // Maps each weapon to its ammo counter; the offsets follow the order of the weapon entries
        // in Start.
        _weaponToSpiedValuesIndex = new Dictionary<AbstractWeapon.EWeapon, int>(){
            { AbstractWeapon.EWeapon.E_SIMPLERIFLE, _weaponFirstIndex },
            { AbstractWeapon.EWeapon.E_SHOTGUN, _weaponFirstIndex + 1 },
            { AbstractWeapon.EWeapon.E_MORTAR, _weaponFirstIndex + 2 },
            { AbstractWeapon.EWeapon.E_GRENADE, _weaponFirstIndex + 3 },
            { AbstractWeapon.EWeapon.E_MACHINEGUN, _weaponFirstIndex + 4 },
            { AbstractWeapon.EWeapon.E_FLAMETHROWER, _weaponFirstIndex + 5 },
            { AbstractWeapon.EWeapon.E_NAPALM, _weaponFirstIndex + 6 },
            { AbstractWeapon.EWeapon.E_BOMBTRAIL, _weaponFirstIndex + 7 },
            { AbstractWeapon.EWeapon.E_MINESDROPER, _weaponFirstIndex + 8 }
        };
    }

    bool _registeredOnExitScene = false;

    /// <summary>
    /// Removes the static event subscriptions if the scene-exit event has not already done so, so
    /// the global events stop calling into a destroyed component.
    /// </summary>
    void OnDestroy() {
        if(_registeredOnExitScene){
            OnStartExitScene();
        }
    }

    /// <summary>
    /// Builds the counters before subscribing so no handler can reach an unset array; entry order
    /// must follow EHittableType, then the weapon map.
    /// </summary>
    void Start() {
        // initialized default list
        _spiedValues = new SpiedEvent[] {
            new SpiedEvent("killed100Troopers", 100),
            new SpiedEvent("killed100RedTroopers", 100),
            new SpiedEvent("killed10Tanks", 10),
            new SpiedEvent("killed10RedTanks", 10),
            new SpiedEvent("killed10Chickens", 10),
            new SpiedEvent("killed5Buildings", 5),
            new SpiedEvent("killed100Crates", 100),
            new SpiedEvent("weaponRifle200AmmoUsed", 200),
            new SpiedEvent("weaponShotgun100AmmoUsed", 100),
            new SpiedEvent("weaponMortar50AmmoUsed", 50),
            new SpiedEvent("weaponGrenade100AmmoUsed", 100),
            new SpiedEvent("weaponMachineGun500AmmoUsed", 500),
            new SpiedEvent("weaponFlameThrower500AmmoUsed", 500),
            new SpiedEvent("weaponNapalm100AmmoUsed", 100),
            new SpiedEvent("weaponBombTrail100AmmoUsed", 100),
            new SpiedEvent("weaponMinesDropper100AmmoUsed", 100)
        };

        // init event callbacks
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        // Set right after subscribing so OnDestroy knows the subscriptions still have to be
        // removed.
        _registeredOnExitScene = true;

        WaveManager.MissionHasReallyFinishedEarlyEvent += SendResultsToAnalytics;
        AbstractWeapon.weaponUsedAmmo += OnWeaponUseAmmo;
        Hittable.onHittableDiedGlobalEvent += OnHittableDied;
    }

    /// <summary>
    /// Only unsubscribes; counts added since the last mission-finished event are not written to the
    /// save here.
    /// </summary>
    void OnStartExitScene() {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;

        WaveManager.MissionHasReallyFinishedEarlyEvent -= SendResultsToAnalytics;
        AbstractWeapon.weaponUsedAmmo -= OnWeaponUseAmmo;
        Hittable.onHittableDiedGlobalEvent -= OnHittableDied;
    }

    void OnWeaponUseAmmo(AbstractWeapon.EWeapon eWeapon) {
        // Weapons without a counter are logged as errors and not counted.
        if(_weaponToSpiedValuesIndex.ContainsKey(eWeapon)){
            _spiedValues[_weaponToSpiedValuesIndex[eWeapon]].IncrementValue();
        } else{
            ValbezoDebug.LogError("[InGameAnalyticsSpy] Unknown weapon " + eWeapon);
        }
    }

    void OnHittableDied(Hittable obj) {
        EHittableType type = HittableTypeFromHittable(obj);

        if(type != EHittableType.OTHER){
            // The enum value is the array index, so a dead tank (TANK = 2) increments the
            // killed10Tanks counter.
            _spiedValues[(int)type].IncrementValue();
        }
    }

    static EHittableType HittableTypeFromHittable(Hittable obj) {
        Type objType = obj.GetType();

        // Checks run in this order and the first matching base wins; a Character of any other kind
        // falls out of the switch and ends as OTHER.
        if (objType.IsDerivedFromType<Character>()) {
            Character c = (Character)obj;

            switch (c.characterType) {
                case Character.ECharacterType.E_CHAR_TYPE_TROOPER:
                    return EHittableType.TROOPER;
                case Character.ECharacterType.E_CHAR_TYPE_RED_TROOPER:
                    return EHittableType.RED_TROOPER;
                case Character.ECharacterType.E_CHAR_TYPE_TANK:
                    return EHittableType.TANK;
                case Character.ECharacterType.E_CHAR_TYPE_RED_TANK:
                    return EHittableType.RED_TANK;
            }
        } else if (objType.IsDerivedFromType<Crate>()) {
            return EHittableType.CRATE;
        } else if (objType.IsDerivedFromType<DestroyableObjects>()) {
            return EHittableType.BUILDINGS;
        } else if (objType.IsDerivedFromType<CocotteController>()) {
            return EHittableType.CHICKEN;
        }

        return EHittableType.OTHER;
    }

    /// <summary>
    /// Both arguments are ignored: every counter reports and saves the same way whether the mission
    /// was won or not.
    /// </summary>
    void SendResultsToAnalytics(bool victory, WaveManager.MissionDescription desc){
        foreach(SpiedEvent e in _spiedValues){
            e.SendToAnalyticsAndSaveRemainder();
        }
    }
}
