/*
 * A timed mine. Once wound up, it fires a callback when its time runs out or when its trigger area
 * detects anything after arming. _mineTimer doubles as the state: -1 means idle, WindUpMine sets
 * it to 0, and Update advances it on each unpaused frame. While the mine is counting, the emission
 * of the renderer's second material blinks at a rate taken from a curve over the elapsed-time
 * ratio. TriggerMine is the single exit: it stops the trigger, invokes the callback and resets the
 * timer.
 */
using UnityEngine;
using System;

public class Mine : MonoBehaviour
{
    [SerializeField]
    TriggersAreaDetection _mineTriggering;
    bool _waitForEnemyToTriggerMine = false;

    [SerializeField]
    Renderer _mineRenderer;
    Material _selfIlluMaterial;
    [SerializeField]
    Animation _animation;
    Action _triggeredMineCallback;

    [SerializeField]
    AnimationCurve _mineBlinkFrequencyCurve;

    float _mineTimerDuration = 10.0f;
    /// <summary>
    /// The exact value -1 is the idle marker. WindedUp, Update and UpdateMineBlink all compare
    /// against it.
    /// </summary>
    float _mineTimer = -1.0f;

    [SerializeField]
    float _selfIlluMin = 0.2f;
    [SerializeField]
    float _selfIlluMax = 1.0f;

    string _landAnimationName = "Landing";
    [SerializeField]
    float _mineBlinkFrequencyMin = 0.5f;
    [SerializeField]
    float _mineBlinkFrequencyMax = 0.5f;

    public bool WindedUp
    {
        get { return (_mineTimer != -1.0f); }
    }

    void InitMaterial()
    {
        // The renderer must have at least two materials; the emission value is written to index 1.
        _selfIlluMaterial = _mineRenderer.materials[1];
    }

    void Awake()
    {
        InitMaterial();
    }

    public void WindUpMine(float maxDuration, Action OnExplosion)
    {
        _triggeredMineCallback = OnExplosion;

        _mineTimerDuration = maxDuration;
        _mineTimer = 0f;

        _waitForEnemyToTriggerMine = false;
        if (_mineTriggering != null)
            _mineTriggering.StartTrigger((TriggersAreaDetection sender) => { _waitForEnemyToTriggerMine = true; });
    }

    public void PlayLandAnim()
    {
        if (_animation != null)
        {
            _animation.Play();
        }
    }

    void MineTriggerDetection()
    {
        if (!_waitForEnemyToTriggerMine)
        {
            return;
        }

        // Any detected object triggers the mine, whatever its kind.
        if (_mineTriggering.Detect().Length > 0)
        {
            TriggerMine();
        }
    }

    void TriggerMine()
    {
        if (_mineTriggering != null)
            _mineTriggering.StopTrigger();
        _waitForEnemyToTriggerMine = false;

        if (_triggeredMineCallback != null)
        {
            _triggeredMineCallback();
        }

        // The timer is reset last, so Update ignores this mine from the next frame on.
        _mineTimer = -1.0f;
    }

    void Update()
    {
        if (InGameScene.Paused || _mineTimer == -1.0f)
            return;

        // The timer runs first, so a timeout can trigger the mine before detection.
        // UpdateMineBlink then sees -1 and skips.
        UpdateMineTimer(Time.deltaTime);
        MineTriggerDetection();
        UpdateMineBlink();
    }

    void UpdateMineTimer(float deltaTime)
    {
        _mineTimer += deltaTime;
        if (_mineTimer > _mineTimerDuration)
        {
            TriggerMine();
        }
    }

    void SetMineLight(float ratio)
    {
        float selfIlluCoef = Mathf.Lerp(_selfIlluMin, _selfIlluMax, ratio);
        _selfIlluMaterial.SetFloat("_Emission", selfIlluCoef);
    }

    void UpdateMineBlink()
    {
        if (_mineTimer == -1.0f)
            return;

        // Diode blink
        float timeRatio = Mathf.Clamp01(_mineTimer / _mineTimerDuration);
        float blinkFrequency = Mathf.Lerp(_mineBlinkFrequencyMin, _mineBlinkFrequencyMax,
                                            _mineBlinkFrequencyCurve.Evaluate(timeRatio));
        // The cosine maps to the range 0 to 1. At frequency 0.5 the ratio is 0 at 0 s, 1 at 2 s
        // and 0 again at 4 s. The defaults set min and max to the same value, so the curve then
        // has no effect.
        float blinkRatio = -Mathf.Cos(blinkFrequency * _mineTimer * Mathf.PI) * 0.5f + 0.5f;

        SetMineLight(blinkRatio);
    }
}
