/*
 * The arc of a mortar shell: abscissa 0 is the source and 1 the destination (the hit), with a
 * parabola rising `apex height` above the straight line between them at mid-way. The first shape
 * argument, when given, replaces the serialized apex height. The end abscissa lies a little past
 * the hit, on the same curve, so the hit is always reported before the flight ends.
 */
using UnityEngine;

public class ParabolicFunction : Abstract2DFunction
{
	[SerializeField]
	private float _apexHeight = 40.0f;
	[SerializeField]
	private float _endAfterHit = 0.05f;

	private Vector3 _source = Vector3.zero;
	private Vector3 _dest = Vector3.zero;
	private float _currentApexHeight = 40.0f;

	public override Vector3 InitForProjectile(Vector3 source, Vector3 dest, params float[] args)
	{
		_source = source;
		_dest = dest;
		_currentApexHeight = (args != null && args.Length > 0) ? args[0] : _apexHeight;
		return new Vector3(0.0f, 1.0f, 1.0f + _endAfterHit);
	}

	public override Vector3 GetPosition(float abscissa)
	{
		Vector3 position = _source + (_dest - _source) * abscissa;
		position.y += 4.0f * _currentApexHeight * abscissa * (1.0f - abscissa);
		return position;
	}
}
