/*
 * Fires a shotgun blast: the base weapon resolves the main shot, then a pooled trigger sphere at
 * the impact point collects nearby hittables, and extra projectiles are sent to them by a
 * per-target probability roll. Once the sphere reports, DetectionDone sends any remaining extra
 * projectiles to random ground points inside the sphere and returns the sphere to its pool.
 * Upgrades swap in alternative field values that DetectionDone and the magazine read on later
 * shots. WideShotInfo turns shot distance into the sphere radius and must be started before Radius
 * is used.
 */
using UnityEngine;

/// <summary>
/// Shotgun.
/// 
/// Upgrades:
/// - Wider shot: Uses the upgraded wide shot configuration
/// - Piercing shots: Strong enough to pierce through enemies 
/// (effect works for all the "extra" shots)
/// - Reload time: Reduced reload time
/// - Extra shots : Number of additional shots fired
/// </summary>
public class WeaponShotgun : WeaponTapProjectile 
{
					#region Variables
	/// <summary>
	/// Wides the shot configuration.
	/// </summary>
	[SerializeField] private WideShotInfo _wideShotConfiguration = new WideShotInfo();
	/// <summary>
	/// Upgraded wide shot configuration.
	/// </summary>
	[SerializeField] private WideShotInfo _upgradedWideShotConfiguration = new WideShotInfo();
	
	/// <summary>
	/// Number of extra bullets.
	/// </summary>
	[SerializeField] private int _numberOfExtraBullets = 4;
	
	/// <summary>
	/// Upgraded number of extra bullets.
	/// </summary>
	[SerializeField] private int _upgradedNumberOfExtraBullets = 8;
	
	/// <summary>
	/// Upgraded reload time.
	/// </summary>
	[SerializeField] private float _upgradedReloadTime = 1.0f;
	
	/// <summary>
	/// Targets Detection for bullet count pool.
	/// </summary>
	[SerializeField] private Pool _detectionPool = new Pool();
					#endregion
	
					#region Regular Inherited methods
	/// <summary>
	/// Both configurations are started here so that swapping to the upgraded one later needs no
	/// further set-up.
	/// </summary>
	protected override void ExtraStart()
	{
		_wideShotConfiguration.Start(_range.eRange);
		_upgradedWideShotConfiguration.Start(_range.eRange);
		
		// Detection spheres are deactivated on creation and on disposal, and activated when taken
		// from the pool.
		_detectionPool.Start(gameObject, new Pool.Initializer(Pool.DeactivateBasicFunction), new Pool.Initializer(Pool.ActivateBasicFunction), new Pool.Initializer(Pool.DeactivateBasicFunction));
	}
	
	/// <summary>
	/// Reuses a pooled sphere at the impact point, sized by shot distance, and excludes the
	/// directly hit target so it is not picked again; results arrive later in DetectionDone.
	/// </summary>
	protected override void ExtraShoot(Vector3 start, Vector3 end, Hittable hittable)
	{
		TriggersAreaDetection detector = _detectionPool.GetInstance().GetComponent<TriggersAreaDetection>();
			
		detector.transform.position = end;
		detector.GetComponent<SphereCollider>().radius = _wideShotConfiguration.Radius( (end-start).magnitude );
		detector.AddRejected(hittable);
		detector.StartTrigger(new TriggersAreaDetection.CanDetectCallback(DetectionDone));	 
		
	}
	
	protected override void ExtraBulletHasHit(GameObject sender, Transform target)
	{
	}
	
