/*
 * A curve a projectile follows (PowerProjectileParabolic): InitForProjectile fits the curve between
 * a source and a destination, with shape arguments, and returns the start, hit and end abscissas
 * in x, y and z; GetPosition gives the world position at an abscissa.
 */
using UnityEngine;

public abstract class Abstract2DFunction : MonoBehaviour
{
	public abstract Vector3 InitForProjectile(Vector3 source, Vector3 dest, params float[] args);

	public abstract Vector3 GetPosition(float abscissa);
}
