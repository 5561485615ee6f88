/*
 * What a camera that can be shaken offers; ShackableCameraController forwards to the one set as
 * its Driver.
 */
using UnityEngine;

public interface IShackableCameraController
{
	void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration);

	void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform t);

	AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration);

	AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform t);
}
