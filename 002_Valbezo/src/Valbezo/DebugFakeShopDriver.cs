/*
 * Simulates a store so the purchase UI can be tested without a real billing backend. Prices come
 * from a fixed table, or a random amount and currency for unknown names. Purchases and restores
 * answer through the given callbacks, either at once or after a random delay. Initialize reads the
 * build config variables that set the delay range and whether purchases report FAILED.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo
{
    /// <summary> Use to test the sellable UI </summary>
	public class DebugFakeShopDriver : ShopDriver
	{
		/// <summary>
		/// Declared before _displayPriceByInAppName, so static initialisation fills this array
		/// before InitDict reads it. Dictionary.Add in InitDict throws if a name appears twice.
		/// </summary>
		private static readonly KeyValuePair<string, string>[] _displayPrices = new KeyValuePair<string, string>[]{
            new KeyValuePair<string,string>("CoinPackVerySmall","0.99 $"),
            new KeyValuePair<string,string>("CoinPackSmall","4.99 $"),
            new KeyValuePair<string,string>("CoinPackMedium","9.99 $"),
            new KeyValuePair<string,string>("CoinPackBig","19.99 $"),
            new KeyValuePair<string,string>("CoinPackVeryBig","49.99 $"),
            new KeyValuePair<string,string>("NoAdvertisement","1.99 $"),
            new KeyValuePair<string,string>("UnlockEverything","24.99 $"),
            new KeyValuePair<string,string>("UnlockAllWeapons","5.99 $"),
            new KeyValuePair<string, string>("AllAirSupportX99", "9.99 $")
						                                             };

		private static Dictionary<string, string> _displayPriceByInAppName = InitDict(_displayPrices);

		private bool _asynchronousPurchase;
		/// <summary>
		/// Default delay range in seconds; InitAsyncConfiguration overwrites these when the config
		/// variable is present.
		/// </summary>
		private float _asynchronousPurchaseMinTime = 5.0f;
		private float _asynchronousPurchaseMaxTime = 10.0f;

		/// <summary>
		/// Sent with every purchase. Only InitFakeResult sets it, and only to FAILED; otherwise it
		/// keeps the enum's default value.
		/// </summary>
		private Shop.EPurchaseResult _resultToSend;

		public bool Initialize(Action<string> callBackOneItem)
		{
			InitAsyncConfiguration();
			InitFakeResult();
			return(true);
		}

        /// <summary>
        /// Always returns true. The result reaches the caller only through callBack, which waits a
        /// random time in [min, max] seconds when asynchronous mode is on.
        /// </summary>
        public bool BuyItem(string inAppName, Action<string, Shop.EPurchaseResult> callBack)
		{
			if(_asynchronousPurchase)
			{
				ValbezoPostMessage.PostMessage(UnityEngine.Random.Range(_asynchronousPurchaseMinTime,_asynchronousPurchaseMaxTime), delegate()
				{
					if(callBack != null)
					{
						callBack(inAppName,_resultToSend);
					}
				});
			}
			else if(callBack != null)
			{
                callBack(inAppName, _resultToSend);
			}

            return true;
		}

        public string GetItemPriceAsString(string inAppName)
		{
			if(_displayPriceByInAppName.ContainsKey(inAppName))
			{
				return(_displayPriceByInAppName[inAppName]);
			}

			else
			{
				// Random price from 0 to 1000 with two decimals: a random value of 0.12345 rounds
				// to 12345, which becomes 123.45.
				float number = Mathf.RoundToInt(UnityEngine.Random.value * 100000f);
				number *= 0.01f;
				string[] symbols = new string[]{"€","$","£","RON","CHF","¥"};
				// Picks one of the six symbols by rounding a value between 0 and 5.
				int symbolIndex = Mathf.RoundToInt(UnityEngine.Random.value * (symbols.Length - 1));
				string price = number + " " + symbols[symbolIndex];
				return(price);
			}
		}
        
		private static Dictionary<string, string> InitDict(KeyValuePair<string, string>[] displayPrices)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();

			foreach(var item in displayPrices)
			{
				dict.Add(item.Key, item.Value);
			}

			return(dict);

		}

        /// <summary>
        /// Always reports the single item "NoAds". In asynchronous mode the item callback waits at
        /// most max, while the finish callback waits max plus a random [min, max] delay, so it
        /// never comes earlier than the item callback.
        /// </summary>
        public void RestoreItems(Action<string> callBackOneItem, Action callBackFinished)
		{
			ValbezoDebug.Log("restoreItems");
			if(_asynchronousPurchase)
			{
				ValbezoPostMessage.PostMessage(UnityEngine.Random.Range(_asynchronousPurchaseMinTime,_asynchronousPurchaseMaxTime), delegate()
				{
					if(callBackOneItem != null)
					{
						callBackOneItem("NoAds");
					}
				});

                ValbezoPostMessage.PostMessage(_asynchronousPurchaseMaxTime + UnityEngine.Random.Range(_asynchronousPurchaseMinTime, _asynchronousPurchaseMaxTime), delegate()
				{
					if(callBackFinished != null)
					{
						callBackFinished();
					}
				});
			}
			else
			{
				if(callBackOneItem != null)
				{
					callBackOneItem("NoAds");
				}
                if(callBackFinished != null)
				{
					callBackFinished();
				}
			}
		}


        public bool CanRestoreItems { get { return true; } }

		/// <summary>
		/// Accepts "min-max" or a single number of seconds: "2-6" gives a random delay between 2
		/// and 6, and "3" gives exactly 3. A malformed value logs an error and keeps purchases
		/// synchronous.
		/// </summary>
		private void InitAsyncConfiguration()
		{
			if(PlatformBridge.Instance.ContainsBuildConfigVariable("valbezo.game.debug.fakeasynchronouspurchase"))
			{
				string variable = PlatformBridge.Instance.GetBuildConfigVariable("valbezo.game.debug.fakeasynchronouspurchase");

				if(variable.Contains("-"))
				{
					int dashIndex = variable.IndexOf('-');

                    if (float.TryParse(variable.Substring(0, dashIndex), out _asynchronousPurchaseMinTime) && float.TryParse(variable.Substring(dashIndex+1), out _asynchronousPurchaseMaxTime))
					{
						_asynchronousPurchase = true;
					}
					else
					{
						_asynchronousPurchase = false;
						ValbezoDebug.LogError("[DebugFakeShopDriver] valbezo.game.debug.fakeasynchronouspurchase build config variable is malformed : " + variable);
					}
				}
				else
				{
					if(float.TryParse(variable, out _asynchronousPurchaseMinTime))
					{
						_asynchronousPurchase = true;
						_asynchronousPurchaseMaxTime = _asynchronousPurchaseMinTime;
					}

					else
					{
						_asynchronousPurchase = false;
						ValbezoDebug.LogError("[DebugFakeShopDriver] valbezo.game.debug.fakeasynchronouspurchase build config variable is malformed : " + variable);
					}
				}
			}
			else
			{
				_asynchronousPurchase = false;
			}
		}


		private void InitFakeResult()
		{
			if(BuildConfigVariables.Instance.GetVariableAsBool("valbezo.game.debug.fakeresulterror"))
			{
				_resultToSend = Shop.EPurchaseResult.FAILED;
			}
		}
	}
}
