/*
 * Editable asset that stores a list of per-wave settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class WavePattern : ScriptableObject {
    public List<WaveConstructor> waveList = new List<WaveConstructor>();
}
