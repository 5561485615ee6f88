/*
 * Holds the next mission and map and the equipped weapon for each of four touch gestures, keeping
 * each weapon choice in the save. The static properties read the live instance's fields once Start
 * has run, and the saved value before that or when there is no instance. Their setters validate
 * the value, update the instance, save it and raise equipmentHasChanged. Start restores each slot
 * from the save or from the first owned weapon of that gesture. It then listens to shop ownership
 * changes, so a newly bought weapon fills an empty slot.
 */
using UnityEngine;
using System;
using Valbezo;

public class MissionVariables : MonoBehaviour {
	
	/// <summary>
	/// The last Awake wins; a second copy logs an error and replaces the first.
	/// </summary>
	static MissionVariables _instance;
	public static MissionVariables Instance {
		get {
			return _instance;
		}
	}
	/// <summary>
	/// Becomes true at the start of Start; before that the static getters read the save instead of
	/// the fields below.
	/// </summary>
	bool _init = false;
	public bool Init {
		get {
			return _init;
		}
	}
	
	[HideInInspector]
	public WaveManager.EMission nextMission;

	/// <summary>
	/// In-memory slots, E_NONE until Start fills them.
	/// </summary>
	AbstractWeapon.EWeapon _eWeaponTap = AbstractWeapon.EWeapon.E_NONE;
	AbstractWeapon.EWeapon _eWeaponLongPress = AbstractWeapon.EWeapon.E_NONE;
	AbstractWeapon.EWeapon _eWeaponDoubleFingerSlide = AbstractWeapon.EWeapon.E_NONE;
	AbstractWeapon.EWeapon _eWeaponDoubleLongPress = AbstractWeapon.EWeapon.E_NONE;
	
	/// <summary>
	/// Start passes these same strings as literals, so a rename here must be made there too.
	/// </summary>
	static string _weaponTapSaveEntryKey = "EquippedTapWeapon";
	static string _weaponLongPressSaveEntryKey = "EquippedLongPressWeapon";
	static string _weaponDoubleFingerSlideSaveEntryKey = "EquippedDoubleFingerSlideWeapon";
	static string _weaponDoubleLongPressSaveEntryKey = "EquippedDoubleLongPressWeapon";

    /// <summary>
    /// Static; raised by each Equipped...Weapon setter with the gesture type and the value given,
    /// including the four assignments in Start.
    /// </summary>
    public static event Action<AbstractWeapon.EWeaponType, AbstractWeapon.EWeapon> equipmentHasChanged;

    [HideInInspector]
    public string nextMap = "Map_01";

    void Awake()
    {
		if(_instance != null)
		{
			ValbezoDebug.LogError("MissionVariables should be unique.");
		}

		_instance = this;
    }
    
