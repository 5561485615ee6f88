/*
 * A destination zone where enemies stop and shoot at the bunker. It registers with the
 * WaveManager so that spawn points send enemies to it; an enemy that reaches it takes a free
 * spot and is covered (half damage) when the zone has cover objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShootZone : DestinationZone
{
	public IEnumerable<CoverFeedback> CoverFeedbacks
	{
		get
		{
			if (CoverFeedbackManager.Instance == null)
			{
				return new CoverFeedback[0];
			}
			return CoverFeedbackManager.Instance.CoverFeedbacksOf(this);
		}
	}

	public bool HasCover
	{
		get { return CoverFeedbacks.Any(); }
	}

	public override Vector3 CharacterEntersTheDestinationZone(GameObject character)
	{
		if (_availableShootSpots.Count > 0)
		{
			Character characterComponent = character.GetComponent<Character>();
			characterComponent.Covered = HasCover;

			_reservedPosition--;
			return BlockAnEmptyPosition(character);
		}

		ValbezoDebug.LogError("[ShootZone] There is no available position in the shoot zone " + name + "!");
		return transform.position;
	}

	protected override void ExtraStart()
	{
		WaveManager wave = WaveManager.Instance;

		if (wave != null)
		{
			wave.registerADestinationZone(this);
		}
	}
}
