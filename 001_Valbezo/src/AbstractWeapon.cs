/*
 * Describes the game's weapons: the input style each one uses, the shop names of each weapon and
 * its upgrades, and a per-scene registry of the live weapon components. Each concrete weapon
 * registers itself by its Type in the scene's weapon dictionary during Awake. It then applies the
 * upgrades the shop marks as owned and enables its input once the wave manager reports the scene
 * ready. Static lookups read that registry through one accessor shared by all weapons. Bullets
 * used from a weapon's magazine are raised again as a static event carrying the weapon kind, until
 * the scene starts to exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valbezo;
using UnityEngine;

/// <summary>
/// Abstract weapon.
/// </summary>
public abstract class AbstractWeapon : MonoBehaviour
{ 
	#region enums

	/// <summary>
	/// The input style of a weapon; GetWeaponTypeByWeapon maps each EWeapon to one of these.
	/// </summary>
	public enum EWeaponType
	{
		E_TAP,			 //Weapon which use a position and fire a shot
		E_LONGPRESS,	 //Weapon which use a position during a period of time. the fire is an area.
		E_DOUBLEFINGERSLIDE, //"Continuous shot" : two finger slide on the controller's for a little time
		E_DOUBLELONGPRESS, //"Continuous shot" : two positions used for a certain time
		E_NONE
	}

	/// <summary>
	/// The integer value of each member indexes weaponInfoByWeaponType, so the members must stay in
	/// the same order as its entries, with E_NONE last.
	/// </summary>
	public enum EWeapon
	{
		E_NAPALM,
		E_MACHINEGUN,
		E_SIMPLERIFLE,
		E_MORTAR,
		E_SHOTGUN,
		E_GRENADE,
		E_FLAMETHROWER,
		E_BOMBTRAIL,
		E_MINESDROPER,
		E_NONE
	}

	public enum EUpgradeType
	{
		E_RANGE_IMPROVED,
		E_AUTO_FIRE,
		E_AMMO_IMPROVED,
		E_PIERCING_BULLETS,
		E_FRAGMENTATION_BULLET,
		E_WIDER_SHOT,
		E_RELOAD_TIME_REDUCED,
		E_EXTRA_SHOTS, 
		E_EXPLOSION_SIZE_IMPROVED,
		E_FLY_DURATION_REDUCED,
		E_DAMAGE_IMPROVED,
		E_EXTRA_PROJECTILES,
		E_SHOT_DENSITY_IMPROVED,
		E_EXPLOSIVE_BULLETS,
		E_TRAIL_WIDTH_IMPROVED,
		E_SLOW_BURN,
		E_STICKY_FIRE,
		E_FIRESTARTER,
		E_CHARGETIME_REDUCED,
		E_DURATION_IMPROVED
	}
	#endregion
	#region classes

	/// <summary>
	/// Holds the shop item name of an upgrade, the upgrade it grants, and the name of the sprite
	/// shown for it.
	/// </summary>
	public class UpgradeInfo
	{
		public string name;
		public EUpgradeType eUpgrade;
		public string upradeSpriteName;
		public UpgradeInfo(string upgradeName, EUpgradeType eUpgrade, string upgradeSpriteName)
		{
			this.name = upgradeName;
			this.eUpgrade = eUpgrade;
			this.upradeSpriteName = upgradeSpriteName;
		}
	}

	/// <summary>
	/// A weapon's shop item name and its upgrades, which can be enumerated and indexed in
	/// declaration order.
	/// </summary>
	public class WeaponInfo : IEnumerable<UpgradeInfo>
	{
		public string name;
		/// <summary>
		/// Stays an empty array when no upgrades are given, so enumeration and GetUpgrade still
		/// work on the E_NONE entry.
		/// </summary>
		private UpgradeInfo[] upgrades = new UpgradeInfo[]{};
		public WeaponInfo(string weaponName, params UpgradeInfo[] weaponUpgrades)
		{
			name = weaponName;
			// The upgrades are copied into a new array, so later changes to the caller's array do
			// not reach this object.
			if(weaponUpgrades.Length > 0)
			{
				upgrades = new UpgradeInfo[weaponUpgrades.Length];
				for(int i = 0; i < weaponUpgrades.Length; ++i)
				{
					upgrades[i] = weaponUpgrades[i];
				}
			}
		}

		IEnumerator<UpgradeInfo> IEnumerable<UpgradeInfo>.GetEnumerator()
		{
			return upgrades.Cast<UpgradeInfo>().GetEnumerator();
		}
		
		public UpgradeInfo this[int i]
		{
			get { return upgrades[i]; }
		}

		public UpgradeInfo GetUpgrade(EUpgradeType eType)
		{
			// Returns the first upgrade of that kind, or null when the weapon has none.
			return upgrades.FirstOrDefault(upgradeInfo => upgradeInfo.eUpgrade == eType);
		}

		public IEnumerator GetEnumerator()
		{
			return upgrades.GetEnumerator();
		}
	}

	#endregion
	#region static variables

	/// <summary>
	/// Indexed by (int)EWeapon. Awake reads upgrades 0 to 3 of the entry for its Type, so each real
	/// weapon entry needs at least four upgrades. The last entry has no upgrades and pairs with
	/// E_NONE.
	/// </summary>
	public static readonly WeaponInfo[] weaponInfoByWeaponType = new WeaponInfo[]{
		new WeaponInfo("PowerNapalm", 
			new UpgradeInfo("PowerNapalmTrailWidthImproved", 	EUpgradeType.E_TRAIL_WIDTH_IMPROVED,	"UpgradeMenu_WiderZone"),
			new UpgradeInfo("PowerNapalmAmmoImproved", 			EUpgradeType.E_AMMO_IMPROVED,			"UpgradeMenu_Ammo"),
			new UpgradeInfo("PowerNapalmSlowBurn", 				EUpgradeType.E_SLOW_BURN,				"UpgradeMenu_LongFire"),
			new UpgradeInfo("PowerNapalmStickyFire", 			EUpgradeType.E_STICKY_FIRE,				"UpgradeMenu_StickyFire")),
		new WeaponInfo("PowerMachineGun",
			new UpgradeInfo("PowerMachineGunPiercingBullets", 	EUpgradeType.E_PIERCING_BULLETS,		"UpgradeMenu_Piercing"),
			new UpgradeInfo("PowerMachineGunAutoFire", 			EUpgradeType.E_AUTO_FIRE,				"UpgradeMenu_Ammo"),
			new UpgradeInfo("PowerMachineGunShotDensityImproved", EUpgradeType.E_SHOT_DENSITY_IMPROVED,	"UpgradeMenu_DoubleShots"), 
			new UpgradeInfo("PowerMachineGunExplosiveBullets", 	EUpgradeType.E_EXPLOSIVE_BULLETS,		"UpgradeMenu_Explosive")),
		new WeaponInfo("PowerRifle",
			new UpgradeInfo("PowerRifleDamageImproved", 		EUpgradeType.E_DAMAGE_IMPROVED,			"UpgradeMenu_Damage"),
			new UpgradeInfo("PowerRifleRangeImproved", 			EUpgradeType.E_RANGE_IMPROVED,			"UpgradeMenu_Range"),
			new UpgradeInfo("PowerRiflePiercingBullets", 		EUpgradeType.E_PIERCING_BULLETS,		"UpgradeMenu_Piercing"),
			new UpgradeInfo("PowerRifleFragmentationBullet", 	EUpgradeType.E_FRAGMENTATION_BULLET,	"UpgradeMenu_Fragmentation")),
		new WeaponInfo("PowerMortar",
			new UpgradeInfo("PowerMortarFlyDurationReduced", 	EUpgradeType.E_FLY_DURATION_REDUCED,	"UpgradeMenu_FasterShot"),
			new UpgradeInfo("PowerMortarExplosionSizeImproved", EUpgradeType.E_EXPLOSION_SIZE_IMPROVED,"UpgradeMenu_WiderZone"),
			new UpgradeInfo("PowerMortarReloadTimeReduced", 	EUpgradeType.E_RELOAD_TIME_REDUCED,		"UpgradeMenu_FastReload"),
			new UpgradeInfo("PowerMortarExplosiveBullets", 		EUpgradeType.E_EXPLOSIVE_BULLETS,		"UpgradeMenu_Shrapnel")),
		new WeaponInfo("PowerShotgun",
			new UpgradeInfo("PowerShotgunWiderShot", 			EUpgradeType.E_WIDER_SHOT,				"UpgradeMenu_WiderZone"),
			new UpgradeInfo("PowerShotgunReloadTimeReduced", 	EUpgradeType.E_RELOAD_TIME_REDUCED,		"UpgradeMenu_FastReload"),
			new UpgradeInfo("PowerShotgunPiercingBullets", 		EUpgradeType.E_PIERCING_BULLETS,		"UpgradeMenu_Piercing"),
			new UpgradeInfo("PowerShotgunExtraShots", 			EUpgradeType.E_EXTRA_SHOTS,				"UpgradeMenu_DoubleShots")),
		new WeaponInfo("PowerGrenade",
			new UpgradeInfo("PowerGrenadeExplosionSizeImproved",EUpgradeType.E_EXPLOSION_SIZE_IMPROVED,	"UpgradeMenu_WiderZone"),
			new UpgradeInfo("PowerGrenadeAmmoImproved",			EUpgradeType.E_AMMO_IMPROVED,			"UpgradeMenu_Ammo"),
			new UpgradeInfo("PowerGrenadeChargeTimeReduced",	EUpgradeType.E_CHARGETIME_REDUCED,		"UpgradeMenu_FastReload"),
			new UpgradeInfo("PowerGrenadeExtraProjectiles",		EUpgradeType.E_EXTRA_PROJECTILES,		"UpgradeMenu_TripleToss")),
		new WeaponInfo("PowerFlamethrower",
			new UpgradeInfo("PowerFlamethrowerReloadTimeReduced",EUpgradeType.E_RELOAD_TIME_REDUCED,	"UpgradeMenu_FastReload"),
			new UpgradeInfo("PowerFlamethrowerAmmoImproved", 	EUpgradeType.E_AMMO_IMPROVED,			"UpgradeMenu_Ammo"), 
			new UpgradeInfo("PowerFlamethrowerAutoFire", 		EUpgradeType.E_AUTO_FIRE,				"UpgradeMenu_Ammo"),
			new UpgradeInfo("PowerFlamethrowerFirestarter",		EUpgradeType.E_FIRESTARTER,				"UpgradeMenu_FireStart")),
		new WeaponInfo("PowerBombTrail",
			new UpgradeInfo("PowerBombTrailReloadTimeReduced",	EUpgradeType.E_RELOAD_TIME_REDUCED,		"UpgradeMenu_FastReload"),
			new UpgradeInfo("PowerBombTrailTrailWidthImproved", EUpgradeType.E_TRAIL_WIDTH_IMPROVED,	"UpgradeMenu_WiderZone"),
			new UpgradeInfo("PowerBombTrailDamageImproved", 	EUpgradeType.E_DAMAGE_IMPROVED,			"UpgradeMenu_Damage"),
			new UpgradeInfo("PowerBombTrailShotDensityImproved",EUpgradeType.E_SHOT_DENSITY_IMPROVED,	"UpgradeMenu_DoubleShots")),
		new WeaponInfo("PowerMineDropper",
			new UpgradeInfo("PowerMineDropperReloadTimeReduced",EUpgradeType.E_RELOAD_TIME_REDUCED,	"UpgradeMenu_FastReload"),
			new UpgradeInfo("PowerMineDropperDurationImproved", EUpgradeType.E_DURATION_IMPROVED,		"UpgradeMenu_LongerMines"),
			new UpgradeInfo("PowerMineDropperDamageImproved",	EUpgradeType.E_DAMAGE_IMPROVED,			"UpgradeMenu_Damage"),
			new UpgradeInfo("PowerMineDropperShotDensityImproved",EUpgradeType.E_SHOT_DENSITY_IMPROVED,"UpgradeMenu_DoubleShots")),
		
		new WeaponInfo("E_NONE")//Terminator (no upgrade)
	};
	
	/// <summary>
	/// Shared by every weapon. The first weapon to wake obtains it, and it is dismissed and cleared
	/// when any weapon is destroyed; after that GetInstance returns null until another weapon
	/// wakes.
	/// </summary>
	private static InGameScene.InGameSceneAccessor	_accessor = null;
	#endregion
	#region static methods

	/// <summary>
	/// Example: E_MORTAR gives E_LONGPRESS, while E_NONE and any unlisted value give E_NONE.
	/// </summary>
	public static EWeaponType GetWeaponTypeByWeapon(EWeapon weapon)
	{
		switch(weapon)
		{
		case EWeapon.E_SIMPLERIFLE: case EWeapon.E_SHOTGUN:
			return AbstractWeapon.EWeaponType.E_TAP;
		case EWeapon.E_MORTAR: case EWeapon.E_GRENADE:
			return EWeaponType.E_LONGPRESS;
		case EWeapon.E_FLAMETHROWER: case EWeapon.E_MACHINEGUN:
			return EWeaponType.E_DOUBLELONGPRESS;
		case EWeapon.E_NAPALM: case EWeapon.E_BOMBTRAIL: case EWeapon.E_MINESDROPER:
			return EWeaponType.E_DOUBLEFINGERSLIDE;
		default:
			return EWeaponType.E_NONE;
		}
	}

	/// <summary>
	/// Returns the matches in enum declaration order. E_TAP yields E_SIMPLERIFLE then E_SHOTGUN,
	/// and E_NONE yields EWeapon.E_NONE.
	/// </summary>
	public static IEnumerable<EWeapon> GetWeaponsByType(EWeaponType type)
	{
		return Array.FindAll (Enum.GetValues(typeof(EWeapon)) as EWeapon[],
		                      (EWeapon eWeapon) => GetWeaponTypeByWeapon(eWeapon) == type);
	}

	public static IEnumerable<EWeapon> GetNonNullWeapons()
	{
		return Array.FindAll (Enum.GetValues(typeof(EWeapon)) as EWeapon[],
		                      (EWeapon eWeapon) => eWeapon != EWeapon.E_NONE );
	}
	
	/// <summary>
	/// E_NONE counts as owned. A weapon whose shop item is missing logs an error and is reported as
	/// not owned.
	/// </summary>
	public static bool IsWeaponOwned(EWeapon eWeapon)
	{
		if(eWeapon == EWeapon.E_NONE)
		{
			return true;
		}
		else
		{
			GameItem gameItem = Shop.Instance.GetGameItem(weaponInfoByWeaponType[(int)eWeapon].name);
			if(gameItem != null)
			{
				return gameItem.IsOwned;
			}
			ValbezoDebug.LogError("[AbstractWeapon] the weapon "+eWeapon + " with name \""+weaponInfoByWeaponType[(int)eWeapon].name+ "\" does not exist in the shop!!!");
		}
		return false;
	}

	/// <summary>
	/// Matches on the shop item name: "PowerMortar" is at index 3 and gives E_MORTAR, and an
	/// unknown name gives E_NONE.
	/// </summary>
	public static EWeapon GetWeaponByName(string name)
	{
		int index = Array.FindIndex (weaponInfoByWeaponType,
		                  		 (WeaponInfo weaponInfo) => weaponInfo.name == name);
		return (EWeapon)(index < 0 ? (int)EWeapon.E_NONE : index);
	}

	/// <summary>
	/// Retrieve the instance of weapon with the type specified as parameter
	/// </summary>
	/// <param name="weapon">Weapon.</param>
	public static AbstractWeapon GetInstance(EWeapon weapon)
	{
		// Returns null both when no weapon has woken in this scene and when this kind has not
		// registered.
		if(_accessor == null || !_accessor.InGameSceneInstance.AbstractWeaponDictionary.ContainsKey(weapon))
		{
			return null;
		}
		return _accessor.InGameSceneInstance.AbstractWeaponDictionary[weapon];
	}
	
	/// <summary>
	/// Retrieve the instance of weapon with the type specified as parameter
	/// </summary>
	/// <param name="type">the type of the weapon</param>
	public static AbstractWeapon GetInstanceByType(EWeaponType type)
	{
		// Scans in enum order, so when several registered weapons share an input style, the first
		// one declared is returned.
		foreach(EWeapon eWeapon in Enum.GetValues(typeof(EWeapon)))
		{
			if(GetWeaponTypeByWeapon(eWeapon) == type)
			{
				AbstractWeapon weapon = GetInstance (eWeapon);
				if(weapon != null)
				{
					return weapon;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Forwards to every weapon registered in the current scene and skips kinds with no live
	/// instance.
	/// </summary>
	public static void EnableInputs(bool enable)
	{
		foreach(EWeapon weapon in Enum.GetValues(typeof(EWeapon)))
		{
			AbstractWeapon instance = AbstractWeapon.GetInstance(weapon);
			if(instance != null)
			{
				instance.EnableInput(enable);
			}
		}
	}
	#endregion
	#region member variables

	private bool _registeredOnExitScene = false;
	#endregion
	#region evenements

	/// <summary>
	/// Raised with the weapon kind each time a weapon's magazine reports a used bullet.
	/// </summary>
	public static event Action<EWeapon> weaponUsedAmmo = null;
	#endregion
	#region properties

	/// <summary>
	/// Gets the weapon
	/// </summary>
	/// <value>The weapon.</value>
	public abstract EWeapon Type { get; }

	/// <summary>
	/// Read in Awake and again on scene exit to subscribe and unsubscribe, so it must be available
	/// before this component wakes.
	/// </summary>
	public abstract AbstractMagazine Magazine { get; }

	public virtual float LoadingDuration { get {return 0.0f;} }

	#endregion
	#region methods

	/// <summary>
	/// Upgrade this weapon adding it a bonus given in parameter
	/// </summary>
	/// <param name="eUpgrade">E upgrade.</param>
	public abstract void Upgrade(EUpgradeType eUpgrade);

	public abstract void EnableInput(bool enable);

	/// <summary>
	/// Unsubscribes if the scene exit has not already done so, then releases the shared accessor.
	/// Subclasses clean up last through ExtraOnDestroy.
	/// </summary>
	private void OnDestroy()
	{
		WaveManager.SceneIsReadyEvent -= EnableInputsAtSceneIsReady;

		if(_registeredOnExitScene)
		{
			OnStartExitInGameScene();
		}

		if(_accessor != null)
		{
			_accessor.DismissAccessor();
		}
		_accessor = null;

		ExtraOnDestroy();
	}

	protected virtual void ExtraOnDestroy () {}

	private void Awake()
	{
		if(_accessor == null)
		{
			_accessor = InGameScene.GetInGameSceneAccessor();
		}
		// Type must already be valid here. Dictionary.Add throws if the same EWeapon is already
		// registered, so only one instance of each kind may wake per scene.
		_accessor.InGameSceneInstance.AbstractWeaponDictionary.Add(Type, this);

		InGameScene.StartExitInGameSceneEvent += OnStartExitInGameScene;
		_registeredOnExitScene = true;

		Magazine.BulletHasBeenUsed += OnBulletHasBeenUsed;

		// upgrades management
		if(Shop.Instance != null)
		{
			// Looks up the weapon's first four upgrades in the shop and applies the owned ones
			// through the subclass's Upgrade.
			for(int i = 0; i < 4; ++i)
			{
				UpgradeInfo upgradeInfo = weaponInfoByWeaponType[(int)Type][i];			
				if(Shop.Instance.GetGameItem(upgradeInfo.name).IsOwned)
				{
					Upgrade(upgradeInfo.eUpgrade);
				}
			}
		}
		else
		{
			ValbezoDebug.LogWarning("Can't retrieve upgrades, no shop instance !!");
		}

		// Input stays as the subclass left it until the scene is ready. The handler removes
		// itself, so it runs only once.
		WaveManager.SceneIsReadyEvent += EnableInputsAtSceneIsReady;
	}

	private void EnableInputsAtSceneIsReady()
	{
		WaveManager.SceneIsReadyEvent -= EnableInputsAtSceneIsReady;

		EnableInput(true);
	}

	private void OnStartExitInGameScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitInGameScene;
		_registeredOnExitScene = false;

		// Stops passing on bullet events once the scene exit begins.
		Magazine.BulletHasBeenUsed -= OnBulletHasBeenUsed;
	}

	private void OnBulletHasBeenUsed()
	{
		if(weaponUsedAmmo != null)
		{
			weaponUsedAmmo(Type);
		}
	}

	/// <summary>
	/// Puts a detection area of the pool at position and arms it; once it has detected, every live
	/// Hittable in it (or one of them at random) is hit with damage and the area goes back to the
	/// pool. Answers the area, for the caller to size it or leave one out; null when none is free.
	/// </summary>
	protected TriggersAreaDetection HitInArea(Pool detectionPool, Vector3 position, DamageProperties damage, bool oneAtRandom = false)
	{
		GameObject detection = detectionPool.GetInstance();
		if(detection == null)
		{
			return null;
		}
		detection.transform.position = position;
		TriggersAreaDetection detector = detection.GetComponent<TriggersAreaDetection>();
		detector.StartTrigger((TriggersAreaDetection sender) =>
		{
			Hittable[] hittables = sender.Detect();
			if(oneAtRandom && hittables.Length > 0)
			{
				hittables = new Hittable[] { hittables[UnityEngine.Random.Range(0, hittables.Length)] };
			}
			foreach(Hittable hittable in hittables)
			{
				hittable.Hit(damage);
			}
			sender.StopTrigger();
			detectionPool.DisposeInstance(sender.gameObject);
		});
		return detector;
	}
	#endregion
}