	void Start()
	{
		// Set before the assignments below so that the setters also write the instance fields;
		// otherwise they would only save, and the fields the getters then read would stay E_NONE.
		_init = true;
		
		// Each goes through its public setter, so the chosen weapon is saved back and
		// equipmentHasChanged fires once per gesture at startup.
		EquippedDoubleFingerSlideWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, "EquippedDoubleFingerSlideWeapon");
		EquippedDoubleLongPressWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, "EquippedDoubleLongPressWeapon");
		EquippedLongPressWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_LONGPRESS, "EquippedLongPressWeapon");
		EquippedTapWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_TAP, "EquippedTapWeapon");

        // Every weapon's shop item is watched so that a purchase can fill an empty slot; only
        // E_NONE may lack an item without an error.
        foreach(AbstractWeapon.WeaponInfo weaponInfo in AbstractWeapon.weaponInfoByWeaponType)
        {
            GameItem item = Shop.Instance.GetGameItem(weaponInfo.name);
            if (item != null)
            {
                item.OwnedCountHasChanged += WeaponOwnedCountHasChanged;
            }
            else if (weaponInfo.name != AbstractWeapon.EWeapon.E_NONE.ToString())
            {
                ValbezoDebug.LogError("[MissionVariables] Unable to find a shop item for the non-E_NONE weapon \"" + weaponInfo.name + "\"!!!");
            }
        }
	}

    void OnDestroy()
    {
    }

    /// <summary>
    /// Auto-equips only when the weapon is now owned, is not E_NONE and its gesture slot is empty;
    /// for example, buying a first long-press weapon equips it, and buying a second leaves the
    /// first in place.
    /// </summary>
    private void WeaponOwnedCountHasChanged(GameItem weaponItem, int oldCount, int newOwnedCount)
    {
        ValbezoDebug.Log("[MissionVariables] WeaponOwnedCountHasChanged " + weaponItem.Name);

        AbstractWeapon.EWeapon eWeaponChanged = AbstractWeapon.GetWeaponByName(weaponItem.Name);
        AbstractWeapon.EWeaponType weaponTypeChanged = AbstractWeapon.GetWeaponTypeByWeapon(eWeaponChanged);

        if (newOwnedCount > 0 && eWeaponChanged != AbstractWeapon.EWeapon.E_NONE
            && GetCurrentEquippedWeapon(weaponTypeChanged) == AbstractWeapon.EWeapon.E_NONE)
        {
            SetCurrentEquippedWeapon(weaponTypeChanged, eWeaponChanged);
        }
    }
	
	/// <summary>
	/// Order of choice: the saved weapon if it is not E_NONE and belongs to this gesture, else the
	/// first owned weapon that GetWeaponsByType lists, else E_NONE. A tap weapon saved under the
	/// long-press key is therefore ignored.
	/// </summary>
	AbstractWeapon.EWeapon InitEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, string saveEntryName)
	{
		int weaponFromSave = (int)AbstractWeapon.EWeapon.E_NONE;
		if(UserSettingsSystem.CurrentSave.GetStoredValue<int>(EEnvDict._GENERAL_SCORE, saveEntryName, out weaponFromSave)
        && weaponFromSave != (int)AbstractWeapon.EWeapon.E_NONE
        && AbstractWeapon.GetWeaponTypeByWeapon((AbstractWeapon.EWeapon)weaponFromSave) == eWeaponType)
		{
            ValbezoDebug.Log("[MissionVariables] equiped " + (AbstractWeapon.EWeapon)weaponFromSave + " as " + eWeaponType);
			return (AbstractWeapon.EWeapon)weaponFromSave;
		}
		
		foreach(AbstractWeapon.EWeapon eWeapon in AbstractWeapon.GetWeaponsByType(eWeaponType))
		{
			if(AbstractWeapon.IsWeaponOwned(eWeapon))
			{
                ValbezoDebug.Log("[MissionVariables] equiped " + eWeapon + " as " + eWeaponType);
				return eWeapon;
			}
		}

        ValbezoDebug.Log("[MissionVariables] " + eWeaponType + " not equipped!");
        return AbstractWeapon.EWeapon.E_NONE;
	}
	
	static string SaveEntryKeyForWeaponType(AbstractWeapon.EWeaponType eWeaponType)
	{
		switch(eWeaponType)
		{
			case AbstractWeapon.EWeaponType.E_TAP:
				return _weaponTapSaveEntryKey;
			case AbstractWeapon.EWeaponType.E_LONGPRESS:
				return _weaponLongPressSaveEntryKey;
			case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
				return _weaponDoubleFingerSlideSaveEntryKey;
			case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
				return _weaponDoubleLongPressSaveEntryKey;
			default:
				return string.Empty;
		}
	}
	
	/// <summary>
	/// Maps a gesture type to its field; other types read as E_NONE, and writes to them are
	/// dropped.
	/// </summary>
	AbstractWeapon.EWeapon this[AbstractWeapon.EWeaponType eWeaponType]
	{
		get
		{
			switch(eWeaponType)
			{
				case AbstractWeapon.EWeaponType.E_TAP:
					return _eWeaponTap;
				case AbstractWeapon.EWeaponType.E_LONGPRESS:
					return _eWeaponLongPress;
				case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
					return _eWeaponDoubleFingerSlide;
				case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
					return _eWeaponDoubleLongPress;
				default:
					return AbstractWeapon.EWeapon.E_NONE;
			}
		}
		set
		{
			switch(eWeaponType)
			{
				case AbstractWeapon.EWeaponType.E_TAP:
					_eWeaponTap = value;
					break;
				case AbstractWeapon.EWeaponType.E_LONGPRESS:
					_eWeaponLongPress = value;
					break;
				case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
					_eWeaponDoubleFingerSlide = value;
					break;
				case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
					_eWeaponDoubleLongPress = value;
					break;
				default:
					break;
			}
		}
	}
	
	
	/// <summary>
	/// After Start this returns the field; before that, or with no instance, it casts the saved int
	/// as it is, without the gesture check that InitEquippedWeapon applies.
	/// </summary>
	static AbstractWeapon.EWeapon GetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType)
	{
		if(_instance != null && _instance._init)
		{
			return _instance[eWeaponType];
		}

		int weapon;

		if(UserSettingsSystem.CurrentSave.GetStoredValue<int>(EEnvDict._GENERAL_SCORE, SaveEntryKeyForWeaponType(eWeaponType), out weapon))
		{
			return (AbstractWeapon.EWeapon)weapon;
		}
		else
		{
			return AbstractWeapon.EWeapon.E_NONE;
		}
	}
	
	/// <summary>
	/// E_NONE as a gesture type is always rejected; E_NONE as a weapon passes for any gesture, so
	/// clearing a slot is allowed; any other weapon must belong to the gesture.
	/// </summary>
	static bool IsWeaponEquippableForType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		if (eWeaponType == AbstractWeapon.EWeaponType.E_NONE)
		{
			ValbezoDebug.LogError("[MissionVariables] You are trying to assign a E_NONE weapon type.");
            return false;
        }

        if (eWeapon != AbstractWeapon.EWeapon.E_NONE && AbstractWeapon.GetWeaponTypeByWeapon(eWeapon) != eWeaponType)
        {
            ValbezoDebug.LogError("[MissionVariables] You are trying to assign " + eWeapon + " to the weapon type " + eWeaponType);
            return false;
        }

        return true;
    }
	
	/// <summary>
	/// A rejected pair changes nothing; an accepted one updates the field only after Start, but is
	/// saved as its int value either way.
	/// </summary>
	static void SetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		if (IsWeaponEquippableForType(eWeaponType, eWeapon))
		{
			if(_instance != null && _instance._init)
			{
				_instance[eWeaponType] = eWeapon;
			}

			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict._GENERAL_SCORE, SaveEntryKeyForWeaponType(eWeaponType), (int)eWeapon);
		}
	}
	
	/// <summary>
	/// All four gesture properties share this shape: read through GetEquippedWeaponByType, write
	/// through SetEquippedWeaponByType, then notify listeners.
	/// </summary>
	public static AbstractWeapon.EWeapon EquippedDoubleFingerSlideWeapon
	{
		get
		{
			return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE);
		}
		set
		{
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, value);

            if (equipmentHasChanged != null)
            {
                equipmentHasChanged(AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE, value);
            }
		}
	}
	
	public static AbstractWeapon.EWeapon EquippedDoubleLongPressWeapon
	{
		get
		{
			return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS);
		}
		set
		{
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, value);

            if (equipmentHasChanged != null)
            {
                equipmentHasChanged(AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS, value);
            }
		}
	}
	
	public static AbstractWeapon.EWeapon EquippedLongPressWeapon
	{
		get
		{
			return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS);
		}
		set
		{
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS, value);

            if (equipmentHasChanged != null)
            {
                equipmentHasChanged(AbstractWeapon.EWeaponType.E_LONGPRESS, value);
            }
		}
	}
	
	public static AbstractWeapon.EWeapon EquippedTapWeapon
	{
		get
		{
			return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP);
		}
		set
		{
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP, value);

            if (equipmentHasChanged != null)
            {
                equipmentHasChanged(AbstractWeapon.EWeaponType.E_TAP, value);
            }
		}
	}

	/// <summary>
	/// Routes through the public properties so that listeners are notified; a gesture type outside
	/// the four only logs and changes nothing.
	/// </summary>
	public static void SetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
    {
        ValbezoDebug.Log("[MissionVariables] eqquiping " + eWeapon + " as " + eWeaponType);
        switch (eWeaponType)
        {
            case AbstractWeapon.EWeaponType.E_TAP:
                EquippedTapWeapon = eWeapon;
                break;
            case AbstractWeapon.EWeaponType.E_LONGPRESS:
                EquippedLongPressWeapon = eWeapon;
                break;
            case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
                EquippedDoubleLongPressWeapon = eWeapon;
                break;
            case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
                EquippedDoubleFingerSlideWeapon = eWeapon;
                break;
        }
    }

	/// <summary>
	/// Reads through the same properties, so it follows the before-Start and after-Start rules
	/// above; other types give E_NONE.
	/// </summary>
	public static AbstractWeapon.EWeapon GetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType)
	{
		switch (eWeaponType)
		{
			case AbstractWeapon.EWeaponType.E_TAP:
				return EquippedTapWeapon;
			case AbstractWeapon.EWeaponType.E_LONGPRESS:
                return EquippedLongPressWeapon;
			case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
                return EquippedDoubleLongPressWeapon;
			case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
                return EquippedDoubleFingerSlideWeapon;
			default:
				return AbstractWeapon.EWeapon.E_NONE;
		}
	}
}
