// The battlefield's weapons: the WeaponInstantiator with the weapon prefabs (blank art: each prefab holds only the components and serialized fields the weapons' code reads).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	/// <summary>
	/// Build depends on CreatePrefabs having run first, because every later step reads the static
	/// prefabs it assigns. It fills a new WeaponInstantiator and air support manager, and wires the
	/// NoShootFeedback, Bunker and CameraController that the battlefield already holds.
	/// </summary>
	public static class MissionWeapons
	{
		// Built once per process (the host's statics are reset with the world in tests).
		static GameObject _simpleRifle, _shotGun, _mortar, _grenade, _machinegun, _flamethrower, _napalm, _bombtrail, _mineDropper, _noShootFx, _fx, _detection, _rangeDot;
		/// <summary>
		/// Five air-drop prefabs in a fixed order: the ammo, health and normal crates, then the
		/// explosive and napalm bomb objects. AirSupport turns them into pools in this same order.
		/// </summary>
		static GameObject[] _airDrops;

		/// The loadout: WeaponInstantiator spawns the equipped weapon of each gesture on Awake (the gesture input and the
		/// no-shoot feedbacks are the battlefield's; the weapons play those feedbacks as SimpleFx).
		public static void Build()
		{
			// The prefabs are built on the first call only. CreatePrefabs returns early once
			// _simpleRifle is set, so later battlefields reuse the same objects.
			CreatePrefabs();
			NoShootFeedback noShoot = UnityEngine.Object.FindObjectOfType<NoShootFeedback>();
			// The out-of-ammo and no-visibility pools share one blank effect prefab, so both
			// feedbacks play the same nothing.
			SetPool(noShoot, "_noAmmoPool", _noShootFx);
			SetPool(noShoot, "_noVisibilityPool", _noShootFx);
			// Its weapon fields are set here, before its Awake spawns the equipped weapons, so the
			// spawn sees the prefabs.
			WeaponInstantiator weapons = Child<WeaponInstantiator>(null, "Weapons");
			Set(weapons, "_simpleRifle", _simpleRifle);
			Set(weapons, "_shotGun", _shotGun);
			Set(weapons, "_mortar", _mortar);
			Set(weapons, "_grenade", _grenade);
			Set(weapons, "_machinegun", _machinegun);
			Set(weapons, "_flamethrower", _flamethrower);
			Set(weapons, "_napalm", _napalm);
			Set(weapons, "_bombtrail", _bombtrail);
			Set(weapons, "_mineDropper", _mineDropper);
			// This runs after CreatePrefabs because it reads _airDrops, _fx and _detection.
			AirSupport();
			// The ring of dots around the bunker showing the weapons' range (it blinks at a shot out of range).
			RangeFeedback range = Child<RangeFeedback>(UnityEngine.Object.FindObjectOfType<Bunker>().gameObject, "RangeFeedback_Long");
			// Only the long range gets a ring; no ring is built for any other RangeData.ERange.
			Set(range, "_eRange", RangeData.ERange.E_RANGE_LONG);
			Set(range, "_dotPrefab", _rangeDot);
			// The keys go 0, 1, 0, 1, 0 at quarter steps, so one pass of the curve holds two
			// blinks.
			Set(range, "_blinkingCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f)));
			// The camera's cutscene of the map, played when the mission ends (the bunker's fall or the victory).
			string cutscene = "CutScene" + LoadingSceneManager.CurrentLevelName;
			// The clip is named after the level, so "Map_01" gives "CutSceneMap_01". It is a blank
			// six-second clip added to the camera's Animation under that name.
			UnityEngine.Object.FindObjectOfType<CameraController>().GetComponent<Animation>().AddClip(new AnimationClip(cutscene, 6f), cutscene);
		}

		// The air support: planes fly over the drop zones (crates in front of the bunker, bombs on the shoot zone) and
		// drop crates (ammo, health, dollars) or bombs (explosive, napalm).
		static void AirSupport()
		{
			AirSupportManager air = Child<AirSupportManager>(null, "AirSupportManager");
			// Builds a "Planes" object with a SimpleMover, holding one "Plane" child that carries
			// a SimpleFx.
			Child(Child(air.gameObject, "Planes", typeof(SimpleMover)), "Plane", typeof(SimpleFx));
			Set(air, "_pilotSound", new List<AudioClip> { new AudioClip("Pilot_Radio", 1f) });
			// Each air drop gets its own auto-disposable pool, and the list index matches the
			// _airDrops order.
			Set(air, "crateAndBombPoolList", _airDrops.Select(prefab => new Pool { Prefab = prefab, AutoDisposablePool = true }).ToList());
			foreach (string pool in new[] { "_explosionBombPool", "_explosionNapalmPool", "_napalmPool" })
			{
				// All three bomb effect pools play the same blank effect.
				SetPool(air, pool, _fx);
			}
			SetPool(air, "_detectionPool", _detection);
			// These three config names are private fields of the manager, each paired by index
			// with its reward type in the next array.
			string[] configs = { "AmmoCrateConfig", "HealthCrateConfig", "NormalCrateConfig" };
			CratePattern.ERewardType[] rewards = { CratePattern.ERewardType.REWARD_TYPE_AMMO, CratePattern.ERewardType.REWARD_TYPE_HEALTH, CratePattern.ERewardType.REWARD_TYPE_DOLLARS };
			for (int i = 0; i < configs.Length; i++)
			{
				CratePattern pattern = ScriptableObject.CreateInstance<CratePattern>();
				// Dollars give 50 and the others give 100. For example, i = 2 sets
				// NormalCrateConfig to a single dollars reward of 50 with weight 1.
				pattern.rewards.Add(new CratePattern.Reward { rewardType = rewards[i], amount = rewards[i] == CratePattern.ERewardType.REWARD_TYPE_DOLLARS ? 50 : 100, weight = 1f });
				// The config object is read through reflection because the field is private; its
				// "pattern" field is then replaced by the new pattern.
				Set(air.GetType().GetField(configs[i], BindingFlags.Instance | BindingFlags.NonPublic).GetValue(air), "pattern", pattern);
			}
			// The crate zone lies 60 units ahead and the bomb zone 40 units ahead, both on the
			// centre line.
			DropZone("DropZone_Crates", AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_CRATES, 60f);
			DropZone("DropZone_Bombs", AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_BOMBS, 40f);
		}

		static void DropZone(string name, AirSupportDropZone.EDropZoneType type, float z)
		{
			AirSupportDropZone zone = Child<AirSupportDropZone>(null, name);
			zone.transform.position = new Vector3(0f, 0f, z);
			zone.dropZoneType = type;
			// Each zone is a 15 by 15 area centred on its position.
			zone.size = new Vector2(15f, 15f);
		}

		static void CreatePrefabs()
		{
			if (_simpleRifle != null)
			{
				return;
			}
			// Everything is built inside a single Engine.CreatePrefab call, and _simpleRifle is
			// returned as its result.
			Engine.CreatePrefab(() =>
			{
				// _fx and _detection are assigned here, before Parabolic, Zone and TrailDrop run,
				// because those helpers read the statics rather than these locals.
				GameObject fx = _fx = Fx("PFB_FX_Blank");
				_noShootFx = Fx("PFB_FX_NoShoot");
				GameObject detection = _detection = Detection("PFB_OBJ_AreaDetection");
				// The explosive and napalm air drops are bare GameObjects with no components.
				_airDrops = new[] { Crate("PFB_OBJ_CrateAmmo"), Crate("PFB_OBJ_CrateHealth"), Crate("PFB_OBJ_CrateNormal"),
					new GameObject("PFB_PWR_AirSupport_Explosive"), new GameObject("PFB_PWR_AirSupport_Napalm") };

				_rangeDot = new GameObject("PFB_FX_RangeDot");
				// The range dot's only content is a child "Dot" whose renderer uses a material
				// with a null shader.
				GameObject dot = new GameObject("Dot", typeof(MeshRenderer));
				dot.GetComponent<MeshRenderer>().material = new Material((Shader)null);
				dot.transform.parent = _rangeDot.transform;
				// One bullet prefab feeds the normal and piercing pools of both the rifle and the
				// shotgun.
				GameObject bullet = new GameObject("PFB_PWR_Bullet", typeof(PowerProjectileDirectionnal));
				_simpleRifle = new GameObject("PFB_PWR_SimpleRifle", typeof(WeaponSimpleRifle));
				SetPool(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_bulletPool", bullet);
				SetPool(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_piercingBulletPool", bullet);
				// The rifle's fragmentation pool reuses the shared area detection prefab.
				SetPool(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_fragmentationDetectionPool", detection);
				// Each weapon's damage and its damage upgrades' (the armour's ratio of StaticGameData applies on each hit).
				Set(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_damage", new DamageProperties(AmmoType.E_BULLET, 15, 15));
				Set(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_upgradedDamage", new DamageProperties(AmmoType.E_BULLET, 30, 30));
				Set(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_fragmentationDamage", new DamageProperties(AmmoType.E_BULLET, 10, 10));
				_shotGun = new GameObject("PFB_PWR_Shotgun", typeof(WeaponShotgun));
				SetPool(_shotGun.GetComponent<WeaponShotgun>(), "_bulletPool", bullet);
				SetPool(_shotGun.GetComponent<WeaponShotgun>(), "_piercingBulletPool", bullet);
				SetPool(_shotGun.GetComponent<WeaponShotgun>(), "_detectionPool", detection);
				Set(_shotGun.GetComponent<WeaponShotgun>(), "_damage", new DamageProperties(AmmoType.E_BULLET, 12, 12));

				GameObject shell = new GameObject("PFB_PWR_MortarShell", typeof(PowerProjectileParabolic));
				// Each shell carries its own ParabolicFunction prefab. The same shell is then
				// shared by the mortar and the grenade.
				Set(shell.GetComponent<PowerProjectileParabolic>(), "_functionPrefab", new GameObject("PFB_Parabola", typeof(ParabolicFunction)).GetComponent<ParabolicFunction>());
				_mortar = Parabolic<WeaponMortar>("PFB_PWR_Mortar", shell);
				// Only the mortar gets the additional explosive effect pool and an upgrade damage;
				// the grenade has a single explosion damage.
				SetPool(_mortar.GetComponent<WeaponMortar>(), "_explosiveDamageAdditionalFx", fx);
				Set(_mortar.GetComponent<WeaponMortar>(), "_explosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 40, 40));
				Set(_mortar.GetComponent<WeaponMortar>(), "_upgradeExplosiveDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 20, 20));
				_grenade = Parabolic<WeaponGrenade>("PFB_PWR_Grenade", shell);
				Set(_grenade.GetComponent<WeaponGrenade>(), "_explosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 30, 30));

				// Zone builds a separate loading, zone and sound feedback for each gun, named
				// after it, e.g. "PFB_PWR_MachineGunLoading".
				_machinegun = Zone<WeaponMachineGun>("PFB_PWR_MachineGun");
				Set(_machinegun.GetComponent<WeaponMachineGun>(), "_damage", new DamageProperties(AmmoType.E_BULLET, 8, 8));
				Set(_machinegun.GetComponent<WeaponMachineGun>(), "_upgradedExplosiveDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 12, 12));
				_flamethrower = Zone<WeaponFlamethrower>("PFB_PWR_Flamethrower");
				SetPool(_flamethrower.GetComponent<WeaponFlamethrower>(), "_firePool", fx);
				Set(_flamethrower.GetComponent<WeaponFlamethrower>(), "_damage", new DamageProperties(AmmoType.E_INCENDIARY, 6, 6));
				Set(_flamethrower.GetComponent<WeaponFlamethrower>(), "_fireDamage", new DamageProperties(AmmoType.E_INCENDIARY, 3, 3));

				// The napalm and the bomb trail each drop their own bomb prefab through
				// "_bombsPool", while the mine dropper uses "_minesPool" with a mine from Mine().
				_napalm = TrailDrop<WeaponNapalm>("PFB_PWR_Napalm", "_bombsPool", new GameObject("PFB_PWR_NapalmBomb", typeof(PowerProjectileDirectionnal)));
				SetPool(_napalm.GetComponent<WeaponNapalm>(), "_firePool", fx);
				SetPool(_napalm.GetComponent<WeaponNapalm>(), "_fireDetectionPool", detection);
				Set(_napalm.GetComponent<WeaponNapalm>(), "_explosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 20, 20));
				Set(_napalm.GetComponent<WeaponNapalm>(), "_fireDamage", new DamageProperties(AmmoType.E_INCENDIARY, 5, 5));
				Set(_napalm.GetComponent<WeaponNapalm>(), "_upgradedFireDamage", new DamageProperties(AmmoType.E_INCENDIARY, 10, 10));
				_bombtrail = TrailDrop<WeaponBombTrail>("PFB_PWR_BombTrail", "_bombsPool", new GameObject("PFB_PWR_Bomb", typeof(PowerProjectileDirectionnal)));
				SetPool(_bombtrail.GetComponent<WeaponBombTrail>(), "_upgradedDamageExplosionFxPool", fx);
				Set(_bombtrail.GetComponent<WeaponBombTrail>(), "_explosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 30, 30));
				Set(_bombtrail.GetComponent<WeaponBombTrail>(), "_upgradedExplosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 50, 50));
				_mineDropper = TrailDrop<WeaponMinesDroper>("PFB_PWR_MineDropper", "_minesPool", Mine());
				// The mine dropper's decal pool and upgraded explosion pool both play the blank
				// effect.
				SetPool(_mineDropper.GetComponent<WeaponMinesDroper>(), "_explosionDecalPool", fx);
				SetPool(_mineDropper.GetComponent<WeaponMinesDroper>(), "_upgradedDamageExplosionFxPool", fx);
				Set(_mineDropper.GetComponent<WeaponMinesDroper>(), "_explosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 40, 40));
				Set(_mineDropper.GetComponent<WeaponMinesDroper>(), "_upgradedExplosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 70, 70));
				// The rifle is the last of the early-return checks in CreatePrefabs, and it is the
				// value handed back to Engine.CreatePrefab.
				return _simpleRifle;
			});
		}

		// A long-press weapon: its shell flies an arc, the explosion's effect and area detection.
		static GameObject Parabolic<T>(string name, GameObject shell) where T : WeaponParabolicExplosive
		{
			GameObject go = new GameObject(name, typeof(T));
			SetPool(go.GetComponent<T>(), "_projectilePool", shell);
			// These pools take the statics _fx and _detection, which are set at the start of the
			// CreatePrefabs lambda before this helper is called.
			SetPool(go.GetComponent<T>(), "_explosionPool", _fx);
			SetPool(go.GetComponent<T>(), "_explosionDetectionPool", _detection);
			return go;
		}

		// A two-finger long-press zone weapon: loading and zone feedbacks, the input collider the held zone follows, the
		// boolean detection (auto fire) and the zone's area detection.
		static GameObject Zone<T>(string name) where T : WeaponSlideZone
		{
			GameObject go = new GameObject(name, typeof(T));
			T gun = go.GetComponent<T>();
			// The feedbacks are named by suffixing the weapon's name, e.g.
			// "PFB_PWR_FlamethrowerLoading", "...Zone" and "...Sound".
			Set(gun, "_longPressLoadingFeedbackPrefab", Fx(name + "Loading"));
			Set(gun, "_movingFeedbackPrefab", Fx(name + "Zone").GetComponent<SimpleFx>());
			Set(gun, "_soundFxPrefab", Fx(name + "Sound").GetComponent<SimpleFx>());
			Set(gun, "_noVisibilityProjector", new GameObject("PFB_FX_NoVisibilityProjector", typeof(Projector)));
			GameObject inputCollider = new GameObject("PFB_OBJ_ZoneInputCollider", typeof(SphereCollider));
			// The input collider sits on the "ContextualPower" layer. NameToLayer returns -1 for
			// an unknown name, and assigning that throws.
			inputCollider.layer = LayerMask.NameToLayer("ContextualPower");
			Set(gun, "_inputColliderPrefab", inputCollider);
			GameObject zone = new GameObject("PFB_OBJ_ZoneDetection", typeof(SphereCollider), typeof(BooleanTriggerAreaDetection));
			// The boolean detection's sphere is a trigger, so it reports overlaps without blocking
			// movement.
			zone.GetComponent<SphereCollider>().isTrigger = true;
			Set(gun, "_booleanDetectionPrefab", zone);
			SetPool(gun, "_zoneDetectionPool", _detection);
			return go;
		}

		// A two-finger slide weapon (WeaponTrailDrop or the mine dropper, same serialized names): the plane with its
		// helicopter animation, the trail feedbacks, what it drops, the explosions and their area detection.
		static GameObject TrailDrop<T>(string name, string dropPool, GameObject drop) where T : AbstractWeapon
		{
			GameObject go = new GameObject(name, typeof(T));
			T weapon = go.GetComponent<T>();
			GameObject plane = Fx(name + "Plane");
			// The plane is a blank effect with a child "Helico" holding an Animation.
			new GameObject("Helico", typeof(Animation)).transform.parent = plane.transform;
			Set(weapon, "_planePrefab", plane);
			// Every call builds fresh projector and decal trail prefabs, so no two weapons share
			// them.
			Set(weapon, "_trailProjectorPrefab", ProjectorTrail());
			Set(weapon, "_trailDecalPrefab", DecalTrail());
			SetPool(weapon, dropPool, drop);
			SetPool(weapon, "_explosionPool", _fx);
			SetPool(weapon, "_explosionDetectionPool", _detection);
			return go;
		}

		// A mine: it spins down to the ground, lands, blinks and goes off when an enemy walks into its trigger (or when
		// its time is up).
		static GameObject Mine()
		{
			// The mine prefab is both a rotating projectile and a Mine, with the renderer and
			// Animation that the Mine fields point to.
			GameObject go = new GameObject("PFB_PWR_Mine", typeof(PowerProjectileDirectionnalWithRotation), typeof(Mine), typeof(MeshRenderer), typeof(Animation));
			go.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
			go.GetComponent<Animation>().clip = new AnimationClip("Landing", 0.5f);
			GameObject trigger = Detection("Trigger");
			// The trigger's radius is 4. Parenting it under the mine makes it move with the mine.
			trigger.GetComponent<SphereCollider>().radius = 4f;
			trigger.transform.parent = go.transform;
			Mine mine = go.GetComponent<Mine>();
			Set(mine, "_mineTriggering", trigger.GetComponent<TriggersAreaDetection>());
			Set(mine, "_mineRenderer", go.GetComponent<MeshRenderer>());
			Set(mine, "_animation", go.GetComponent<Animation>());
			// The blink frequency curve rises linearly from 0 to 1.
			Set(mine, "_mineBlinkFrequencyCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
			return go;
		}

		/// A blank effect: a SimpleFx with nothing to play ends on its next frame.
		static GameObject Fx(string name)
		{
			// The prefab holds only a SimpleFx, with no child or clip.
			return new GameObject(name, typeof(SimpleFx));
		}

		// A crate: opened by one hit once on the ground.
		static GameObject Crate(string name)
		{
			GameObject go = new GameObject(name, typeof(Crate), typeof(BoxCollider));
			go.layer = LayerMask.NameToLayer("Hittable");
			// One hit point means a single hit opens the crate, and the next line keeps it out of
			// the score.
			go.GetComponent<Crate>().hitPointProperties.maxHitPoint = 1;
			go.GetComponent<Crate>().scoreProperties.participateInScore = false;
			// The child "Crate" is the object that the Crate component's _crateObject field refers
			// to.
			Set(go.GetComponent<Crate>(), "_crateObject", Child(go, "Crate"));
			return go;
		}

		static GameObject Detection(string name)
		{
			GameObject go = new GameObject(name, typeof(SphereCollider), typeof(TriggersAreaDetection));
			// The sphere is a trigger, so TriggersAreaDetection gets overlap events instead of
			// collisions.
			go.GetComponent<SphereCollider>().isTrigger = true;
			return go;
		}

		static TrailFeedback ProjectorTrail()
		{
			GameObject go = new GameObject("PFB_FX_TrailProjector", typeof(TrailProjector));
			foreach (string part in new[] { "_dotProjectorObject", "_arrowProjectorObject" })
			{
				// Trim('_') drops the leading underscore, so the children are named
				// "dotProjectorObject" and "arrowProjectorObject", while the fields keep their
				// underscored names.
				GameObject projector = new GameObject(part.Trim('_'), typeof(Projector));
				projector.GetComponent<Projector>().material = new Material((Shader)null);
				projector.transform.parent = go.transform;
				Set(go.GetComponent<TrailProjector>(), part, projector);
			}
			return go.GetComponent<TrailProjector>();
		}

		static TrailFeedback DecalTrail()
		{
			GameObject go = new GameObject("PFB_FX_TrailDecal", typeof(TrailDecal));
			GameObject arrow = new GameObject("ArrowDecal", typeof(MeshRenderer));
			arrow.GetComponent<MeshRenderer>().material = new Material((Shader)null);
			arrow.transform.parent = go.transform;
			Set(go.GetComponent<TrailDecal>(), "_arrowDecal", arrow);
			GameObject dot = new GameObject("PFB_FX_TrailDot", typeof(MeshRenderer));
			dot.GetComponent<MeshRenderer>().material = new Material((Shader)null);
			// The dot decals come from a Pool stored in the wrapper's "_pool" field, which is set
			// through reflection.
			OrderedPoolWrapper dots = new OrderedPoolWrapper();
			Set(dots, "_pool", NewPool(dot));
			Set(go.GetComponent<TrailDecal>(), "_dotDecalPool", dots);
			return go.GetComponent<TrailDecal>();
		}

		static Pool NewPool(GameObject prefab)
		{
			Pool pool = new Pool();
			// Only Prefab is set here, so AutoDisposablePool keeps its default, unlike the
			// air-drop pools that set it to true.
			pool.Prefab = prefab;
			return pool;
		}

		/// Gives the serialized pool of that field its prefab.
		static void SetPool(object owner, string field, GameObject prefab)
		{
			// The field is set through Set, which is how the private serialized pools are reached.
			Set(owner, field, NewPool(prefab));
		}
	}
}
