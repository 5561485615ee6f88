/*
 * On the buy action, consumes every owned ArmorRepair item and then every ArmorRepairTuto item,
 * repairing the shield once for each, then reinitialises the price entry.
 */
using UnityEngine;

public class ArmorRepairSerializedPriceEntry : SerializedPriceEntry {

    protected override void ExtraBuyButtonClick()
    {
        while (Valbezo.Shop.Instance.GetGameItem("ArmorRepair").Use() == true)
        {
            ShieldManager.Instance.Repair();
        }
        while (Valbezo.Shop.Instance.GetGameItem("ArmorRepairTuto").Use() == true)
        {
            ShieldManager.Instance.Repair();
        }

        base.ReInit();
    }
}
