/*
 * The controller of a character standing at its shoot spot: it faces the bunker and, once per
 * shoot cooldown, plays a fire animation and fires a projectile that hits the bunker with the
 * character's damage. In a no-stop shoot zone it fires once, then walks on along the zone's next
 * path.
 */
using UnityEngine;

/// <summary>
/// Runs the shooting loop of a character at its spot. On enabling it sets the GROUND state, faces
/// the bunker and plays a stand animation; Update waits for the cooldown, starts the fire animation
/// and fires once the animation offset has run out. The bunker takes the damage only when the
/// projectile arrives. After a shot from a no-stop zone, the walking controller takes over.
/// </summary>
public class CharacterControllerShooting : AbstractCharacterController
{
	private float _timeSinceLastShot = 0.0f;
	/// <summary>
	/// Negative while no fire animation is winding up, otherwise the time left before the
	/// projectile leaves.
	/// </summary>
	private float _timeBeforeFire = -1.0f;

	public float TimeSinceLastShot
	{
		get { return _timeSinceLastShot; }
	}

	public void InitForTuto(ShootZone shootZone)
	{
		character.shootProperties.shootZoneDestination = shootZone;
		// Cover, which scales the damage taken in Character.DamageRatio, comes from the zone; no
		// zone means no cover.
		character.Covered = shootZone != null && shootZone.HasCover;
	}

	void OnEnable()
	{
		character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_GROUND;
		_timeSinceLastShot = 0.0f;
		_timeBeforeFire = -1.0f;

		if (Bunker.Instance != null)
		{
			Vector3 toBunker = Bunker.Instance.transform.position - transform.position;
			// Only the horizontal direction is kept so the character turns without tilting; a
			// bunker straight above leaves the rotation unchanged.
			toBunker.y = 0.0f;
			if (toBunker.sqrMagnitude > 0.0f)
			{
				transform.rotation = Quaternion.LookRotation(toBunker, Vector3.up);
			}
		}
		PlayAnimation(StandAnimation());
	}

	void Update()
	{
		if (InGameScene.Paused)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		_timeSinceLastShot += deltaTime;

		if (_timeBeforeFire >= 0.0f)
		{
			_timeBeforeFire -= deltaTime;
			if (_timeBeforeFire < 0.0f)
			{
				Fire();
			}
		}
		else if (_timeSinceLastShot >= character.shootProperties.ShootCooldown)
		{
			PlayAnimation(character.shootProperties.FireAnimationName);
			_timeBeforeFire = character.shootProperties.TimeOffsetSinceAnimationStart;
		}
		else if (character.Child.animation != null && !character.Child.animation.isPlaying)
		{
			PlayAnimation(StandAnimation());
		}
	}

	void Fire()
	{
		_timeSinceLastShot = 0.0f;
		ShootProperties shootProperties = character.shootProperties;
		Vector3 muzzle = transform.position + transform.rotation * shootProperties.ProjectileOffset;

		if (FXManager.Instance != null)
		{
			FXManager.Instance.PlayFx(shootProperties.FireFxPrefab, transform.position + transform.rotation * shootProperties.FireFxOffset, transform.rotation);
		}

		Bunker bunker = Bunker.Instance;
		if (bunker != null && bunker.IsAlive)
		{
			Vector3 target = bunker.GetRandomHitPosition(muzzle);
			// A NaN hit position falls back to the bunker's own position.
			if (float.IsNaN(target.x) || float.IsNaN(target.z))
			{
				target = bunker.transform.position;
			}
			// The values are captured now and HitBunker is static, so the hit still lands on
			// arrival if this character has died meanwhile.
			DamageProperties damage = shootProperties.DamageProperties;
			GameObject hitFx = shootProperties.HitBunkerFxPrefab;
			if (FXManager.Instance != null)
			{
				FXManager.Instance.LaunchProjectile(shootProperties.ProjectilePrefab, muzzle, target, shootProperties.ProjectileSpeed, (Vector3 impact) => HitBunker(damage, hitFx, impact));
			}
			else
			{
				// Without the FX manager there is no flight and the bunker is hit at once.
				HitBunker(damage, hitFx, target);
			}
		}

		if (shootProperties.noStopShootZone != null)
		{
			LeaveNoStopShootZone(shootProperties.noStopShootZone);
		}
	}

	static void HitBunker(DamageProperties damage, GameObject hitFx, Vector3 impact)
	{
		// The bunker is looked up again on arrival, since the scene may have ended during the
		// flight.
		if (Bunker.Instance == null)
		{
			return;
		}
		Bunker.Instance.Hit(damage);
		if (FXManager.Instance != null)
		{
			FXManager.Instance.PlayFx(hitFx, impact, Quaternion.identity);
		}
	}

	void LeaveNoStopShootZone(NoStopShootZone zone)
	{
		ValbezoPath nextPath = zone.nextPath;
		zone.CharacterLeaveTheShootZone(gameObject);
		if (nextPath != null)
		{
			// The path is set before the switch so the walking controller already has it when
			// enabled.
			character.controller.GetController<CharacterControllerWalking>().Spline = nextPath;
			character.controller.SetNextController<CharacterControllerWalking>();
		}
	}

	string StandAnimation()
	{
		character.shootProperties.HasFinishStandCycle();
		return character.shootProperties.CurrentAnimationName;
	}

	void PlayAnimation(string animationName)
	{
		Animation childAnimation = character.Child.animation;
		if (childAnimation != null && childAnimation[animationName] != null)
		{
			childAnimation.CrossFade(animationName, 0.1f);
		}
	}

	public override void SpecificOnPause()
	{
		SetAnimationSpeed(0.0f);
	}

	public override void SpecificOnResume()
	{
		SetAnimationSpeed(1.0f);
	}

	void SetAnimationSpeed(float speed)
	{
		// Only the enabled controller changes speeds, and resuming sets every clip back to 1.
		if (character != null && character.Child != null && character.Child.animation != null && enabled)
		{
			foreach (AnimationState state in character.Child.animation)
			{
				state.speed = speed;
			}
		}
	}
}
