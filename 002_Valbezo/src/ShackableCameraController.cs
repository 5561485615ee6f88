/*
 * Static entry for camera shakes: effects ask here and the camera registered as Driver (the
 * in-game camera sets itself in Awake and clears itself on destroy) plays them. With no driver,
 * nothing shakes and the looping forms return null.
 */
using UnityEngine;

public static class ShackableCameraController
{
	private static IShackableCameraController _driver = null;

	public static IShackableCameraController Driver
	{
		get { return _driver; }
		set { _driver = value; }
	}

	public static void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
	{
		if(_driver != null)
		{
			_driver.AddAmortizedRandomShake(scale, frequency, duration, amortizement, startDuration);
		}
	}

	public static void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform t)
	{
		if(_driver != null)
		{
			_driver.AddAmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, t);
		}
	}

	public static AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
	{
		return _driver == null ? null : _driver.AddLoopingRandomShake(scale, frequency, duration, amortizement, startDuration);
	}

	public static AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform t)
	{
		return _driver == null ? null : _driver.AddLoopingRandomShake(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, t);
	}
}
