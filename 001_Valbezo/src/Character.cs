/*
 * A pooled enemy (trooper or tank). Its controllers move it along the paths and make it shoot from
 * its shoot zone; this class holds its properties, its state and its life: hits (halved in cover),
 * death (the die animation, the loot crate, the DEATH event), and once the animation is over the
 * REALLY_DIED event that sends it back to its pool.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds a pooled enemy's tuning, state and life, and reports its death in two steps. OnEnable
/// clears the shooting and cover data left by the previous use. A fatal hit switches off its
/// controller, plays the die animation, raises DIES and may drop a crate; Update then counts the
/// dying time down and raises REALLY_DIED. CharacterStateChanged fires only when the state really
/// changes.
/// </summary>
public class Character : Hittable
{
	public enum ECharacterType
	{
		E_CHAR_TYPE_TROOPER = 0,
		E_CHAR_TYPE_RED_TROOPER,
		E_CHAR_TYPE_TANK,
		E_CHAR_TYPE_RED_TANK,
	}

	// Which destination zones a wave's characters may go to (DestinationZone.CharacterClass).
	public enum ECharacterClass
	{
		E_CHARACTER_CLASS_SOLDIER = 0,
		E_CHARACTER_CLASS_TANK,
	}

	public enum ECharacterState
	{
		E_CHARACTER_STATE_NONE = 0,
		E_CHARACTER_STATE_WALKING,
		E_CHARACTER_STATE_STANDING,
		E_CHARACTER_STATE_GROUND,
		E_CHARACTER_STATE_DYING,
	}

	public enum ECharacterEventType
	{
		E_CHARACTER_EVENT_TYPE_DIES = 0,
		/// <summary>
		/// DEATH is another name for the same value, so listeners may test either.
		/// </summary>
		DEATH = E_CHARACTER_EVENT_TYPE_DIES,
		E_CHARACTER_EVENT_REALLY_DIED,
	}

	/// <summary>
	/// Shared by all characters; for each event the per-character event below is raised first.
	/// </summary>
	public static event Action<GameObject, ECharacterEventType> SomethingHappenToAnyCharacter;
	public event Action<GameObject, ECharacterEventType> SomethingHappenToThisCharacter;
	public event Action<GameObject, ECharacterState> CharacterStateChanged;

	public ECharacterType characterType = ECharacterType.E_CHAR_TYPE_TROOPER;

	public WalkProperties walkProperties = new WalkProperties();
	public SpeedProperties speedProperties = new SpeedProperties();
	public ShootProperties shootProperties = new ShootProperties();
	public HitProperties hitProperties = new HitProperties();

	[SerializeField]
	private LootProperties _lootProperties = new LootProperties();
	[SerializeField]
	private GameObject _child = null;
	[SerializeField]
	private GameObject _bonesRoot = null;
	[SerializeField]
	private string _dieAnimationName = "Die_Fall";
	[SerializeField]
	private float _dyingDuration = 2.0f;

	/// <summary>
	/// While false, DamageRatio returns 0; OnEnable sets it back to true on each spawn.
	/// </summary>
	[HideInInspector]
	public bool takesDamage = true;

	private CharacterControllerSwitcher _controller;
	private ECharacterState _characterState = ECharacterState.E_CHARACTER_STATE_NONE;
	/// <summary>
	/// The loot the next death uses; it starts as the serialized one, can be swapped by the setter
	/// and is restored by ResetLootProperties.
	/// </summary>
	private LootProperties _currentLootProperties;
	private bool _covered = false;
	private float _dyingTimer = 0.0f;

	public CharacterControllerSwitcher controller
	{
		get { return _controller; }
	}

	public GameObject Child
	{
		get { return _child; }
	}

	public GameObject BonesRoot
	{
		get { return _bonesRoot != null ? _bonesRoot : _child; }
	}

	public ECharacterState CharacterState
	{
		get { return _characterState; }
		set
		{
			if (_characterState == value)
			{
				return;
			}
			_characterState = value;
			if (CharacterStateChanged != null)
			{
				CharacterStateChanged(gameObject, value);
			}
		}
	}

	public LootProperties LootProperties
	{
		get { return _currentLootProperties; }
		set { _currentLootProperties = value; }
	}

	public bool Covered
	{
		get { return _covered; }
		set { _covered = value; }
	}

	public void ResetLootProperties()
	{
		_currentLootProperties = _lootProperties;
	}

	void Awake()
	{
		if (_child == null)
		{
			// With no child set, the first object below holding an Animation, inactive ones
			// included, is used, else this object itself.
			Animation childAnimation = GetComponentInChildren<Animation>(true);
			_child = childAnimation != null ? childAnimation.gameObject : gameObject;
		}
		hitPointProperties.ResetHitPoint();
		walkProperties.Init(this);
		shootProperties.Init(this);
		ResetLootProperties();

		_controller = new CharacterControllerSwitcher(this);
		// Every controller starts disabled; one is enabled later through the switcher.
		_controller.DisableAll();
	}

	void OnEnable()
	{
		_covered = false;
		takesDamage = true;
		shootProperties.shootSpot = -1;
		shootProperties.noStopShootSpot = -1;
		shootProperties.noStopShootZone = null;
		shootProperties.shootZoneDestination = null;
		hitProperties.MatchState(1.0f);
	}

	void Update()
	{
		// The dying time only runs unpaused, so a pause lengthens the death on screen instead of
		// cutting it.
		if (_characterState != ECharacterState.E_CHARACTER_STATE_DYING || InGameScene.Paused)
		{
			return;
		}
		_dyingTimer -= Time.deltaTime;
		if (_dyingTimer <= 0.0f)
		{
			// The state goes to NONE before REALLY_DIED, so state listeners see the end of the
			// death first.
			CharacterState = ECharacterState.E_CHARACTER_STATE_NONE;
			RaiseEvent(ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
		}
	}

	public void Kill(DamageProperties damages)
	{
		if (!IsAlive)
		{
			return;
		}
		// Hit points are set straight to 0 rather than lowered by a damage amount.
		hitPointProperties.hitPoint = 0;
		Die(damages);
	}

	protected override float DamageRatio(DamageProperties damages)
	{
		if (!takesDamage)
		{
			return 0.0f;
		}
		float ratio = base.DamageRatio(damages);
		// With a coverDamageRatio of 0.5, a base ratio of 0.8 becomes 0.4.
		return _covered ? ratio * StaticGameData.coverDamageRatio : ratio;
	}

	public override void SpecificHit(DamageProperties info)
	{
		hitProperties.MatchState(hitPointProperties.HitPointRatio);

		if (IsAlive && _characterState == ECharacterState.E_CHARACTER_STATE_GROUND)
		{
			PlayAnimation(shootProperties.HitAnimationName(info.ammoType));
		}
	}

	public override void SpecificDeath(DamageProperties info)
	{
		_controller.SetNextController(null);
		CharacterState = ECharacterState.E_CHARACTER_STATE_DYING;

		AnimationState dieState = PlayAnimation(_dieAnimationName);
		// The dying time is the die clip's length when it exists and is positive, else
		// _dyingDuration, 2 seconds by default.
		_dyingTimer = dieState != null && dieState.length > 0.0f ? dieState.length : _dyingDuration;

		RaiseEvent(ECharacterEventType.E_CHARACTER_EVENT_TYPE_DIES);

		DropLoot();
	}

	private AnimationState PlayAnimation(string animationName)
	{
		Animation childAnimation = _child != null ? _child.animation : null;
		// A missing Animation or clip returns null, which SpecificDeath turns into the fixed dying
		// time.
		if (childAnimation == null || childAnimation[animationName] == null)
		{
			return null;
		}
		childAnimation.CrossFade(animationName, 0.1f);
		return childAnimation[animationName];
	}

	private void DropLoot()
	{
		LootProperties loot = _currentLootProperties;
		if (loot == null || loot.cratePattern == null || CrateManager.Instance == null)
		{
			return;
		}
		// A lootChancePercentage of 25 drops a crate on about one death in four; 0 never drops
		// one.
		if (UnityEngine.Random.Range(0.0f, 100.0f) < loot.lootChancePercentage)
		{
			CrateManager.Instance.DropCrate(loot.cratePattern, transform.position);
		}
	}

	private void RaiseEvent(ECharacterEventType eEventType)
	{
		if (SomethingHappenToThisCharacter != null)
		{
			SomethingHappenToThisCharacter(gameObject, eEventType);
		}
		if (SomethingHappenToAnyCharacter != null)
		{
			SomethingHappenToAnyCharacter(gameObject, eEventType);
		}
	}
}
