/*
 * Builds the paged offers menu from shop entries tagged "AppearInOffersMenu". onSwitchMiddle logs
 * entry, hides the bottom banner, removes unavailable offers, orders the rest by the tag's integer
 * value and lays out one PromoItem per offer side by side, with an extra restore-purchases page
 * when restores are possible. It then rewires the scroll view and page dots to the new pages.
 * onSwitchStartExit logs whether a purchase happened, which OnPurchaseHasBeenMadeWithinMenu
 * records, and destroys the pages.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

public class PromoMenuScreen : MonoBehaviour
{
	[SerializeField]private UIGrid       _gridPannel;
	[SerializeField]private PromoItem    _promoItemPrefab;
	[SerializeField]private GameObject   _restorePurchasePrefab;
	
	/// <summary>
	/// Horizontal step between pages in local units; page i sits at i * 1300 by default.
	/// </summary>
	[SerializeField]private float        _promoItemLength = 1300;

	private bool _purchasedMade = false;

	/// <summary>
	/// Uses the same filter as the menu, so it is true exactly when the menu would show at least
	/// one offer page.
	/// </summary>
	public static bool HasAtLeastOneOffer()
	{
		return Shop.Instance.GetShopEntriesWithTag("AppearInOffersMenu").Any( shopEntry => !ShouldBeRemoved(shopEntry) );
	}

	private void onSwitchStartExit()
	{
		if(_purchasedMade)
		{
			Analytics.instance.LogEvent("offerMenuLeaveWithPurchase", new Dictionary<string, string>());
		}
		else
		{
			Analytics.instance.LogEvent("offerMenuLeaveWithoutPurchase", new Dictionary<string, string>());
		}
		// Reset so the next visit starts without a recorded purchase.
		_purchasedMade = false;

		TopBannerScreenEvents.Instance.SetInPromoMenu(false);

		// Unity's Destroy takes effect at the end of the frame, so these children still exist
		// until then.
		foreach(Transform child in _gridPannel.transform)
		{
			Destroy(child.gameObject);
		}
	}

	private static bool ShouldBeRemoved(ShopEntry shopEntry)
	{
		return !shopEntry.DependenciesAreSatisfied() || shopEntry.NonConsumableAndOwned;
	}

	private void onSwitchMiddle()
	{
		_purchasedMade = false;
		Analytics.instance.LogEvent("offerMenuEnters", new Dictionary<string, string>());

		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);

		TopBannerScreenEvents.Instance.SetInPromoMenu(true);

		// This check comes after the analytics event and banner change, so those still happen when
		// the inspector is incomplete.
		if (_gridPannel == null || _promoItemPrefab == null)
		{
			ValbezoDebug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
			return;
		}

		var slidingPanel = GetComponentInChildren<UIScrollView>();
		slidingPanel.ResetPosition();		// Workaround to avoid 2 promo items being center to the slidingpanel

		var PromoMenuShopItems = Shop.Instance.GetShopEntriesWithTag("AppearInOffersMenu").ToList();

		PromoMenuShopItems.RemoveAll(ShouldBeRemoved);
		// Order comes from the tag's integer value, e.g. "2" comes before "10" numerically;
		// entries with unparsable values go after valid ones, and two invalid entries compare
		// equal.
		PromoMenuShopItems.Sort((shopEntry1, shopEntry2) => { 
			                                                  int shopIndex1 = 0;
                                                              int shopIndex2 = 0;
			                                                  bool valid1 = Int32.TryParse(shopEntry1.GetTagValue("AppearInOffersMenu"), out shopIndex1);
			                                                  bool valid2 = Int32.TryParse(shopEntry2.GetTagValue("AppearInOffersMenu"), out shopIndex2);
			                                                  if (!valid1 || !valid2)
			                                                  {
																  return valid1 == valid2 ? 0 : (valid1 ? -1 : 1);
                                                              }
																
			                                                  return shopIndex1 < shopIndex2 ? -1 : shopIndex1 == shopIndex2 ? 0 : 1;
                                                          });

        // When true, one more page is added, so every page count is one higher.
        var restoreNonConsumable = Shop.Instance.InAppsCanBeRestored;

		for (int i = 0; i < PromoMenuShopItems.Count; ++i)
		{
			var shopEntryCurrent = PromoMenuShopItems[i];

			var objTmp = NGUITools.AddChild(_gridPannel.gameObject, _promoItemPrefab.gameObject);
			var promoItemTmp = objTmp.GetComponent<PromoItem>();
			promoItemTmp.transform.localPosition = new Vector3(i * _promoItemLength, 0f, 0f);
			promoItemTmp.transform.localScale = Vector3.one;

			var shopEntryName = shopEntryCurrent.Name;

			var promoInfo = new PromoItem.PromoInfo();
			promoInfo.shopEntryName = shopEntryName;

			float titleSize = 0;
			if(!shopEntryCurrent.HasTag("TitleFontSize") || 
			   !float.TryParse(shopEntryCurrent.GetTagValue("TitleFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out titleSize))
			{
				titleSize = -1;
			}
			promoInfo.title = new PromoItem.LabelInfo(shopEntryName + "_Title", titleSize);

			float subTitleSize = 0;
			if(!shopEntryCurrent.HasTag("SubTitleFontSize") || 
			   !float.TryParse(shopEntryCurrent.GetTagValue("SubTitleFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out subTitleSize))
			{
				subTitleSize = -1;
			}
			promoInfo.subtitle = new PromoItem.LabelInfo(shopEntryName + "_SubTitle", subTitleSize);

			float descSize = 0;
			if(!shopEntryCurrent.HasTag("DescFontSize") || 
			   !float.TryParse(shopEntryCurrent.GetTagValue("DescFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out descSize))
			{
				descSize = -1;
			}
			promoInfo.description = new PromoItem.LabelInfo(shopEntryName + "_Desc", descSize);

			foreach(string tag in shopEntryCurrent.Tags.Where(tag => tag.StartsWith("OffersMenuSprite")))
			{
				var si = PromoItem.SpriteInfo.FromTag(shopEntryCurrent.GetTagValue(tag));
				if(si != null)
				{
					promoInfo.additionalSprites.Add(si);
				}
			}

			// Pages are numbered from 1: three offers with restore enabled give 1/4, 2/4 and 3/4,
			// and the restore page shows 4/4.
			promoItemTmp.Init(i+1, restoreNonConsumable ? PromoMenuShopItems.Count+1 : PromoMenuShopItems.Count, promoInfo);
		}

		// One last page for restoring
		if (restoreNonConsumable)
		{
			var restorePage = NGUITools.AddChild(_gridPannel.gameObject, _restorePurchasePrefab);
			NGUITools.SetActive(restorePage, true);
			// Placed directly after the last offer, at Count * _promoItemLength.
			restorePage.transform.localPosition = new Vector3(PromoMenuShopItems.Count * _promoItemLength, 0f, 0f);
			restorePage.transform.localScale = Vector3.one;
		
			var pageAsString = (PromoMenuShopItems.Count+1).ToString();
			// The restore prefab must have a child named "Label_Page"; otherwise Find returns null
			// and this line throws.
			var labelPage = restorePage.transform.Find("Label_Page").GetComponent<UILabel>();
			labelPage.text = pageAsString + "/" + pageAsString;

			var buttonMessage = restorePage.GetComponentInChildren<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "OnRestoreClicked";
		}

		// Copy & paste of the scroller (otherwise some bugs appear)
		{
			// Every drag view, including the new pages, is pointed at this scroll view. The view
			// is then reset and shifted by a fixed offset before the clipping controllers get its
			// panel.
			var dragScrollViews = this.GetComponentsInChildren<UIDragScrollView>();
			foreach(var drag in dragScrollViews)
			{
				drag.scrollView = slidingPanel;
			}
			slidingPanel.ResetPosition();
			slidingPanel.MoveRelative (new Vector3 (+ 310 + 0.1348f, 0, 0));
			var draggablePanel = slidingPanel.GetComponent<UIPanel>();
			var panelJoints = this.GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>();
			foreach(var pcj in panelJoints)
			{
				pcj.SlidingPanel = draggablePanel;
			}
			// Refreshed after the pages are added so the number of dots matches the new drag
			// views.
			GetComponentInChildren<SlidingPanelPagedButtons>().Refresh();
		}
	}

	private void onSwitchFinished()
	{
	}

	private void OnRestoreClicked()
	{
		Shop.Instance.RestoreNonConsumable();
	}

	/// <summary>
	/// Called by price entries inside the menu so the leave event reports a purchase.
	/// </summary>
	public void OnPurchaseHasBeenMadeWithinMenu()
	{
		_purchasedMade = true;
	}
}
