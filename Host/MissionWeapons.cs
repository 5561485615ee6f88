// The battlefield's weapons: the WeaponInstantiator with the weapon prefabs (blank art: each prefab holds only the components and serialized fields the weapons' code reads).
using System;
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class MissionWeapons
	{
		// Built once per process (the host's statics are reset with the world in tests).
		static GameObject _simpleRifle, _shotGun, _mortar, _machinegun, _napalm, _noShootFx;

		/// The loadout: WeaponInstantiator spawns the equipped weapon of each gesture on Awake (the gesture input and the
		/// no-shoot feedbacks are the battlefield's; the weapons play those feedbacks as SimpleFx).
		public static void Build()
		{
			CreatePrefabs();
			NoShootFeedback noShoot = UnityEngine.Object.FindObjectOfType<NoShootFeedback>();
			SetPool(noShoot, "_noAmmoPool", _noShootFx);
			SetPool(noShoot, "_noVisibilityPool", _noShootFx);
			WeaponInstantiator weapons = Child<WeaponInstantiator>(null, "Weapons");
			Set(weapons, "_simpleRifle", _simpleRifle);
			Set(weapons, "_shotGun", _shotGun);
			Set(weapons, "_mortar", _mortar);
			Set(weapons, "_machinegun", _machinegun);
			Set(weapons, "_napalm", _napalm);
		}

		static void CreatePrefabs()
		{
			if (_simpleRifle != null)
			{
				return;
			}
			Engine.CreatePrefab(() =>
			{
				GameObject fx = Fx("PFB_FX_Blank");
				_noShootFx = Fx("PFB_FX_NoShoot");
				GameObject detection = Detection("PFB_OBJ_AreaDetection");

				GameObject bullet = new GameObject("PFB_PWR_Bullet", typeof(PowerProjectileDirectionnal));
				_simpleRifle = new GameObject("PFB_PWR_SimpleRifle", typeof(WeaponSimpleRifle));
				SetPool(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_bulletPool", bullet);
				SetPool(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_piercingBulletPool", bullet);
				SetPool(_simpleRifle.GetComponent<WeaponSimpleRifle>(), "_fragmentationDetectionPool", detection);
				_shotGun = new GameObject("PFB_PWR_Shotgun", typeof(WeaponShotgun));
				SetPool(_shotGun.GetComponent<WeaponShotgun>(), "_bulletPool", bullet);
				SetPool(_shotGun.GetComponent<WeaponShotgun>(), "_piercingBulletPool", bullet);
				SetPool(_shotGun.GetComponent<WeaponShotgun>(), "_detectionPool", detection);

				GameObject shell = new GameObject("PFB_PWR_MortarShell", typeof(PowerProjectileParabolic));
				Set(shell.GetComponent<PowerProjectileParabolic>(), "_functionPrefab", new GameObject("PFB_Parabola", typeof(ParabolicFunction)).GetComponent<ParabolicFunction>());
				_mortar = new GameObject("PFB_PWR_Mortar", typeof(WeaponMortar));
				SetPool(_mortar.GetComponent<WeaponMortar>(), "_projectilePool", shell);
				SetPool(_mortar.GetComponent<WeaponMortar>(), "_explosionPool", fx);
				SetPool(_mortar.GetComponent<WeaponMortar>(), "_explosionDetectionPool", detection);
				SetPool(_mortar.GetComponent<WeaponMortar>(), "_explosiveDamageAdditionalFx", fx);

				_machinegun = new GameObject("PFB_PWR_MachineGun", typeof(WeaponMachineGun));
				WeaponMachineGun gun = _machinegun.GetComponent<WeaponMachineGun>();
				Set(gun, "_longPressLoadingFeedbackPrefab", Fx("PFB_FX_MachineGunLoading"));
				Set(gun, "_movingFeedbackPrefab", Fx("PFB_FX_MachineGunZone").GetComponent<SimpleFx>());
				Set(gun, "_soundFxPrefab", Fx("PFB_FX_MachineGunSound").GetComponent<SimpleFx>());
				Set(gun, "_noVisibilityProjector", new GameObject("PFB_FX_NoVisibilityProjector", typeof(Projector)));
				GameObject inputCollider = new GameObject("PFB_OBJ_ZoneInputCollider", typeof(SphereCollider));
				inputCollider.layer = LayerMask.NameToLayer("ContextualPower");
				Set(gun, "_inputColliderPrefab", inputCollider);
				GameObject zone = new GameObject("PFB_OBJ_ZoneDetection", typeof(SphereCollider), typeof(BooleanTriggerAreaDetection));
				zone.GetComponent<SphereCollider>().isTrigger = true;
				Set(gun, "_booleanDetectionPrefab", zone);
				SetPool(gun, "_zoneDetectionPool", detection);

				_napalm = new GameObject("PFB_PWR_Napalm", typeof(WeaponNapalm));
				WeaponNapalm napalm = _napalm.GetComponent<WeaponNapalm>();
				GameObject plane = Fx("PFB_OBJ_NapalmPlane");
				new GameObject("Helico", typeof(Animation)).transform.parent = plane.transform;
				Set(napalm, "_planePrefab", plane);
				Set(napalm, "_trailProjectorPrefab", ProjectorTrail());
				Set(napalm, "_trailDecalPrefab", DecalTrail());
				SetPool(napalm, "_bombsPool", new GameObject("PFB_PWR_NapalmBomb", typeof(PowerProjectileDirectionnal)));
				SetPool(napalm, "_explosionPool", fx);
				SetPool(napalm, "_explosionDetectionPool", detection);
				SetPool(napalm, "_firePool", fx);
				SetPool(napalm, "_fireDetectionPool", detection);
				return _simpleRifle;
			});
		}

		/// A blank effect: a SimpleFx with nothing to play ends on its next frame.
		static GameObject Fx(string name)
		{
			return new GameObject(name, typeof(SimpleFx));
		}

		static GameObject Detection(string name)
		{
			GameObject go = new GameObject(name, typeof(SphereCollider), typeof(TriggersAreaDetection));
			go.GetComponent<SphereCollider>().isTrigger = true;
			return go;
		}

		static TrailFeedback ProjectorTrail()
		{
			GameObject go = new GameObject("PFB_FX_TrailProjector", typeof(TrailProjector));
			foreach (string part in new[] { "_dotProjectorObject", "_arrowProjectorObject" })
			{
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
			OrderedPoolWrapper dots = new OrderedPoolWrapper();
			Set(dots, "_pool", NewPool(dot));
			Set(go.GetComponent<TrailDecal>(), "_dotDecalPool", dots);
			return go.GetComponent<TrailDecal>();
		}

		static Pool NewPool(GameObject prefab)
		{
			Pool pool = new Pool();
			pool.Prefab = prefab;
			return pool;
		}

		/// Gives the serialized pool of that field its prefab.
		static void SetPool(object owner, string field, GameObject prefab)
		{
			Set(owner, field, NewPool(prefab));
		}
	}
}
