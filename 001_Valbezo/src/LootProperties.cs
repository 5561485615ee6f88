/*
 * Serializable pairing of a crate pattern with a loot chance percentage. The parameterless
 * constructor leaves both at their defaults.
 */
using UnityEngine;
using MFComponents;
using System;

[System.Serializable]
public class LootProperties {  
    #region INSPECTOR_VALUES
    public CratePattern cratePattern;
    public float lootChancePercentage;
    #endregion

    public LootProperties (CratePattern cratePattern, float lootChancePercentage) {
        this.cratePattern = cratePattern;
        this.lootChancePercentage = lootChancePercentage;
    }

    public LootProperties() {}
}
