/*
 * Serializable pairing of an audio clip with its volume multiplier, default 1.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AudioParam
{
    public float volumeModifier = 1;
}

[System.Serializable]
public class AudioConfiguration
{
    public AudioClip audioClip;
    public AudioParam audioParam;
}
