// The battlefield's tutorials: what the scripted missions read (TutoInstantiator and the tutorials' objects).
using System;
using System.Collections;
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class MissionTutorials
	{
		// Built once per process (the host's statics are reset with the world in tests).
		static GameObject _first, _second, _third, _visibility, _machineGun, _dedeLaBraise, _cover, _autoFire, _goodBy;
		static HittableTarget _target;
		static GameObject[] _crates;
		static CratePattern[] _cratePatterns;
		// The second tutorial's four crates: the air support's fields, what each gives, where each lands.
		static readonly string[] CrateKinds = { "Health", "Dollar", "Ammo", "Golden" };
		static readonly CratePattern.ERewardType[] CrateRewards = { CratePattern.ERewardType.REWARD_TYPE_HEALTH,
			CratePattern.ERewardType.REWARD_TYPE_DOLLARS, CratePattern.ERewardType.REWARD_TYPE_AMMO, CratePattern.ERewardType.REWARD_TYPE_WAR_GOODIES };
		static readonly int[] CrateAmounts = { 100, 50, 100, 1 };

		/// Adds the tutorial objects to the battlefield of mapName (built just before, not yet awake).
		public static void Build(string mapName)
		{
			if (_first == null)
			{
				Engine.CreatePrefab(CreatePrefabs);
			}
			if (mapName == "Map_01" || mapName == "Map_02a")
			{
				TutoWaves(mapName, WaveManager.EMission.E_MISSION_TUTO, mapName == "Map_01" ? FirstUnits : SecondUnits, mapName == "Map_01" ? FirstNext : SecondNext);
			}
			else if (mapName == "Map_04b")
			{
				TutoWaves(mapName, WaveManager.EMission.E_MISSION_EASY, NapalmUnits, NapalmNext);
			}
			// The second tutorial's fake brief (the pause panel) opens the HUD's armour popup while the shield is low, and
			// its armour gauge's button opens the free repair that lets the brief be left.
			HUDInGameBFFControl hud = UnityEngine.Object.FindObjectOfType<HUDInGameBFFControl>();
			BriefPanelBFF brief = hud.pausePanel.GetComponent<BriefPanelBFF>();
			AbstractValbezoPopup armor = (AbstractValbezoPopup)Get(hud, "_bunkerShieldPopup");
			brief.armorTutoPopup = brief.armorTutoPopup ?? armor;
			if (brief.GetComponentInChildren<ShieldGaugeDisplayer>(true) == null)
			{
				Engine.CreatePrefab(() =>
				{
					ShieldGaugeDisplayer gauge = Child<ShieldGaugeDisplayer>(brief.gameObject, "ShieldGauge");
					Set(gauge, "_shieldHpGauge", Child<UISprite>(gauge.gameObject, "Sprite_Shield"));
					Set(gauge, "_shieldRepairPopupButton", Button(gauge.gameObject, "Button_ShieldRepair", null, "LaunchPopup", null).GetComponent<UIButtonMessage>());
					Set(gauge, "_shieldRepairPopup", armor);
					return gauge;
				});
			}
			// The second tutorial's crates, dropped in a row in front of the bunker.
			AirSupportManager air = UnityEngine.Object.FindObjectOfType<AirSupportManager>();
			for (int i = 0; i < CrateKinds.Length; i++)
			{
				Set(air, "_tuto" + CrateKinds[i] + "CratePrefab", _crates[i]);
				Set(air, "_tuto" + CrateKinds[i] + "CratePattern", _cratePatterns[i]);
			}
			if (air.GetComponent<EditablePointArray>() == null)
			{
				air.gameObject.AddComponent<EditablePointArray>();
			}
			Points(air.GetComponent<EditablePointArray>(), new Vector3(-18f, 0f, 55f), new Vector3(-6f, 0f, 55f), new Vector3(6f, 0f, 55f), new Vector3(18f, 0f, 55f));
			if (mapName == "Map_03b")
			{
				TargetsHelper helper = Child(null, "TargetsHelper", typeof(EditablePointArray), typeof(TargetsHelper)).GetComponent<TargetsHelper>();
				Set(helper, "_targetPrefab", _target);
				Points(helper.GetComponent<EditablePointArray>(), new Vector3(-8f, 0f, 60f), new Vector3(0f, 0f, 64f), new Vector3(8f, 0f, 60f));
			}
			TutoInstantiator tutos = Child<TutoInstantiator>(null, "TutoInstantiator");
			Set(tutos, "_tutoFirstMissionPrefab", _first);
			Set(tutos, "_tutoSecondMissionPrefab", _second);
			Set(tutos, "_tutoThirdMissionPrefab", _third);
			Set(tutos, "_tutoVisibilityAndDestructiblePrefab", _visibility);
			Set(tutos, "_tutoMachineGunPrefab", _machineGun);
			Set(tutos, "_tutoDedeLaBraisePrefab", _dedeLaBraise);
			Set(tutos, "_tutoCoverPrefab", _cover);
			Set(tutos, "_tutoAutoFirePrefab", _autoFire);
			Set(tutos, "_tutoGoodByPrefab", _goodBy);
		}

		// The waves of the tutorial missions (units per wave; the condition that launches the next): the first mission's
		// second wave and the second mission's first wait for the tutorial to launch the next one. Map_04b's easy mission
		// has a third wave, for the napalm its tutorial drops on the wave after the second emptied one.
		static readonly Wave.ENextWaveCondition Manual = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL,
			NoneLeft = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT;
		static readonly int[] FirstUnits = { 2, 3, 3, 4, 3 }, SecondUnits = { 4, 4 }, NapalmUnits = { 3, 4, 6 };
		static readonly Wave.ENextWaveCondition[] FirstNext = { NoneLeft, Manual, NoneLeft, NoneLeft, NoneLeft }, SecondNext = { Manual, NoneLeft },
			NapalmNext = { NoneLeft, NoneLeft, NoneLeft };

		// The map's mission plays its own wave pattern once, and is won when its last wave is emptied.
		static void TutoWaves(string mapName, WaveManager.EMission mission, int[] units, Wave.ENextWaveCondition[] next)
		{
			const string Folder = "Assets/001_Valbezo/Resources/";
			string path = "Waves/WavePatterns/Tuto/" + mapName;
			if (Resources.Load(path) == null)
			{
				WavePattern pattern = ScriptableObject.CreateInstance<WavePattern>();
				for (int i = 0; i < units.Length; i++)
				{
					WaveTemplate template = ScriptableObject.CreateInstance<WaveTemplate>();
					template.characterClass = Character.ECharacterClass.E_CHARACTER_CLASS_SOLDIER;
					template.timeBetween = 1f;
					template.totalNumberOfUnits = units[i];
					template.numberOfCharInARank = 1;
					pattern.waveList.Add(new WaveConstructor { template = template, nextWaveCondition = next[i] });
				}
				Engine.RegisterResource(path, pattern);
			}
			FileNameList list = (FileNameList)Resources.Load("Waves/WavePatterns/WavePatternList");
			if (!list.fileNameList.Contains(Folder + path))
			{
				list.fileNameList.Add(Folder + path);
			}
			WaveManager.MissionDescription tuto = UnityEngine.Object.FindObjectOfType<WaveManager>().missions[(int)mission];
			tuto.startWavePatternCategories.Clear();
			tuto.startWavePatternCategories.Add(new WaveManager.WavePatternCategory(Folder + path, false) { characterType = Character.ECharacterType.E_CHAR_TYPE_TROOPER });
			tuto.loopWavePatternCategories.Clear();
			tuto.victoryCondition = WaveManager.EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE;
		}

		static GameObject CreatePrefabs()
		{
			NarrativeText narrative = Child<NarrativeText>(null, "NarrativeText");
			Set(narrative, "_label", Child<UILabel>(narrative.gameObject, "Label_Narrative"));
			_target = CreateTarget();
			_crates = Array.ConvertAll(CrateKinds, kind => BattlefieldScene.CreateCrate("PFB_OBJ_CrateTuto" + kind));
			_cratePatterns = new CratePattern[CrateKinds.Length];
			for (int i = 0; i < CrateKinds.Length; i++)
			{
				_cratePatterns[i] = ScriptableObject.CreateInstance<CratePattern>();
				_cratePatterns[i].rewards.Add(new CratePattern.Reward { rewardType = CrateRewards[i], amount = CrateAmounts[i], weight = 1f });
			}

			TutoFirstMission first = Tuto<TutoFirstMission>("PFB_TutoFirstMission", narrative);
			Set(first, "_targetPrefab", _target);
			Targets(first, new Vector3(-4f, 0f, 60f), new Vector3(4f, 0f, 60f), new Vector3(0f, 0f, 66f));
			Popups(first, "DefendBunker", "CameraAndTap", "LongPress", "AirSupportIncoming");
			Narratives(first, "DefendBunker", "FindFirstEnemy", "MoreEnemiesRifle", "LoadLongPress", "LongPressLoaded", "LongPressHasHit",
				"MoreEnemiesMortar", "WellDoneMortar", "AirSupport", "LastEnemies", "Victory");
			ByInput(first, "FindFirstEnemy", "LoadLongPress");

			TutoSecondMission second = Tuto<TutoSecondMission>("PFB_TutoSecondMission", narrative);
			Set(second, "_targetPrefab", _target);
			Targets(second, new Vector3(-10f, 0f, 60f), new Vector3(0f, 0f, 60f), new Vector3(10f, 0f, 60f));
			Popups(second, "DoubleSlide", "CrateHealth", "CrateDollar", "CrateAmmo", "CrateGolden", "WarGoodies");
			Narratives(second, "NewWeapon", "TutoNapalm", "WellDoneNapalm", "CrateHealth", "CrateDollar", "CrateAmmo", "CrateGolden", "LastEnnemies");
			// Its air support drops the four tutorial crates: a supply drop, not the first tutorial's napalm strike.
			Set(Get(second, "_narrativeTextAirSupport"), "locId", "TutoNarrative_SupplyDrop");
			ByInput(second, "TutoNapalm");

			TutoMachineGun machineGun = Tuto<TutoMachineGun>("PFB_TutoMachineGun", narrative);
			Set(machineGun, "_popupBernardLaGachette", Popup("BernardLaGachette"));
			Popups(machineGun, "TutoMachineGun");
			Narratives(machineGun, "MachineGun", "DragMachineGun", "MachineGunStopped");
			ByInput(machineGun, "MachineGun", "DragMachineGun");

			TutoDedeLaBraise dede = Tuto<TutoDedeLaBraise>("PFB_TutoDedeLaBraise", narrative);
			Popups(dede, "TutoDedeLaBraise", "TutoAirSupportIncoming");
			Set(dede, "_cameraMoveTo", new Vector3(0f, 0f, 45f));

			TutoCover cover = Tuto<TutoCover>("PFB_TutoCover", narrative);
			PopupTutoCoverBFF coverPopup = Popup<PopupTutoCoverBFF>("Cover");
			Set(coverPopup, "_buttonPiercing", Button(coverPopup.gameObject, "Button_Armory", coverPopup.gameObject, "OnArmoryButton", "TutoPopup_Cover_Armory").GetComponent<UIButton>());
			Set(cover, "_popupTutoCover", coverPopup);
			Set(cover, "_characterPosition", new Vector3(0f, 0f, 40f));
			Narratives(cover, "Cover");

			TutoAutoFire autoFire = Tuto<TutoAutoFire>("PFB_TutoAutoFire", narrative);
			Popups(autoFire, "TutoAutoFire");

			TutoGoodBy goodBy = Tuto<TutoGoodBy>("PFB_TutoGoodBy", narrative);
			Narratives(goodBy, "GoodBy");

			TutoThirdMission third = Tuto<TutoThirdMission>("PFB_TutoThirdMission", narrative);
			Narratives(third, "ThirdMission");

			TutoVisibilityAndDestructible visibility = Tuto<TutoVisibilityAndDestructible>("PFB_TutoVisibilityAndDestructible", narrative);
			Narratives(visibility, "VisibilityAndDestructible");

			_first = first.gameObject;
			_second = second.gameObject;
			_third = third.gameObject;
			_visibility = visibility.gameObject;
			_machineGun = machineGun.gameObject;
			_dedeLaBraise = dede.gameObject;
			_cover = cover.gameObject;
			_autoFire = autoFire.gameObject;
			_goodBy = goodBy.gameObject;
			return _first;
		}

		static T Tuto<T>(string name, NarrativeText narrative) where T : TutoManager
		{
			T tuto = Child<T>(null, name);
			Set(tuto, "_narrativeTextPrefab", narrative);
			return tuto;
		}

		// A practice target: hit by anything, it dies at the first hit and its model and shadow go.
		static HittableTarget CreateTarget()
		{
			GameObject go = Child(null, "PFB_OBJ_Target", typeof(HittableTarget), typeof(BoxCollider));
			go.layer = LayerMask.NameToLayer("Hittable");
			go.GetComponent<BoxCollider>().size = new Vector3(2f, 3f, 1f);
			go.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0f);
			HittableTarget target = go.GetComponent<HittableTarget>();
			target.hitPointProperties.maxHitPoint = 1;
			target.hitPointProperties.armorType = HittableArmorType.E_INFANTRY;
			target.scoreProperties.participateInScore = false;
			Animation animation = Child<Animation>(go, "Model");
			animation.clip = new AnimationClip("Target_Idle", 2f);
			animation.AddClip(animation.clip, "Target_Idle");
			Set(target, "_objectWithAnimation", animation.gameObject);
			Set(target, "_shadowObject", Child(go, "Shadow"));
			Set(target, "_deathFx", Child<SimpleFx>(go, "FX_Death"));
			return target;
		}

		// The tutorial's popups, one per field _popup<step> (PopupTutoBFF).
		static void Popups(TutoManager tuto, params string[] steps)
		{
			foreach (string step in steps)
			{
				Set(tuto, "_popup" + (step.StartsWith("Tuto") ? "" : "Tuto") + step, Popup(step));
			}
		}

		static PopupTutoBFF Popup(string step)
		{
			return Popup<PopupTutoBFF>(step);
		}

		// A tutorial popup: title, text and the OK button (hidden for its first second).
		static T Popup<T>(string step) where T : PopupTutoBFF
		{
			step = step.StartsWith("Tuto") ? step.Substring(4) : step;
			T popup = Child(null, "PopupTuto" + step, typeof(UIPanel), typeof(T)).GetComponent<T>();
			Label(popup.gameObject, "Label_Title", "TutoPopup_" + step + "_Title");
			Label(popup.gameObject, "Label_Desc", "TutoPopup_" + step + "_Desc");
			Set(popup, "_buttonOk", Button(popup.gameObject, "Button_Ok", popup.gameObject, "OnClickOK", "Menu_Ok").GetComponent<UIButton>());
			return popup;
		}

		// The narrative texts, one per field _narrativeText<step>, each shown with its localised key.
		static void Narratives(TutoManager tuto, params string[] steps)
		{
			foreach (string step in steps)
			{
				Set(Get(tuto, "_narrativeText" + step), "locId", "TutoNarrative_" + step);
			}
		}

		// These texts name the gesture of the player's input: a "_Mouse" key for the mouse (a "_Controller" one for a pad).
		static void ByInput(TutoManager tuto, params string[] steps)
		{
			foreach (string step in steps)
			{
				object info = Get(tuto, "_narrativeText" + step);
				Set(info, "useSpecificLocAccordingToInput", true);
				Set(info, "specificMouseLocId", "TutoNarrative_" + step + "_Mouse");
			}
		}

		// The practice targets' places (the serialized TargetInfo list of the tutorial).
		static void Targets(TutoManager tuto, params Vector3[] locations)
		{
			IList list = (IList)Get(tuto, "_targets");
			foreach (Vector3 location in locations)
			{
				object info = Activator.CreateInstance(list.GetType().GetGenericArguments()[0]);
				Set(info, "location", location);
				list.Add(info);
			}
		}

		static void Points(EditablePointArray array, params Vector3[] points)
		{
			array.transforms = Array.ConvertAll(points, p => new EditableTransformArray.CustomTransform { position = p });
		}
	}
}
