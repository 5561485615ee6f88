// The battlefield: one small blank scene registered under every map name. Enemies spawn at a spawn point,
// walk one path to the shoot zones in front of the bunker and fire at it; the managers a mission reads, a camera, the
// props (MissionProps), and the HUD only as far as a mission needs it (armour gauge, the rescue team's continue, result
// screen back to the menu). The wave patterns are data under Resources/Waves/WavePatterns, imported here as the assets
// WaveManager loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static partial class BattlefieldScene
	{
		const string Patterns = "Assets/001_Valbezo/Resources/Waves/WavePatterns/";

		static GameObject _trooperPrefab, _tankPrefab, _cratePrefab, _fxPrefab, _iconPrefab, _audioSourcePrefab, _hudLabelPrefab, _targetPrefab;
		static UIPanel _upgradePanel, _weaponPanel, _airSupportPanel, _bannerTop, _pausePanel, _resultPanel;
		static PopupMedalBFF _medalPopup;

		/// Imports the wave data, creates the prefabs and registers the battlefield under every map name.
		public static void Register()
		{
			ImportWavePatterns();
			CreatePrefabs();
			foreach (StaticGameData.MapInfo map in StaticGameData.mapInfos.Concat(StaticGameData.quavilorBuildMapInfos))
			{
				string mapName = map.mapName;
				Engine.RegisterScene(mapName, () => Build(mapName));
			}
		}

		// ---------------- wave data ----------------

		// The pattern list (one Resources path per line) becomes a FileNameList, each pattern file a WavePattern, as
		// Unity imports the .asset files of a Resources folder.
		static void ImportWavePatterns()
		{
			string root = Path.Combine(Boot.Root, "001_Valbezo", "Resources");
			string folder = Path.Combine(root, "Waves", "WavePatterns");
			FileNameList list = ScriptableObject.CreateInstance<FileNameList>();
			list.fileNameList.AddRange(File.ReadAllLines(Path.Combine(folder, "WavePatternList.txt")).Where(l => l.Trim().Length > 0));
			Engine.RegisterResource("Waves/WavePatterns/WavePatternList", list);
			foreach (string file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories))
			{
				WavePattern pattern = ScriptableObject.CreateInstance<WavePattern>();
				using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(file)))
				{
					Fill(pattern, json.RootElement);
				}
				string path = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
				pattern.name = Path.GetFileName(path);
				Engine.RegisterResource(path, pattern);
			}
		}

		// Sets the fields named in the JSON object (numbers, enums by name, lists, nested objects and assets).
		static void Fill(object target, JsonElement json)
		{
			foreach (JsonProperty p in json.EnumerateObject())
			{
				FieldInfo f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				f.SetValue(target, Value(f.FieldType, p.Value));
			}
		}

		static object Value(Type type, JsonElement json)
		{
			if (type.IsEnum) return Enum.Parse(type, json.GetString());
			if (type == typeof(int)) return json.GetInt32();
			if (type == typeof(float)) return json.GetSingle();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type == typeof(string)) return json.GetString();
			if (typeof(IList).IsAssignableFrom(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in json.EnumerateArray()) list.Add(Value(type.GetGenericArguments()[0], item));
				return list;
			}
			object value = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type);
			Fill(value, json);
			return value;
		}

		// ---------------- prefabs ----------------

		static void CreatePrefabs()
		{
			CratePattern loot = ScriptableObject.CreateInstance<CratePattern>();
			loot.rewards.Add(new CratePattern.Reward { rewardType = CratePattern.ERewardType.REWARD_TYPE_DOLLARS, amount = 15, weight = 3f });
			loot.rewards.Add(new CratePattern.Reward { rewardType = CratePattern.ERewardType.REWARD_TYPE_HEALTH, amount = 100, weight = 1f });
			_trooperPrefab = Engine.CreatePrefab(() => CreateEnemy("PFB_Trooper", Character.ECharacterType.E_CHAR_TYPE_TROOPER, HittableArmorType.E_INFANTRY, 30, 10, 20f,
				new DamageProperties(AmmoType.E_BULLET, 100, 120), 3f, new LootProperties(loot, 50f)));
			_tankPrefab = Engine.CreatePrefab(() => CreateTank(CreateEnemy("PFB_Tank", Character.ECharacterType.E_CHAR_TYPE_TANK, HittableArmorType.E_ARMOR, 200, 50, 8f,
				new DamageProperties(AmmoType.E_EXPLOSIVE, 40, 40), 5f, new LootProperties(loot, 100f))));
			_cratePrefab = Engine.CreatePrefab(() => CreateCrate("PFB_OBJ_CrateNormal"));
			_fxPrefab = Engine.CreatePrefab(() => Child(null, "PFB_FX", typeof(SimpleFx)));
			_iconPrefab = Engine.CreatePrefab(() => Child(null, "PFB_Icon", typeof(UISprite)));
			_audioSourcePrefab = Engine.CreatePrefab(() => Child(null, "PFB_AudioSource", typeof(AudioSource)));
			_hudLabelPrefab = Engine.CreatePrefab(() => Child(null, "PFB_HUDLabel", typeof(UILabel), typeof(TweenAlpha), typeof(TweenScale), typeof(TweenPosition)));
			_targetPrefab = Engine.CreatePrefab(() => new GameObject("Target") { tag = "Target" });
			CreateHudPanels();
			MissionProps.CreatePrefabs();
		}

		// The tank's turret aims at the bunker; its tracks' fx plays while it walks.
		static GameObject CreateTank(GameObject go)
		{
			go.AddComponent<SimpleFx>();
			go.AddComponent<TankSimpleFXStarter>();
			Set(go.AddComponent<TankTurretTargeter>(), "_turret", Child(go, "Turret"));
			return go;
		}

		// An enemy: Character first (its Awake disables the controllers before they are enabled), its three
		// controllers, a collider to be hit, and the model child whose Animation holds the clips the properties name.
		static GameObject CreateEnemy(string name, Character.ECharacterType type, HittableArmorType armor, int hitPoints, int points, float speed,
			DamageProperties damage, float cooldown, LootProperties loot)
		{
			GameObject go = Child(null, name, typeof(Character), typeof(CharacterControllerWalking), typeof(CharacterControllerWalkingBetweenTwoPaths),
				typeof(CharacterControllerShooting), typeof(BoxCollider));
			go.layer = LayerMask.NameToLayer("Hittable");
			go.GetComponent<BoxCollider>().size = new Vector3(2f, 3f, 2f);
			go.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0f);
			Character character = go.GetComponent<Character>();
			character.characterType = type;
			character.hitPointProperties.maxHitPoint = hitPoints;
			character.hitPointProperties.armorType = armor;
			character.scoreProperties.numberOfPoint = points;
			Set(character.speedProperties, "_speed", speed);
			Set(character.shootProperties, "_damage", damage);
			Set(character.shootProperties, "_shootCooldown", cooldown);
			Set(character.shootProperties, "_timeOffsetSinceAnimationStart", 0.3f);
			Set(character.shootProperties, "_projectileOffset", new Vector3(0f, 1.5f, 1f));
			Set(character, "_lootProperties", loot);
			Animation animation = Child<Animation>(go, "Model");
			foreach (string clip in new[] { "Walk", "Fire01", "Fire02", "Idle01", "Resist_Bullet01", "Resist_Bullet02" })
			{
				animation.AddClip(new AnimationClip(clip, 1f), clip);
			}
			animation.AddClip(new AnimationClip("Die_Fall", 1.5f), "Die_Fall");
			Set(character, "_child", animation.gameObject);
			return go;
		}

		// A crate (loot, air support): opened by one hit once on the ground; it gives no points.
		internal static GameObject CreateCrate(string name)
		{
			GameObject go = Child(null, name, typeof(Crate), typeof(BoxCollider));
			go.layer = LayerMask.NameToLayer("Hittable");
			Crate crate = go.GetComponent<Crate>();
			crate.hitPointProperties.maxHitPoint = 1;
			crate.scoreProperties.participateInScore = false;
			Set(crate, "_crateObject", Child(go, "Crate"));
			return go;
		}

		// ---------------- the scene ----------------

		static void Build(string mapName)
		{
			GameObject ground = Child(null, "Ground", typeof(BoxCollider));
			ground.tag = "GroundCol";
			ground.layer = LayerMask.NameToLayer("Terrain");
			ground.transform.position = new Vector3(0f, -0.5f, 100f);
			ground.GetComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
			Child(null, "MainLight", typeof(Light), typeof(MainLight));

			GameObject camera = Child(null, "Camera", typeof(Camera), typeof(Animation), typeof(CameraController),
				typeof(TouchInputController));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0f, 90f, -70f);
			camera.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -90f, 140f));
			GestureInput(camera);

			CreateBunker();
			DestinationZone soldiers = CreateShootZone("ShootZone_Soldiers", Character.ECharacterClass.E_CHARACTER_CLASS_SOLDIER, 40f, 12, 5f);
			DestinationZone tanks = CreateShootZone("ShootZone_Tanks", Character.ECharacterClass.E_CHARACTER_CLASS_TANK, 70f, 3, 20f);
			ValbezoPath path = Child<ValbezoPath>(null, "Path_Main");
			Set(path.GetComponent<BaseSpline>(), "_points", new[] { new Vector3(0f, 0f, 220f), new Vector3(25f, 0f, 150f), new Vector3(0f, 0f, 80f) });
			Set(path, "_splineWidth", 10f);
			Set(path, "_shootZones", new[] { soldiers, tanks });
			SpawnPoint spawn = Child<SpawnPoint>(null, "SpawnPoint");
			spawn.transform.position = new Vector3(0f, 0f, 220f);
			Set(spawn, "_startPath", path);
			MissionProps.Build(_fxPrefab, path);

			CreateWaveManager(mapName);
			CreateScoreManager();
			Set(Child<CrateManager>(null, "CrateManager"), "_cratePool", new Pool { Prefab = _cratePrefab });
			Child(null, "FXManager", typeof(FXManager));
			AudioManager audio = Child<AudioManager>(null, "AudioManager");
			Set(audio, "audioSourcePool", new Pool { Prefab = _audioSourcePrefab });
			Set(audio, "_audioConfig", new List<AudioConfiguration>());
			GameObject music = Child(null, "MusicManager", typeof(AudioSource), typeof(MusicManager));
			music.GetComponent<AudioSource>().clip = new AudioClip("Music_InGame", 120f);
			music.GetComponent<AudioSource>().loop = true;
			Child(null, "InGameAnalyticsSpy", typeof(InGameAnalyticsSpy));
			Child(null, "RescueTeam", typeof(SimpleFx), typeof(RescueTeam));
			CreateHud();
			MissionWeapons.Build();
			MissionHud.Build();
			MissionTutorials.Build(mapName);
			RescueTeamContinue();
			ShieldGauge();
		}

		// Kills in a quick streak raise the multiplier (x2 from 3 kills, up to x5), which lasts a while after the streak.
		static void CreateScoreManager()
		{
			ScoreManager score = Child<ScoreManager>(null, "ScoreManager");
			Set(score, "killStreakThresholds", new List<int> { 3, 6, 10, 15 });
			((GameplayTimer)Get(score, "killStreakTimer")).TimerDuration = 2f;
			((GameplayTimer)Get(score, "multiplierTimer")).TimerDuration = 4f;
			Set(score, "_multipliersSounds", Enumerable.Range(2, 4).Select(i => new AudioClip("Multiplier_x" + i, 1f)).ToArray());
		}

		// The HUD's rescue button is the continue's price tag: tapped, it buys the rescue team (150 dollars) and calls it.
		static void RescueTeamContinue()
		{
			GameObject button = UnityEngine.Object.FindObjectOfType<HUDInGameBFFControl>().rescueTeamButton;
			RescueTeamSerializedPriceItemBFF price = button.AddComponent<RescueTeamSerializedPriceItemBFF>();
			Set(price, "_shopEntryName", "RescueTeam");
			Set(price, "_priceLabel", Label(button, "Label_Price", null));
			UIButtonMessage message = button.GetComponent<UIButtonMessage>();
			message.target = button;
			message.functionName = "OnTryToBuyRescueTeam";
		}

		// The armour gauge on the HUD: the shield, what the next repair brings, the time to it, and the repair popup's button.
		static void ShieldGauge()
		{
			HUDInGameBFFControl hud = UnityEngine.Object.FindObjectOfType<HUDInGameBFFControl>();
			ShieldGaugeDisplayer gauge = Child<ShieldGaugeDisplayer>(hud.permanentPanel.gameObject, "ShieldGauge");
			Set(gauge, "_shieldHpGauge", Child<UISprite>(gauge.gameObject, "Sprite_Shield"));
			Set(gauge, "_shieldHpGaugeAfterHeal", Child<UISprite>(gauge.gameObject, "Sprite_ShieldAfterHeal"));
			Set(gauge, "_shieldTimer", Label(gauge.gameObject, "Label_ShieldTimer", null));
			Set(gauge, "_shieldWarning", new List<UISprite> { Child<UISprite>(gauge.gameObject, "Sprite_ShieldWarning") });
			Set(gauge, "_shieldRepairPopupButton", Button(gauge.gameObject, "Button_ShieldRepair", null, "LaunchPopup", null).GetComponent<UIButtonMessage>());
			Set(gauge, "_shieldRepairPopup", Get(hud, "_bunkerShieldPopup"));
		}

		// The gesture input (the game camera's InGameInputController and the state machine) and the no-shoot feedbacks
		// the weapons read (MissionWeapons adds the weapons).
		static void GestureInput(GameObject camera)
		{
			Set(camera.AddComponent<InGameInputController>(), "_targetPrefab", _targetPrefab);
			Child(null, "InputStateMachine", typeof(InputStateMachine));
			Child(null, "ControllersInputManager", typeof(ControllersInputManager), typeof(CheckController));
			NoShootFeedback noShoot = Child<NoShootFeedback>(null, "NoShootFeedback");
			Set(noShoot, "_noAmmoPool", new Pool { Prefab = _fxPrefab });
			Set(noShoot, "_noVisibilityPool", new Pool { Prefab = _fxPrefab });
		}

		static void CreateBunker()
		{
			Bunker bunker = Child<Bunker>(null, "Bunker");
			foreach (string state in new[] { "healthy", "damaged", "critical" })
			{
				Set(bunker, state + "Bunker", Child(bunker.gameObject, "Bunker_" + state));
			}
			GameObject go = bunker.gameObject;
			bunker.__temporaryStartPoint = Child(go, "StartPoint").transform;
			bunker.hitPointProperties = new HittableProperties { maxHitPoint = 500, armorType = HittableArmorType.E_STRUCTURE };
			bunker.shieldPointProperties = new HittableProperties { maxHitPoint = ShieldManager.maxBunkerShieldHp, armorType = HittableArmorType.E_STRUCTURE };
			bunker.hitPointProperties.ResetHitPoint();
			bunker.shieldPointProperties.ResetHitPoint();
			Set(bunker, "destructionClip1", new AudioClip("Bunker_Destruction01", 2f));
			Set(bunker, "destructionClip2", new AudioClip("Bunker_Destruction02", 2f));
		}

		// A shoot zone across the road at distance z from the bunker: its spots in a row, `spacing` apart.
		static DestinationZone CreateShootZone(string name, Character.ECharacterClass characterClass, float z, int spots, float spacing)
		{
			ShootZone zone = Child<ShootZone>(null, name);
			zone.transform.position = new Vector3(0f, 0f, z);
			Set(zone, "_shootZoneType", DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_EASY);
			Set(zone, "_characterClass", characterClass);
			zone.GetComponent<EditablePointArray>().transforms = Enumerable.Range(0, spots)
				.Select(i => new EditableTransformArray.CustomTransform { position = new Vector3((i - (spots - 1) * 0.5f) * spacing, 0f, 0f) }).ToArray();
			return zone;
		}

		// The missions of the map: the wave categories and how each is won. An endless map never ends but by the
		// bunker's fall.
		static void CreateWaveManager(string mapName)
		{
			WaveManager waves = Child<WaveManager>(null, "WaveManager");
			Set(waves.GetComponent<CharacterPoolManager>(), "_characterPools", new List<Pool> { new Pool { Prefab = _trooperPrefab }, new Pool { Prefab = _tankPrefab } });
			// After the bunker's fall the rescue team can be called for 8 seconds; once called, the enemies freeze 3 seconds.
			((GameplayTimer)Get(waves, "_rescueTeamTimer")).TimerDuration = 8f;
			((GameplayTimer)Get(waves, "_freezeAfterContinue")).TimerDuration = 3f;
			foreach (WaveManager.MissionDescription mission in waves.missions)
			{
				bool hard = mission.missionType == WaveManager.EMission.E_MISSION_HARD;
				mission.startWavePatternCategories.Add(Category("Troopers", Character.ECharacterType.E_CHAR_TYPE_TROOPER));
				if (hard)
				{
					mission.startWavePatternCategories.Add(Category("Tanks", Character.ECharacterType.E_CHAR_TYPE_TANK));
				}
				mission.loopWavePatternCategories.Add(Category("Troopers", Character.ECharacterType.E_CHAR_TYPE_TROOPER));
				mission.victoryCondition = mapName.Contains("Endless") ? WaveManager.EVictoryCondition.E_VICTORY_CONDITION_ENDLESS
					: hard ? WaveManager.EVictoryCondition.E_VICTORY_CONDITION_TIME : WaveManager.EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE;
				mission.victoryConditionAmount = 180;
			}
		}

		static WaveManager.WavePatternCategory Category(string category, Character.ECharacterType type)
		{
			return new WaveManager.WavePatternCategory(Patterns + category, false) { characterType = type };
		}

		// Gives each null serialized engine or NGUI object field of target (and of its nested [Serializable] fields,
		// pools aside) a blank placeholder: a child holding the field's component, a child object, a blank clip.
		static void Blanks(object target, GameObject owner)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized)
					{
						continue;
					}
					object value = f.GetValue(target);
					Type type = f.FieldType;
					if (typeof(UnityEngine.Object).IsAssignableFrom(type))
					{
						object blank = (value as UnityEngine.Object) != null ? null
							: type == typeof(GameObject) ? Child(owner, f.Name)
							: type == typeof(AudioClip) ? new AudioClip(f.Name, 1f)
							: typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly != typeof(WaveManager).Assembly ? Child(owner, f.Name, type).GetComponent(type)
							: (object)null;
						if (blank != null)
						{
							f.SetValue(target, blank);
						}
					}
					else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly == typeof(WaveManager).Assembly
						&& type != typeof(Pool) && type != typeof(OrderedPoolWrapper))
					{
						// Unity's serializer never leaves a field of a [Serializable] class null.
						if (value == null)
						{
							f.SetValue(target, value = Activator.CreateInstance(type));
						}
						Blanks(value, owner);
					}
				}
			}
		}
	}
}
