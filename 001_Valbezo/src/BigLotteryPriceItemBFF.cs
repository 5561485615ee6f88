/*
 * On the buy action, consumes every owned BigLottery item and queues one lottery popup for each,
 * passing the arguments 1 and 0.
 */
using ValbezoDispatcher;
using UnityEngine;

public class BigLotteryPriceItemBFF:SerializedPriceEntry
{
    [SerializeField]
    private AbstractValbezoPopup popupLottery;

    protected override void ExtraBuyButtonClick()
    {
        Valbezo.GameItem bigLottery = Valbezo.Shop.Instance.GetGameItem("BigLottery");

        while (bigLottery.Use() == true)
        {
            object[] args = { 1, 0 };
            NotificationsManager.AskForPopup(popupLottery, (PopupArguments)args, false);
        }
    }
}
