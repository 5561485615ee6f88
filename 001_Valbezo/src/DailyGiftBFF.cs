/*
 * Shows a five-day daily gift calendar. DailyGiftBFF saves a start date, turns the whole days
 * elapsed since then into an index 0 to 4, marks earlier days claimed or missed, initialises all
 * five DailyGiftItemBFF entries and highlights today's. Each item keeps three saved integers under
 * its dailyGiftName: the rolled gift type, the air support drop type, and a "Given" state of -1
 * pending, 0 missed or 1 claimed. Gifts come from weighted random rolls over inspector weights,
 * and accepting hands today's stored gift to the lottery popup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

[Serializable]
public class AirSupportDailyGiftProbablity
{
	public int supplies;
	public int fieldRepair;
	public int ammoRecovery;
	public int areaBombing;
	public int incendiaryBombing;
	
	/// <summary>
	/// DetermineAirSupportGift casts the list position straight to EDropType, so this order must
	/// match that enum's numeric values.
	/// </summary>
	public List<int> GetPropabilities()
	{
		List<int> returnValue = new List<int> ();
		returnValue.Add(supplies);
		returnValue.Add(fieldRepair);
		returnValue.Add(ammoRecovery);
		returnValue.Add(areaBombing);
		returnValue.Add(incendiaryBombing);

		return returnValue;
	}
}

[Serializable]
public class DailyGiftProbability
{
	public int smallLottery;
	public int bigLottery;
	public int dollars;
	public int airSupport;
	
	/// <summary>
	/// Order must match DailyGiftBFF, since DetermineGift casts the list position to it.
	/// </summary>
	public List<int> GetPropabilities()
	{
		List<int> returnValue = new List<int> ();
		returnValue.Add(smallLottery);
		returnValue.Add(bigLottery);
		returnValue.Add(dollars);
		returnValue.Add(airSupport);
		
		return returnValue;
	}
}

public class DailyGiftItemBFF : MonoBehaviour
{
	public enum DailyGiftBFF : int {E_SMALL_LOTTERY, E_BIG_LOTTERY, E_DOLLARS, E_AIR_SUPPORT};

	public string dailyGiftName;
	public DailyGiftProbability dailyGiftPercentage;
	public AirSupportDailyGiftProbablity airSupportPercentage;
	
	public UISprite background;
	public UILabel giftName;
	public UISprite checkSprite;
	public UISprite crossSprite;
	public UISprite smallLotterySprite;
	public UISprite bigLotterySprite;
	public UISprite dollars;
	public UISprite airSupportSuppliesSprite;
	public UISprite airSupportAmmoSprite;
	public UISprite airSupportExplosiveSprite;
	public UISprite airSupportBurningSprite;
	public UISprite airSupportHealthSprite;
	
	private DailyGiftBFF _dailyGift;
	private AirSupportManager.EDropType _airSupportGift;
	
	void Start ()
	{
	}

	/// <summary>
	/// Restores the saved gift only when both gift keys exist; if either is missing, InitNewGift
	/// rolls and saves both again. A missing "Given" state shows as pending.
	/// </summary>
	public void Init()
	{
		checkSprite.enabled = false;
		crossSprite.enabled = false;
		smallLotterySprite.enabled = false;
		bigLotterySprite.enabled = false;
		dollars.enabled = false;
		airSupportSuppliesSprite.enabled = false;
		airSupportAmmoSprite.enabled = false;
		airSupportExplosiveSprite.enabled = false;
		airSupportBurningSprite.enabled = false;
		airSupportHealthSprite.enabled = false;

		int dailyGiftTemp;
		int airSupportTemp;
		int checkTemp;
		
		bool bGiftExist = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, this.dailyGiftName, out dailyGiftTemp);
		bool bAirSupportExit = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, this.dailyGiftName + "AirSupport", out airSupportTemp);
		bool bCheckExist = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, this.dailyGiftName + "Given", out checkTemp);
		
		if (bGiftExist && bAirSupportExit)
		{
			_dailyGift = (DailyGiftBFF) dailyGiftTemp;
			_airSupportGift = (AirSupportManager.EDropType)airSupportTemp;
			DisplayGift(_dailyGift);
		}
		else
		{
			InitNewGift();
		}
		
		if (bCheckExist)
		{
			SetChecked(checkTemp);
		}
		else
		{
			SetChecked(-1);
		}
	}
	
	/// <summary>
	/// Any stored state other than 1, including pending or missing, becomes 0 and is saved, so an
	/// unclaimed past day shows a cross from then on.
	/// </summary>
	public void UpdatePreviousDay()
	{
		int checkTemp;
		if(!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, this.dailyGiftName + "Given", out checkTemp))
		{
			checkTemp = 0;
		}
		if(checkTemp != 1)
		{
			checkTemp = 0;
		}
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, this.dailyGiftName + "Given", checkTemp);	
		SetChecked(checkTemp);
	}
	
	/// <summary>
	/// Only a stored 1 counts as claimed; a missing key is first written as -1.
	/// </summary>
	public bool AlreadyCameThatDay()
	{
		int checkTemp;
		if(!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, this.dailyGiftName + "Given", out checkTemp))
		{
			checkTemp = -1;
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, this.dailyGiftName + "Given", checkTemp);
			return false;
		}
		if(checkTemp == 1)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Rolls and saves a fresh gift and air support drop and resets the day to pending; both rolls
	/// happen even when the gift is not air support.
	/// </summary>
	public void InitNewGift()
	{
		checkSprite.enabled = false;
		crossSprite.enabled = false;
		smallLotterySprite.enabled = false;
		bigLotterySprite.enabled = false;
		dollars.enabled = false;
		airSupportSuppliesSprite.enabled = false;
		airSupportAmmoSprite.enabled = false;
		airSupportExplosiveSprite.enabled = false;
		airSupportBurningSprite.enabled = false;
		airSupportHealthSprite.enabled = false;

		_dailyGift = DetermineGift();
		_airSupportGift = DetermineAirSupportGift();
		
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, this.dailyGiftName, (int) _dailyGift);
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, this.dailyGiftName + "AirSupport", (int)_airSupportGift);
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, this.dailyGiftName + "Given", -1);

		DisplayGift(_dailyGift);
	}
	
	/// <summary>
	/// 0 shows the cross, -1 neither mark, any other value the check.
	/// </summary>
	public void SetChecked(int check)
	{
		if(check == 0)
		{
			checkSprite.enabled = false;
			crossSprite.enabled = true;
		}
		else if(check == -1)
		{
			checkSprite.enabled = false;
			crossSprite.enabled = false;
		}
		else
		{
			checkSprite.enabled = true;
			crossSprite.enabled = false;
		}
	}
	
	/// <summary>
	/// Sums the weights, draws an int in [0, sum) and returns the first index whose running total
	/// exceeds the draw: with weights 40, 20, 20, 10, 10 and a draw of 65, totals go 40, 60, 80,
	/// giving index 2. A sum other than 100 is only logged; the draw uses the real sum, so weights
	/// act relative to each other.
	/// </summary>
	AirSupportManager.EDropType DetermineAirSupportGift()
	{
		List< int > airSupportPerc = airSupportPercentage.GetPropabilities();
		int sum = 0;
		for(int i = 0; i < airSupportPerc.Count; i++)
		{
			sum += airSupportPerc[i];
		}
		if(sum != 100)
		{
			ValbezoDebug.Log("[DailyGift] Sum should be 100.");
		}
		
		int randomGift = UnityEngine.Random.Range(0, sum);
		
		int checker = 0;
		for(int i = 0; i < airSupportPerc.Count; i++)
		{
			checker += airSupportPerc[i];
			if(randomGift < checker)
			{
				AirSupportManager.EDropType d = (AirSupportManager.EDropType)i;
				return d;
			}
		}	
		
		return (AirSupportManager.EDropType) airSupportPerc[airSupportPerc.Count - 1];
	}
	
	/// <summary>
	/// Enables the sprite matching the gift and sets its localized name; for air support both come
	/// from _airSupportGift, which must be set before this call.
	/// </summary>
	void DisplayGift(DailyGiftBFF dailygift)
	{
		switch(dailygift)
		{
		case DailyGiftBFF.E_SMALL_LOTTERY:
			giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.smallLottery + "Name");
			smallLotterySprite.enabled = true;
			break;
		case DailyGiftBFF.E_BIG_LOTTERY:
			giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.bigLottery + "Name");
			bigLotterySprite.enabled = true;
			break;
		case DailyGiftBFF.E_DOLLARS:
			giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.dollars + "Name");
			dollars.enabled = true;
			break;
		case DailyGiftBFF.E_AIR_SUPPORT:
			switch (_airSupportGift) 
			{
			case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE:
				giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAreaBombing + "_Title");
				airSupportExplosiveSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM:
				giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.airSupportIncendiaryBombing + "_Title");
				airSupportBurningSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO:
				giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.airSupportAmmoRecovery + "_Title");
				airSupportAmmoSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH:
				giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.airSupportFieldRepair + "_Title");
				airSupportHealthSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL:
				giftName.text = ValbezoLocManager.GetLocalisation(StaticGameData.airSupportSupplies + "_Title");
				airSupportSuppliesSprite.enabled = true;
				break;
			default:
				break;
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Same weighted roll over the daily gift weights: with 50, 10, 30, 10 and a draw of 55, totals
	/// go 50, 60, giving E_BIG_LOTTERY.
	/// </summary>
	DailyGiftBFF DetermineGift()
	{
		List< int > dailyGiftPerc = dailyGiftPercentage.GetPropabilities();
		int sum = 0;
		for(int i = 0; i < dailyGiftPerc.Count; i++)
		{
			sum += dailyGiftPerc[i];
		}
		
		if(sum != 100)
		{
			ValbezoDebug.Log("[DailyGift] Sum should 100.");
		}		
		
		int randomGift = UnityEngine.Random.Range(0, sum);
		
		int checker = 0;
		for(int i = 0; i < dailyGiftPerc.Count; i++)
		{
			checker += dailyGiftPerc[i];
			if(randomGift < checker)
			{
				DailyGiftBFF d = (DailyGiftBFF)i;
				return d;
			}
		}	

		return (DailyGiftBFF) dailyGiftPerc[dailyGiftPerc.Count -1];
	}
}






public class DailyGiftBFF : AbstractValbezoPopup
{
	public DailyGiftItemBFF day1;
	public DailyGiftItemBFF day2;
	public DailyGiftItemBFF day3;
	public DailyGiftItemBFF day4;
	public DailyGiftItemBFF day5;
	
	public LotteryGiftNameLocKey lotteryGiftNameLocKey;
	public PopupLotteryBFF popupLottery;

	/// <summary>
	/// Key prefix of today's item, set by ShowPopup and read by OnAcceptClick, so accepting must
	/// follow a ShowPopup.
	/// </summary>
	private string _today = string.Empty;
	
	/// <summary>
	/// The start date is saved as DateTime.ToBinary text, created as now on first call. Returns
	/// whole 24-hour periods since then, not calendar days: a start 3 days 5 hours ago gives 3.
	/// Returns -1 when the text cannot be parsed or conversion throws; a clock set behind the start
	/// also gives a negative value.
	/// </summary>
	public int getDeltaDays()
	{
		string sDayStart;
		bool exists = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, "DailyGiftStartDate", out sDayStart);
		if (!exists)
		{
			sDayStart = DateTime.Now.ToBinary().ToString();
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, "DailyGiftStartDate", sDayStart);
		}

		int daysspan = -1;
		try
		{
			long timeInterval;
			if (long.TryParse(sDayStart, out timeInterval))
			{
				DateTime dayStart = DateTime.FromBinary(timeInterval);
				TimeSpan span = DateTime.Now.Subtract (dayStart);
				daysspan = span.Days;
			}
			else
			{
				ValbezoDebug.LogError("DailyGift. Could not parse stored daily gift start date");
			}
		}
		catch(Exception e)
		{
			ValbezoDebug.LogError("An exception has occurred: " + e.ToString());
			daysspan = -1;
		}

		return daysspan;
	}
	
	/// <summary>
	/// Spans 0 to 4 ask the matching item; any other span, including -1, answers false.
	/// </summary>
	public bool AlreadyCameThatDay()
	{
		int daysspan = getDeltaDays();
		
		switch(daysspan)
		{
		case 0:
			return day1.AlreadyCameThatDay();
		case 1:
			return day2.AlreadyCameThatDay();
		case 2:
			return day3.AlreadyCameThatDay();
		case 3:
			return day4.AlreadyCameThatDay();
		case 4:
			return day5.AlreadyCameThatDay();
		default:
			return false;
		}
		
	}

	public override void ShowPopup(object[] args)
	{
		transform.localPosition -= new Vector3(0, 0, 5);
		bool incorrectEntry = false;
		int daysspan = getDeltaDays();
		if (daysspan < 0)
		{
			incorrectEntry = true;
		}
		
		DailyGiftItemBFF dayToday = null;
		
		// A span of five or more, or an unreadable one, starts a new cycle: all five days get
		// fresh pending gifts and the start date resets to now, so the switch always sees 0 to 4
		// and dayToday is always set.
		if(daysspan >= 5 || incorrectEntry)
		{
			day1.InitNewGift();
			day2.InitNewGift();
			day3.InitNewGift();
			day4.InitNewGift();
			day5.InitNewGift();
			daysspan = 0;
			// Reset the date to now
			string sDayStart = DateTime.Now.ToBinary().ToString();
			ValbezoDebug.LogWarning("[DailyGift] Saving now date : " + sDayStart);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, "DailyGiftStartDate", sDayStart);

		}
		// Earlier days go through UpdatePreviousDay before any Init so the items display the
		// updated state; at span 2, days 1 and 2 become missed unless claimed.
		switch(daysspan)
		{
		case 0:
			dayToday = day1;
			day2.Init();
			day3.Init();
			day4.Init();
			day5.Init();
			day1.Init();
			break;
		case 1:
			day1.UpdatePreviousDay();
			dayToday = day2;
			day1.Init();
			day3.Init();
			day4.Init();
			day5.Init();
			day2.Init();
			break;
		case 2:
			day1.UpdatePreviousDay();
			day2.UpdatePreviousDay();
			dayToday = day3;
			day1.Init();
			day2.Init();
			day4.Init();
			day5.Init();
			day3.Init();
			break;
		case 3:
			day1.UpdatePreviousDay();
			day2.UpdatePreviousDay();
			day3.UpdatePreviousDay();
			dayToday = day4;
			day1.Init();
			day2.Init();
			day3.Init();
			day5.Init();
			day4.Init();
			break;
		case 4:
			day1.UpdatePreviousDay();
			day2.UpdatePreviousDay();
			day3.UpdatePreviousDay();
			day4.UpdatePreviousDay();
			dayToday = day5;
			day1.Init();
			day2.Init();
			day3.Init();
			day4.Init();
			day5.Init();
			break;
		default:
			break;
		}
		
		_today = dayToday.dailyGiftName;
		// Today's tile gets the highlight sprite, a 285 by 356 size, and its panel depth raised by
		// 2 on each call.
		dayToday.background.spriteName = "MainMenu_DailyBonus_Today";
		dayToday.background.width = 285;
		dayToday.background.height = 356;
		if(dayToday.GetComponent<UIPanel>() != null)
		{
			dayToday.GetComponent<UIPanel>().depth = dayToday.GetComponent<UIPanel>().depth + 2;	
		}
	}
	
	/// <summary>
	/// If either saved key for today is missing, the gift index falls back to 0, the small lottery.
	/// Given is saved as 1 before the lottery popup opens, so AlreadyCameThatDay then reports today
	/// as claimed.
	/// </summary>
	void OnAcceptClick()
	{
		int tempSprite;
		int tempAirSprite;
		bool exists = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, _today, out tempSprite);
		bool existsAir = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Main, _today + "AirSupport", out tempAirSprite);
		if(!exists || !existsAir)
		{
			tempSprite = 0; 	
		}
		
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Main, _today + "Given", 1);
			
		// The lottery popup receives the gift index and the air support drop type as boxed ints.
		object[] args = {tempSprite, tempAirSprite};
	
		NotificationsManager.AskForPopup(popupLottery, args);

		OnFinish();
	}

	/// <summary>
	/// Back counts as accepting, so closing the popup still claims today's gift.
	/// </summary>
	public override void OnBackActionCalled ()
	{
		OnAcceptClick();
	}
}
