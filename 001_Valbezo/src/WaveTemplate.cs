/*
 * Asset holding a wave's spawn settings: character class, delay, unit count and rank size.
 */
using UnityEngine;

public class WaveTemplate : ScriptableObject {
    //character class to spawn
    public Character.ECharacterClass characterClass;

    public float timeBetween = 0.5f;
    public int totalNumberOfUnits = 10;
    public int numberOfCharInARank = 3;
}
