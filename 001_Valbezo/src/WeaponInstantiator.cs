/*
 * Builds the player's weapons for the in-game scene. Awake reads the four equipped slots (tap,
 * long press, double long press, double-finger slide) from the mission variables, or falls back to
 * fixed defaults. It then clears any weapon whose input type does not match its slot, spawns the
 * matching prefabs as children of this object and writes the final choices back. On Map_03b and
 * Map_04b the double long press slot is forced to the machine gun or the flamethrower. The
 * previous choice is kept and restored when the scene's exit event fires, or else when this
 * component is destroyed.
 */
using UnityEngine;
using Valbezo;

public class WeaponInstantiator : MonoBehaviour {
	[SerializeField]
	private AbstractWeapon.EWeapon _tapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;

	[SerializeField]
	private AbstractWeapon.EWeapon _longpressWeapon = AbstractWeapon.EWeapon.E_MORTAR;

	[SerializeField]
	private AbstractWeapon.EWeapon _doublelongpressWeapon = AbstractWeapon.EWeapon.E_MACHINEGUN;

	[SerializeField]
	private AbstractWeapon.EWeapon _doubleslideWeapon;

	[SerializeField]
	private GameObject _simpleRifle = null;
	
	[SerializeField]
	private GameObject _shotGun = null;
	
	[SerializeField]
	private GameObject _mortar = null;

	[SerializeField]
	private GameObject _grenade = null;
	
	[SerializeField]
	private GameObject _machinegun = null;

	[SerializeField]
	private GameObject _flamethrower = null;

	[SerializeField]
	private GameObject _napalm = null;

	[SerializeField]
	private GameObject _bombtrail = null;

	[SerializeField]
	private GameObject _mineDropper = null;

