/*
 * Shows a daily gift popup. Direct gifts, meaning one air support item or a dollar amount, are
 * granted as soon as ShowPopup runs. A small or big lottery first shows a closed lottery and is
 * drawn when the button is pressed. ShowPopup reads two int arguments, the DailyGiftBFF value and
 * the EDropType value, and labels the button "Open" for lotteries. OnOpenClick draws a LotteryGift
 * from the matching LotteryProbablity weights with DetermineGift and grants it through
 * GiveLotteryGift, which saves user settings; the button then becomes OK and the next click closes
 * the popup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds seven integer weights, one per lottery prize. DetermineGift turns the index of each weight
/// into a LotteryGift, so the field order in GetPropabilities must match the LotteryGift enum
/// order.
/// </summary>
[System.Serializable]
public class LotteryProbablity
{
    public int supplies;
    public int fieldRepair;
    public int ammoRecovery;
    public int areaBombing;
    public int incendiaryBombing;
    public int dollar;
    public int wargoodie;

    /// <summary>
    /// Builds a new list on each call with weights at indexes 0 to 6: supplies, fieldRepair,
    /// ammoRecovery, areaBombing, incendiaryBombing, dollar, wargoodie.
    /// </summary>
    public List<int> GetPropabilities()
    {
        List<int> propabilities = new List<int>();
        propabilities.Add(supplies);
        propabilities.Add(fieldRepair);
        propabilities.Add(ammoRecovery);
        propabilities.Add(areaBombing);
        propabilities.Add(incendiaryBombing);
        propabilities.Add(dollar);
        propabilities.Add(wargoodie);
        return propabilities;
    }
}

public class PopupLotteryBFF : AbstractValbezoPopup
{
    /// <summary>
    /// Weights used by OnOpenClick for the small and big lottery draws.
    /// </summary>
    public LotteryProbablity smallLotteryProbability;
    public LotteryProbablity bigLotteryProbability;

    public UILabel description = null;
    public UILabel title = null;

    public UILabel buttonLabel = null;

    public UISprite dollars = null;

    public UISprite airSupportSuppliesSprite = null;
    public UISprite airSupportAmmoSprite = null;
    public UISprite airSupportExplosiveSprite = null;
    public UISprite airSupportBurningSprite = null;
    public UISprite airSupportHealthSprite = null;

    public UISprite bigLottery = null;
    public UISprite smallLottery = null;
    public UISprite warGoodie = null;

    /// <summary>
    /// Indexed by the collection index passed to WarGoodyHasBeenEarned, so it needs one popup per
    /// war goody collection.
    /// </summary>
    [SerializeField]
    private AbstractValbezoPopup[] _warGoodiesPopup = new AbstractValbezoPopup[0];

    /// <summary>
    /// Kept from ShowPopup so that OnOpenClick knows which lottery weights to draw from.
    /// </summary>
    private DailyGiftItemBFF.DailyGiftBFF _dailyGift;

    private AirSupportManager.EDropType _airSupportGift;

    private string _dailyGiftName = null;

    private bool _isALottery = false;

    /// <summary>
    /// Values 0 to 6 line up with the list order from GetPropabilities, and wargoodie must stay
    /// last for DetermineGift's exclusion to work.
    /// </summary>
    private enum LotteryGift
    {
        E_AIRSUPPORT_SUPPLIES = 0,
        E_AIRSUPPORT_FIELDREPAIR,
        E_AIRSUPPORT_AMMO,
        E_AIRSUPPORT_AREABOMBING,
        E_AIRSUPPORT_INCENDIARYBOMBING,
        E_DOLLARS,
        E_WARGOODIE
    }

    public string DailyGiftName
    {
        get { return _dailyGiftName; }
        set { _dailyGiftName = value; }
    }

    public override void ShowPopup(object[] args)
    {
        // Shifts the popup 5 units along negative local z from its current position on each show.
        transform.localPosition -= new Vector3(0.0f,0.0f,5.0f);

        dollars.enabled = false;

        airSupportSuppliesSprite.enabled = false;
        airSupportAmmoSprite.enabled = false;
        airSupportExplosiveSprite.enabled = false;
        airSupportBurningSprite.enabled = false;
        airSupportHealthSprite.enabled = false;

        smallLottery.enabled = false;
        bigLottery.enabled = false;
        warGoodie.enabled = false;

        // Both arguments must be boxed ints, because an unboxing cast from any other type throws.
        int dailyGift = (int)args[0];
        int airSupportGift = (int)args[1];
       
        _dailyGift = (DailyGiftItemBFF.DailyGiftBFF)dailyGift;
        _airSupportGift = (AirSupportManager.EDropType)airSupportGift;

        // Only the two lottery types wait for a click; every other gift is granted inside this
        // switch.
        _isALottery = _dailyGift == DailyGiftItemBFF.DailyGiftBFF.E_SMALL_LOTTERY || _dailyGift == DailyGiftItemBFF.DailyGiftBFF.E_BIG_LOTTERY;
        buttonLabel.text = _isALottery ? Valbezo.ValbezoLocManager.GetLocalisation("Menu_Open") : Valbezo.ValbezoLocManager.GetLocalisation("Menu_Ok");

        switch (_dailyGift)
        {

            case DailyGiftItemBFF.DailyGiftBFF.E_AIR_SUPPORT:
                // An unlisted drop type leaves the title and description unchanged and grants
                // nothing.
                switch (_airSupportGift)
                {
                    case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE:
                        description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAreaBombing + "_Desc");
                        title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAreaBombing + "_Title");
                        airSupportExplosiveSprite.enabled = true;
                        Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportAreaBombing).Give(1);
                        break;

                    case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM:
                        description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportIncendiaryBombing + "_Desc");
                        title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportIncendiaryBombing + "_Title");
                        airSupportBurningSprite.enabled = true;
                        Valbezo.Shop.Instance.GetShopItem(StaticGameData.airSupportIncendiaryBombing).Give(1);
                        break;

                    case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO:
                        description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAmmoRecovery + "_Desc");
                        title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAmmoRecovery + "_Title");
                        airSupportAmmoSprite.enabled = true;
                        Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportAmmoRecovery).Give(1);
                        break;

                    case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH:
                        description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportFieldRepair + "_Desc");
                        title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportFieldRepair + "_Title");
                        airSupportHealthSprite.enabled = true;
                        Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).Give(1);
                        break;

                    case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL:
                        description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportSupplies + "_Desc");
                        title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportSupplies + "_Title");
                        airSupportSuppliesSprite.enabled = true;
                        Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportSupplies).Give(1);
                        break;
                }
                break;

            case DailyGiftItemBFF.DailyGiftBFF.E_DOLLARS:
                title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.dollars + "Name");
                dollars.enabled = true;
                // Random.Range with ints excludes the upper bound, so the dice roll runs from 1 to
                // the dice value. For example, with dice 6, constant 100 and step 50, the reward
                // is between 150 and 400 dollars.
                int randomDice = Random.Range(0, StaticGameData.formulaDiceForLotteryDollarReward) + 1;
                int dollarAmount = StaticGameData.formulaConstantForLotteryDollarReward + randomDice * StaticGameData.formulaStepForLotteryDollarReward;
                Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(dollarAmount);
                description.text = Valbezo.ValbezoLocManager.GetLocalisation("Gift_Coins").Replace("@Number@", dollarAmount.ToString());
                
                break;

            case DailyGiftItemBFF.DailyGiftBFF.E_SMALL_LOTTERY:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.smallLottery + "Desc");
                title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.smallLottery + "Name");
                smallLottery.enabled = true;
                break;

            case DailyGiftItemBFF.DailyGiftBFF.E_BIG_LOTTERY:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.bigLottery + "Desc");
                title.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.bigLottery + "Name");
                bigLottery.enabled = true;
                break;
        }
    }
   
    /// <summary>
    /// Without a shop, nothing is revealed, granted or saved; the lottery sprite is already hidden
    /// by OnOpenClick.
    /// </summary>
    private void GiveLotteryGift(LotteryGift lotteryGift)
    {
        if (Valbezo.Shop.Instance == null)
        {
            return;
        }

        switch (lotteryGift)
        {
            case LotteryGift.E_AIRSUPPORT_AMMO:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAmmoRecovery + "_Desc");
                airSupportAmmoSprite.enabled = true;
                Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportAmmoRecovery).Give(1);
                break;

            case LotteryGift.E_AIRSUPPORT_AREABOMBING:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAreaBombing + "_Desc");
                airSupportExplosiveSprite.enabled = true;
                Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportAreaBombing).Give(1);
                break;

            case LotteryGift.E_AIRSUPPORT_FIELDREPAIR:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportFieldRepair + "_Desc");
                airSupportHealthSprite.enabled = true;
                Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportFieldRepair).Give(1);
                break;

            case LotteryGift.E_AIRSUPPORT_INCENDIARYBOMBING:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportIncendiaryBombing + "_Desc");
                airSupportBurningSprite.enabled = true;
                Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportIncendiaryBombing).Give(1);
                break;

            case LotteryGift.E_AIRSUPPORT_SUPPLIES:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.airSupportSupplies + "_Desc");
                airSupportSuppliesSprite.enabled = true;
                Valbezo.Shop.Instance.GetGameItem(StaticGameData.airSupportSupplies).Give(1);
                break;

            case LotteryGift.E_DOLLARS:
                dollars.enabled = true;
                int randomDice = Random.Range(0, StaticGameData.formulaDiceForLotteryDollarReward) + 1;
                int dollarAmount = StaticGameData.formulaConstantForLotteryDollarReward + randomDice * StaticGameData.formulaStepForLotteryDollarReward;
                description.text =  Valbezo.ValbezoLocManager.GetLocalisation("Gift_Coins").Replace("@Number@", dollarAmount.ToString());
                Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(dollarAmount);
                break;

            case LotteryGift.E_WARGOODIE:
                description.text = Valbezo.ValbezoLocManager.GetLocalisation(StaticGameData.warGoodie + "Desc");
                warGoodie.enabled = true;
                // Subscribed only for the duration of GiveAWarGoody, so the handler reacts only to
                // an event raised during this grant.
                WarGoodiesManager.WarGoodyHasBeenEarned += WarGoodyHasBeenEarned;
                WarGoodiesManager.Instance.GiveAWarGoody();
                WarGoodiesManager.WarGoodyHasBeenEarned -= WarGoodyHasBeenEarned;
                break;
        }

        // Saves settings after every lottery prize so that the grant is stored.
        Valbezo.UserSettingsSystem.Instance.Save();
    }

    private void WarGoodyHasBeenEarned(int collectionIndex, int warGoodyIndex)
    {
        // Sends the collection and goody indexes as strings, a null third entry, and the callback
        // name "OnWarGoodyPopupOkClick".
        string[] popupArgs = { collectionIndex.ToString(), warGoodyIndex.ToString(), null, "OnWarGoodyPopupOkClick" };
        // The collection index selects the popup, so an index beyond _warGoodiesPopup's length
        // throws.
        NotificationsManager.AskForPopup(_warGoodiesPopup[collectionIndex], popupArgs, false);
    }

    /// <summary>
    /// Weighted draw. It picks a random value below the total weight and returns the first prize
    /// whose running total exceeds it. For example, with weights 30,20,15,10,10,10,5 the running
    /// totals are 30,50,65,75,85,95,100, and a roll of 62 gives index 2, ammo. If all war goodies
    /// are collected, the total drops to 95, so a roll is at most 94 and can never land in the war
    /// goody band.
    /// </summary>
    private LotteryGift DetermineGift(LotteryProbablity lotteryProbability)
    {
        List<int> propabilities = lotteryProbability.GetPropabilities();
        int sum = 0;
        for (int i = 0; i < propabilities.Count; i++)
        {
            sum += propabilities[i];
        }
        // A total other than 100 only logs; the draw still works on the actual total.
        if (sum != 100)
        {
            ValbezoDebug.Log("[LotteryGift] Sum should 100.");
        }

        if (WarGoodiesManager.Instance.AllWarGoodiesHaveBeenCollected)
        {
            sum -= lotteryProbability.wargoodie;
        }

        // Random.Range with ints excludes the maximum, so the roll runs from 0 to sum - 1.
        int random = Random.Range(0, sum);
        int current = 0;
        for (int i = 0; i < propabilities.Count; i++)
        {
            current += propabilities[i];
            if (random < current)
            {
                return (LotteryGift)i;
            }
        }
        return (LotteryGift)propabilities[propabilities.Count - 1];
    }

    /// <summary>
    /// The first click on a lottery draws and reveals the prize, and clearing _isALottery makes the
    /// next click close. For direct gifts the first click closes.
    /// </summary>
    private void OnOpenClick()
    {
        if (_isALottery == true)
        {
            if (_dailyGift == DailyGiftItemBFF.DailyGiftBFF.E_SMALL_LOTTERY)
            {
                smallLottery.enabled = false;
                GiveLotteryGift(DetermineGift(smallLotteryProbability));
            }
            else
            {
                bigLottery.enabled = false;
                GiveLotteryGift(DetermineGift(bigLotteryProbability));
            }
            
            _isALottery = false;
            buttonLabel.text = Valbezo.ValbezoLocManager.GetLocalisation("Menu_Ok");
        }
        else
        {
            OnFinish();
        }
    }

    /// <summary>
    /// Back behaves like the button, so for a lottery the first back also draws the prize.
    /// </summary>
    public override void OnBackActionCalled()
    {
        OnOpenClick();        
    }
}