	private void DetectionDone(TriggersAreaDetection sender)
	{
		Vector3 startPoint = Bunker.Instance.GetStartPoint();
		Vector3 endPoint = sender.transform.position;
		Vector3 normalized = (endPoint - startPoint).normalized;
		
		float radius = sender.GetComponent<SphereCollider>().radius;
		
		float zoneSurface = 2.0f * Mathf.PI * radius * radius;
		// Equals 1/(πr²), so proba below is the target's clamped overlap value divided by the
		// sphere's cross-section area.
		float zoneSurfaceReciprocal = 2.0f / zoneSurface;
		
		// The piercing upgrade only switches which pool the extra projectiles come from.
		Pool bulletPool = _piercing ? _piercingBulletPool : _bulletPool;
		
		int numberOfTargetSet = 0;
		
		foreach(Hittable target in sender.Detect())
		{
			Collider targetCollider = target.collider;
			if(targetCollider == null)
			{
				// Falls back to a child collider when the target has none of its own.
				targetCollider = target.GetComponentInChildren<Collider>();
			}
			
			Vector3 targetSize = targetCollider.bounds.size;
			Vector3 targetCenter = targetCollider.bounds.center;
			
			float volume = targetSize.x * targetSize.y * targetSize.z;
			// Radius of a sphere with the same volume as the target's bounding box.
			float averageRadius = Mathf.Pow( volume * 3f / (4f * Mathf.PI), 0.33333f );
			float s = 2.0f * Mathf.PI * averageRadius * averageRadius;
			
			// Squared distance between the centers
			float sqrDistance = (targetCenter - endPoint).sqrMagnitude;
			
			// Distance between the center of the target and the line of the normalized impact vector
			float distanceBetweenCenterOfTargetAndTrajectory = 
				Vector3.Dot(targetCenter - endPoint, normalized)
				;
			// Perpendicular distance from the target centre to the shot line through the impact
			// point.
			float perpendicularDistanceBetweenCenterOfTargetAndTrajectory =
				Mathf.Sqrt(
				sqrDistance - 
				distanceBetweenCenterOfTargetAndTrajectory * distanceBetweenCenterOfTargetAndTrajectory);
			
			float linearCoeff = -2.0943952f * averageRadius;
			// Together these give 2.0943952·a·(a + r − p), which reaches zero once p ≥ a + r.
			float linearOffset = - linearCoeff * (averageRadius + radius);
			
			// Example: a=1, r=5, p=2 gives 8.38, clamped to min(2π, 50π) ≈ 6.28.
			float target_zone_ratio = Mathf.Clamp(linearCoeff * perpendicularDistanceBetweenCenterOfTargetAndTrajectory + linearOffset,
			                                      0f,
			                                      s < zoneSurface ? s : zoneSurface);
			
			float proba = target_zone_ratio * zoneSurfaceReciprocal * _wideShotConfiguration.HitProbabilityMultiplier;
			
			// Chance that at least one of N independent shots hits; with proba 0.08 and N=4, 1 −
			// 0.92⁴ ≈ 0.28.
			float cumulativeShotProba = 1.0f - Mathf.Pow(1.0f - proba, _numberOfExtraBullets);
			
			if( Random.Range(0.0f, 1.0f) <= cumulativeShotProba)
			{
			
				GameObject bullet = bulletPool.GetInstance();
				
				if(bullet != null)
				{
					PowerProjectileDirectionnal projectile = bullet.GetComponent<PowerProjectileDirectionnal>();
					projectile.SetSource(startPoint);
					projectile.SetTarget(target.transform);
					projectile.StartFx((GameObject usedBullet) => 
					                   {
						bulletPool.DisposeInstance(usedBullet);
					},					
					                   BulletHasHit);
				}
				
				// Counts even when the pool returned no bullet, so such a target still uses up an
				// extra shot.
				++numberOfTargetSet;
			}
			
			// Stops once every extra shot is assigned, leaving later detected targets untouched.
			if(numberOfTargetSet >= _numberOfExtraBullets)
			{
				break;
			}
		}
		
		 // At least shoot X bullets toward the center... Usefull when 
		// the missile is shot to a "free" ground. IF they are "free" targets,
		// the missile has to be shoot to at least one
		for(int i = numberOfTargetSet+1; i <= _numberOfExtraBullets; ++i)
		{
			
			// Runs N − numberOfTargetSet times, so exactly N extra shots are always accounted for.
			GameObject fx = bulletPool.GetInstance();
			
			if(fx != null)
			{
				PowerProjectileDirectionnal projectile = fx.GetComponent<PowerProjectileDirectionnal>();
				
				Vector3 vRandomTargetPoint = endPoint;
				// Random direction scaled by a random fraction of the radius, on the XZ plane.
				Vector2 vXZPlaneRandomPoint = 
					new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized
						* Random.Range(0,1.0f)
						* radius;
				
				vRandomTargetPoint.x += vXZPlaneRandomPoint.x;
				vRandomTargetPoint.z += vXZPlaneRandomPoint.y;
				// Drops the random point onto the terrain surface.
				vRandomTargetPoint.y = TerrainManager.Instance.SampleHeight(vRandomTargetPoint);
				
				projectile.SetSource(startPoint);
				projectile.SetTarget(vRandomTargetPoint);
				projectile.StartFx((GameObject usedBullet) => 
				                   {
					bulletPool.DisposeInstance(usedBullet);
				},					
				                   BulletHasHit);
			}
		}
		
		// Disposed last because the sender's position and radius are read above.
		_detectionPool.DisposeInstance(sender.gameObject);
	}
	
	#region Properties	
	public override AbstractWeapon.EWeapon Type
	{
		get
		{
			return AbstractWeapon.EWeapon.E_SHOTGUN;
		}
	}
	#endregion
	
	#endregion
	
	#region Upgrade
	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case EUpgradeType.E_WIDER_SHOT:
			// Copies the reference; later shots size the sphere and scale hit chance from the
			// upgraded settings.
			_wideShotConfiguration = _upgradedWideShotConfiguration;
			break;
		case EUpgradeType.E_PIERCING_BULLETS:
            _damage.ammoType = AmmoType.E_PIERCING;
			_piercing = true;
			break;
		case EUpgradeType.E_RELOAD_TIME_REDUCED:
			_magazine.ReloadTime = _upgradedReloadTime;
			break;
		case EUpgradeType.E_EXTRA_SHOTS:
			// Raises both the cumulative hit chance and the number of fallback shots.
			_numberOfExtraBullets = _upgradedNumberOfExtraBullets;
			break;
		default:
			ValbezoDebug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
			break;
		}
	}
	#endregion
	

	
	#region WideShotCalculus
	/// <summary>
	/// Radius grows linearly with distance; with start 5, max-range value 5 and range 50, a 30-unit
	/// shot gives 5 + 30·0.1 = 8.
	/// </summary>
	[System.Serializable]
	private class WideShotInfo
	{
		[SerializeField]
		private float _radiusAtStart = 5.0f;
		
		[SerializeField]
		private float _radiusAtMaxRange = 5.0f;
		
		/// <summary>
		/// Holds 10 until Start overwrites it from the range table.
		/// </summary>
		private float _maxRadiusDividedByMaxRange = 10.0f;
	
		[SerializeField]
		private float _hitProbabilityMultiplier = 1.0f;
		public float HitProbabilityMultiplier
		{
			get
			{
				return _hitProbabilityMultiplier;
			}
		}
		
		public void Start(RangeData.ERange eMaxRange)
		{
			_maxRadiusDividedByMaxRange = _radiusAtMaxRange / StaticGameData.ranges[(int)eMaxRange].RangeDistance;
		}
		
		public float Radius(float distance)
		{
			// At the full range distance this gives _radiusAtStart + _radiusAtMaxRange.
			return _radiusAtStart + distance * _maxRadiusDividedByMaxRange;
		}
	}	
	#endregion
}
