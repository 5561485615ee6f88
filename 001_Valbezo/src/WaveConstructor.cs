/*
 * Serializable settings for one wave: the template to spawn, loot overrides, and the next-wave
 * condition and timer.
 */
using UnityEngine;

[System.Serializable]
public class WaveConstructor {
    public WaveTemplate template;
    public Wave.ELootOverrideType OverrideLootMethod;
    public CratePattern OverridenLootPattern = null;
    public float OverridenLootChance;
    public Wave.ENextWaveCondition nextWaveCondition;
    public float waveTimer;
}