    // La brasie
    private AbstractWeapon.EWeapon _doubleLongPressEquippedWeaponBeforeDedeLaBraise = AbstractWeapon.EWeapon.E_NONE;
    /// <summary>
    /// True while subscribed to the scene exit event. It lets OnDestroy restore the slot only when
    /// the exit event has not already done so.
    /// </summary>
    private bool _registeredOnExitScene = false;


    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            ResetEquippedDoubleLongPressWeapon();
        }
    }




	/// <summary>
	/// Maps a weapon to its inspector-assigned prefab. E_NONE and any unlisted value return null.
	/// </summary>
	private GameObject WeaponToPrefab(AbstractWeapon.EWeapon weapon) {
		switch(weapon) {
		case (AbstractWeapon.EWeapon.E_SIMPLERIFLE): {
			return _simpleRifle;
		}
		case (AbstractWeapon.EWeapon.E_SHOTGUN): {
			return _shotGun;
		}
		case (AbstractWeapon.EWeapon.E_MORTAR): {
			return _mortar;
		}
		case (AbstractWeapon.EWeapon.E_GRENADE): {
			return _grenade;
		}
		case (AbstractWeapon.EWeapon.E_MACHINEGUN): {
			return _machinegun;
		}
		case (AbstractWeapon.EWeapon.E_FLAMETHROWER): {
			return _flamethrower;
		}
		case (AbstractWeapon.EWeapon.E_NAPALM): {
			return _napalm;
		}
		case (AbstractWeapon.EWeapon.E_BOMBTRAIL): {
			return _bombtrail;
		}
		case (AbstractWeapon.EWeapon.E_MINESDROPER): {
			return _mineDropper;
		}
		default: {
			return null;
		}
		}
	}
	
	// Use this for initialization
	void Awake () {
		AbstractWeapon.EWeapon equippedTapWeapon;
		AbstractWeapon.EWeapon equippedLongpressWeapon;
		AbstractWeapon.EWeapon equippedDoubleLongpressWeapon;
		AbstractWeapon.EWeapon equippedDoubleSlideWeapon;
		
		// The mission variables are used only when the instance exists and its Init flag is set;
		// otherwise all four slots take the defaults below.
		if(MissionVariables.Instance != null && MissionVariables.Instance.Init) 
		{
			equippedTapWeapon = MissionVariables.EquippedTapWeapon;
			equippedLongpressWeapon = MissionVariables.EquippedLongPressWeapon;

            // The saved choice, say X, is stored before the slot is overwritten. The forced weapon
            // is then spawned and written back at the end of Awake, and X is written back when the
            // player leaves.
            if (LoadingSceneManager.CurrentLevelName.Equals("Map_03b"))
            {
                // On chope l'info
                _doubleLongPressEquippedWeaponBeforeDedeLaBraise = MissionVariables.EquippedDoubleLongPressWeapon;
                // On arme la bonne arme
                equippedDoubleLongpressWeapon = AbstractWeapon.EWeapon.E_MACHINEGUN;
                // REset de l'armement si on repart ailleurs
                InGameScene.StartExitInGameSceneEvent += ResetEquippedDoubleLongPressWeapon;
                _registeredOnExitScene = true;
            }
            else if (LoadingSceneManager.CurrentLevelName.Equals("Map_04b"))
            {
                // On chope l'info
                _doubleLongPressEquippedWeaponBeforeDedeLaBraise = MissionVariables.EquippedDoubleLongPressWeapon;
                // On arme la bonne arme
                equippedDoubleLongpressWeapon = AbstractWeapon.EWeapon.E_FLAMETHROWER;
                // REset de l'armement si on repart ailleurs
                InGameScene.StartExitInGameSceneEvent += ResetEquippedDoubleLongPressWeapon;
                _registeredOnExitScene = true;
            }
            else
            {
			    equippedDoubleLongpressWeapon = MissionVariables.EquippedDoubleLongPressWeapon;
            }

			equippedDoubleSlideWeapon = MissionVariables.EquippedDoubleFingerSlideWeapon;
		}
		else
		{
			// If for som reason refreshing MissionVariables is not happening...
            ValbezoDebug.LogError("[WeaponInstantiator] MissionVariables are not initialized! should not happen! Defaulting weapons");
			equippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
			equippedLongpressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
			equippedDoubleLongpressWeapon = AbstractWeapon.EWeapon.E_MACHINEGUN;
			equippedDoubleSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
		}
		
		//should not happen unless pb in missionVariables
		if(AbstractWeapon.GetWeaponTypeByWeapon(equippedTapWeapon) != AbstractWeapon.EWeaponType.E_TAP) {
			equippedTapWeapon = AbstractWeapon.EWeapon.E_NONE;
		}
		if(AbstractWeapon.GetWeaponTypeByWeapon(equippedLongpressWeapon) != AbstractWeapon.EWeaponType.E_LONGPRESS) {
			equippedLongpressWeapon = AbstractWeapon.EWeapon.E_NONE;
		}
		if(AbstractWeapon.GetWeaponTypeByWeapon(equippedDoubleLongpressWeapon) != AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS) {
			equippedDoubleLongpressWeapon = AbstractWeapon.EWeapon.E_NONE;
		}
		if(AbstractWeapon.GetWeaponTypeByWeapon(equippedDoubleSlideWeapon) != AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE) {
			equippedDoubleSlideWeapon = AbstractWeapon.EWeapon.E_NONE;
		}
		
		if(equippedTapWeapon != AbstractWeapon.EWeapon.E_NONE) {
			// Parenting the spawned weapon to this object means it is destroyed along with the
			// instantiator.
			GameObject aGameObject = (GameObject) Object.Instantiate(WeaponToPrefab(equippedTapWeapon));
			aGameObject.transform.parent = transform;
		}
		if(equippedLongpressWeapon != AbstractWeapon.EWeapon.E_NONE) {
			GameObject aGameObject = (GameObject) Object.Instantiate(WeaponToPrefab(equippedLongpressWeapon));
			aGameObject.transform.parent = transform;
		}
		if(equippedDoubleLongpressWeapon != AbstractWeapon.EWeapon.E_NONE) {
			GameObject aGameObject = (GameObject) Object.Instantiate(WeaponToPrefab(equippedDoubleLongpressWeapon));
			aGameObject.transform.parent = transform;
		}
		if(equippedDoubleSlideWeapon != AbstractWeapon.EWeapon.E_NONE) {
			GameObject aGameObject = (GameObject) Object.Instantiate(WeaponToPrefab(equippedDoubleSlideWeapon));
			aGameObject.transform.parent = transform;
		}
		
		// The write-back stores any slots cleared above and the forced weapon on Map_03b or
		// Map_04b. That is why the earlier double long press choice has to be restored afterwards.
		MissionVariables.EquippedTapWeapon = equippedTapWeapon;
		MissionVariables.EquippedLongPressWeapon = equippedLongpressWeapon;
		MissionVariables.EquippedDoubleLongPressWeapon = equippedDoubleLongpressWeapon;
		MissionVariables.EquippedDoubleFingerSlideWeapon = equippedDoubleSlideWeapon;
	}

    /// <summary>
    /// Unsubscribes and clears the flag before restoring, so the exit event and OnDestroy together
    /// restore the slot only once.
    /// </summary>
    private void ResetEquippedDoubleLongPressWeapon()
	{
        InGameScene.StartExitInGameSceneEvent -= ResetEquippedDoubleLongPressWeapon;
        _registeredOnExitScene = false;
		MissionVariables.EquippedDoubleLongPressWeapon = _doubleLongPressEquippedWeaponBeforeDedeLaBraise;
	}

}
