/*
 * On Awake, hands the serialized box collider to the building collision manager singleton.
 */
using UnityEngine;

public class BigBuilding : MonoBehaviour
{
	[SerializeField]
	private BoxCollider _buildingCollider = null;

	private void Awake()
	{
		BigBuildingCollisionManager.Instance.Register(_buildingCollider);
	}
}
