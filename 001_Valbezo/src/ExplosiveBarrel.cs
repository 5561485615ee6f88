/*
 * A barrel that can be hit; when it dies it explodes, damaging every Hittable the area detector
 * finds within _explosionRadius, then leaves a napalm zone that damages whatever the detector
 * finds on each tick. Awake creates the explosion effect, the detector and the napalm effect from
 * prefabs and parents them to the barrel. Control then passes through a chain of callbacks: death
 * starts the explosion detection, the end of the explosion effect starts the napalm timers, each
 * tick re-runs detection, the duration timer stops the napalm, and the end of the napalm effect
 * destroys the barrel. Both phases share one detector, so its radius is switched between them.
 */
using UnityEngine;

public class ExplosiveBarrel : Hittable
{
    [SerializeField]
    GameObject _barrel;

    [SerializeField]
    GameObject _explosionPrefab;
    SimpleFx _localExplosion;

    [SerializeField]
    GameObject _napalmPrefab;
    SimpleFx _localNapalm;

    [SerializeField]
    GameObject _areaDetectionPrefab;
    TriggersAreaDetection _localDetector;

    [SerializeField]
    DamageProperties _explosionDamage = new DamageProperties();
    [SerializeField]
    float _explosionRadius = 10.0f;

    [SerializeField]
    DamageProperties _napalmDamage = new DamageProperties();
    [SerializeField]
    float _napalmRadius = 10.0f;
    [SerializeField]
    float _napalmDuration = 10.0f;
    [SerializeField]
    float _napalmTickInterval = 0.5f;

    /// <summary>
    /// The duration timer limits the napalm phase. The loop timer calls NapalmTick every
    /// _napalmTickInterval seconds until NapalmEnd stops it, so with the defaults it ticks every
    /// 0.5 s for 10 s.
    /// </summary>
    GameplayTimer _napalmDurationTimer = new GameplayTimer();
    GameplayLoopTimer _napalmTickloopTimer = new GameplayLoopTimer();

    void Awake()
    {
        _localExplosion = ((GameObject)Instantiate(_explosionPrefab)).GetComponent<SimpleFx>();
        _localExplosion.transform.parent = this.transform;
        _localExplosion.transform.position = this.transform.position;
        _localExplosion.fXEndEvent += ExplosionFxHasEnded;
        _localExplosion.gameObject.SetActive(false);

        _localDetector = ((GameObject)Instantiate(_areaDetectionPrefab)).GetComponent<TriggersAreaDetection>();
        _localDetector.transform.parent = this.transform;
        _localDetector.transform.position = this.transform.position;

        _localNapalm = ((GameObject)Instantiate(_napalmPrefab)).GetComponent<SimpleFx>();
        _localNapalm.transform.parent = this.transform;
        _localNapalm.transform.position = this.transform.position;
        _localNapalm.fXEndEvent += NapalmFxHasEnded;
        _localNapalm.gameObject.SetActive(false);

        // Durations are copied from the serialized fields here, so changing those fields after
        // Awake has no effect. Stop keeps both timers idle until the explosion effect ends.
        _napalmTickloopTimer.TimerDuration = _napalmTickInterval;
        _napalmTickloopTimer.timerEndedEvent += NapalmTick;
        _napalmTickloopTimer.Stop();
        _napalmDurationTimer.TimerDuration = _napalmDuration;
        _napalmDurationTimer.timerEndedEvent += NapalmEnd;
        _napalmDurationTimer.Stop();
    }

    void Update()
    {
        // Timers only advance while the game is unpaused, so a pause freezes the napalm phase.
        if (!InGameScene.Paused)
        {
            _napalmDurationTimer.Update();
            _napalmTickloopTimer.Update();

        }
    }

    /// <summary>
    /// Hits that do not kill the barrel have no visible reaction.
    /// </summary>
    public override void SpecificHit(DamageProperties damage)
    {
    }

    public override void SpecificDeath(DamageProperties damage)
    {
        _barrel.SetActive(false);

        _localExplosion.gameObject.SetActive(true);
        _localExplosion.StartFx();

        // The detection sphere is centred 3 units above the barrel.
        _localDetector.transform.position = this.transform.position + 3 * Vector3.up;
        _localDetector.GetComponent<SphereCollider>().radius = _explosionRadius;
        _localDetector.StartTrigger(ExplosionDetectionDone);
    }

    void ExplosionDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in _localDetector.Detect())
        {
            hittable.Hit(_explosionDamage);
        }
        // The radius is switched here so that every later napalm tick uses the napalm radius on
        // the same detector.
        _localDetector.GetComponent<SphereCollider>().radius = _napalmRadius;
        _localDetector.StopTrigger();
    }

    void ExplosionFxHasEnded(GameObject localExplosionSender)
    {
        _localExplosion.gameObject.SetActive(false);

        // Napalm starts when the explosion effect ends, not at the moment of death.
        _napalmDurationTimer.StartTimer();
        _napalmTickloopTimer.StartTimer();

        _localNapalm.gameObject.SetActive(true);
        _localNapalm.StartFx();
    }

    void NapalmTick()
    {
        _localDetector.StartTrigger(NapalmDetectionDone);
    }

    void NapalmDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in _localDetector.Detect())
        {
            hittable.Hit(_napalmDamage);
        }
        _localDetector.StopTrigger();
    }

    void NapalmEnd()
    {
        _localNapalm.StopFx();
        // Only the loop timer is stopped. The napalm effect's end event then reaches
        // NapalmFxHasEnded.
        _napalmTickloopTimer.Stop();
    }

    void NapalmFxHasEnded(GameObject napalmFx)
    {
        // Destroying the barrel also removes the effect and detector objects that Awake parented
        // to it.
        Destroy(this.gameObject);
    }
}
