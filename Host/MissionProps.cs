// The props of the battlefield: an explosive barrel and a big building by the road, a mine, a chicken, a
// hill of the terrain, the victory flag and a no-stop shoot zone, each with the serialized fields its code reads (blank
// art). Built inside the scene's build, so their Awake runs once the fields are set, as in a loaded scene.
using System.Linq;
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class MissionProps
	{
		static GameObject _areaDetectionPrefab;

		public static void CreatePrefabs()
		{
			_areaDetectionPrefab = Engine.CreatePrefab(() => Child(null, "PFB_AreaDetection", typeof(TriggersAreaDetection), typeof(SphereCollider)));
			_areaDetectionPrefab.GetComponent<SphereCollider>().isTrigger = true;
		}

		public static void Build(GameObject fxPrefab, ValbezoPath path)
		{
			// A barrel by the road, where the enemies pass: its blast hurts what stands around it, then it burns.
			ExplosiveBarrel barrel = Prop<ExplosiveBarrel>("ExplosiveBarrel", HittableArmorType.E_WOODEN, 10);
			barrel.scoreProperties.participateInScore = false;
			Set(barrel, "_barrel", Child(barrel.gameObject, "Barrel"));
			Set(barrel, "_explosionPrefab", fxPrefab);
			Set(barrel, "_napalmPrefab", fxPrefab);
			Set(barrel, "_areaDetectionPrefab", _areaDetectionPrefab);
			Set(barrel, "_explosionDamage", new DamageProperties(AmmoType.E_EXPLOSIVE, 60, 60));
			Set(barrel, "_explosionRadius", 12f);
			Set(barrel, "_napalmDamage", new DamageProperties(AmmoType.E_INCENDIARY, 5, 5));
			Set(barrel, "_napalmRadius", 8f);
			Set(barrel, "_napalmDuration", 6f);
			barrel.transform.position = new Vector3(20f, 0f, 150f);

			// A chicken by the road: shot, its feathers fly and it is gone.
			CocotteController chicken = Prop<CocotteController>("Cocotte", HittableArmorType.E_INFANTRY, 1);
			chicken.scoreProperties.numberOfPoint = 5;
			GameObject model = Child(chicken.gameObject, "Cocotte_Model", typeof(Animation));
			model.GetComponent<Animation>().AddClip(new AnimationClip("Idle01", 2f), "Idle01");
			Set(chicken, "_objectToHide", model);
			ParticleSystem feathers = Child<ParticleSystem>(chicken.gameObject, "FX_Feathers");
			feathers.loop = false;
			feathers.startLifetime = 1f;
			chicken.transform.position = new Vector3(-15f, 0f, 110f);

			// A big building: its box is what the big-building collisions test against.
			BigBuilding building = Child<BigBuilding>(null, "BigBuilding");
			BoxCollider box = Child<BoxCollider>(building.gameObject, "Collision");
			box.size = new Vector3(20f, 20f, 30f);
			Set(building, "_buildingCollider", box);
			building.transform.position = new Vector3(-50f, 10f, 140f);
			building.transform.rotation = Quaternion.Euler(0f, 30f, 0f);

			// A hill of the terrain: the ground of the weapons' aims rises on it.
			GameObject hill = Child(null, "Hill", typeof(BoxCollider));
			hill.layer = LayerMask.NameToLayer("Terrain");
			hill.transform.position = new Vector3(60f, 2f, 120f);
			hill.GetComponent<BoxCollider>().size = new Vector3(30f, 4f, 30f);

			// A mine on the ground; the mine dropper winds mines like it up.
			Mine mine = Child<Mine>(null, "Mine");
			MeshRenderer renderer = Child<MeshRenderer>(mine.gameObject, "Mine_Model");
			renderer.sharedMaterials = new[] { new Material((Shader)null) { name = "Mine" }, new Material((Shader)null) { name = "Mine_SelfIllum" } };
			Animation landing = renderer.gameObject.AddComponent<Animation>();
			landing.clip = new AnimationClip("Landing", 0.5f);
			TriggersAreaDetection trigger = Child(mine.gameObject, "MineTrigger", typeof(TriggersAreaDetection), typeof(SphereCollider)).GetComponent<TriggersAreaDetection>();
			trigger.GetComponent<SphereCollider>().radius = 6f;
			trigger.GetComponent<SphereCollider>().isTrigger = true;
			Set(mine, "_mineTriggering", trigger);
			Set(mine, "_mineRenderer", renderer);
			Set(mine, "_animation", landing);
			Set(mine, "_mineBlinkFrequencyCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
			Set(mine, "_mineBlinkFrequencyMax", 4f);
			mine.transform.position = new Vector3(-8f, 0f, 100f);

			// The flags raised on the bunker at a win.
			VictoryFlag flag = Child<VictoryFlag>(null, "VictoryFlag");
			Set(flag, "_normalFlag", Flag(flag.gameObject, "Flag_Normal"));
			Set(flag, "_russianFlag", Flag(flag.gameObject, "Flag_Russian"));

			// A no-stop shoot zone by the road: its spots in a row, then on along the path.
			NoStopShootZone noStop = Child<NoStopShootZone>(null, "NoStopShootZone");
			noStop.transform.position = new Vector3(10f, 0f, 120f);
			noStop.GetComponent<EditablePointArray>().transforms = new[] { -4f, 0f, 4f }
				.Select(x => new EditableTransformArray.CustomTransform { position = new Vector3(x, 0f, 0f) }).ToArray();
			Set(noStop, "_nextPath", path);
		}

		// A prop that can be shot; its children are made before it is moved to its place, so that they come along.
		static T Prop<T>(string name, HittableArmorType armor, int hitPoints) where T : Hittable
		{
			T prop = Child(null, name, typeof(T), typeof(BoxCollider)).GetComponent<T>();
			prop.gameObject.layer = LayerMask.NameToLayer("Hittable");
			prop.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			prop.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
			prop.hitPointProperties = new HittableProperties { maxHitPoint = hitPoints, armorType = armor };
			prop.hitPointProperties.ResetHitPoint();
			return prop;
		}

		static GameObject Flag(GameObject parent, string name)
		{
			GameObject flag = Child(parent, name, typeof(Animation));
			flag.GetComponent<Animation>().clip = new AnimationClip("Raise", 2f);
			flag.SetActive(false);
			return flag;
		}
	}
}
