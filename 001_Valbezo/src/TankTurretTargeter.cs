/*
 * Each unpaused frame, turns the turret to face the Bunker on the horizontal plane. The extra
 * inverse rotation makes the turret's local Y axis, not Z, point at the Bunker, with local Z
 * pointing up.
 */
using UnityEngine;

public class TankTurretTargeter : MonoBehaviour
{
    [SerializeField]
    private GameObject _turret = null;
	
	// Update is called once per frame
    void LateUpdate()
    {
        if (!InGameScene.Paused && _turret != null)
        {
            var vToBunker = Bunker.Instance.transform.position - transform.position;
            vToBunker.y = 0f;
            Quaternion qTurret = Quaternion.LookRotation(vToBunker, Vector3.up) * Quaternion.Inverse(Quaternion.LookRotation(Vector3.up, Vector3.forward));
            _turret.transform.rotation = qTurret;
        }
	}
}
