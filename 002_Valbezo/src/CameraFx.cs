/*
 * An effect applied to the camera's position: Update gives the displacement for this frame, and
 * the camera drops the effect once IsFinished.
 */
using UnityEngine;

public abstract class CameraFx
{
	public abstract Vector3 Update(float dt);

	public abstract bool IsFinished { get; }
}
