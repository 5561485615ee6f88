/*
 * Shows the popups and the floating texts. A popup asked for while another one is displayed waits
 * in a queue; the queued popups appear one at a time, each once the previous one has finished. A
 * popup asked for on top appears at once above the displayed one. Each popup is instantiated from
 * its prefab under the last popup anchor (or the UI root) and gets its arguments through
 * ShowPopup. While a popup is displayed it is updated every frame, and the back key goes to the
 * top one unless the input is disabled (debug console). Floating texts are queued the same way,
 * one at a time. The ad banner is hidden while they are displayed; when the last popup (floating
 * text) is gone, AllPopupAreFinished (AllFloatingTextAreFinished) is raised, on which the top
 * banner shows it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationsManager
{
	private static NotificationsManagerUpdater _updater = null;

	private static List<AbstractValbezoPopup> _displayedPopups = new List<AbstractValbezoPopup>();
	private static Queue<KeyValuePair<AbstractValbezoPopup, object[]>> _pendingPopups = new Queue<KeyValuePair<AbstractValbezoPopup, object[]>>();
	private static bool _popupClosedThisFrame = false;
	private static bool _topPopupReceivesBack = false;

	private static SkippableFloatingText _displayedFloatingText = null;
	private static Queue<KeyValuePair<SkippableFloatingText, string>> _pendingFloatingTexts = new Queue<KeyValuePair<SkippableFloatingText, string>>();
	private static bool _floatingTextClosedThisFrame = false;

	public static event Action AllPopupAreFinished;
	public static event Action AllFloatingTextAreFinished;

	public static bool InputDisabled { get; set; }

	// Stays true until the end of the frame in which the last popup closed, so that the back key
	// that closed it is not taken again by the screen beneath.
	public static bool DisplayingPopup
	{
		get
		{
			return _displayedPopups.Count > 0 || _pendingPopups.Count > 0 || _popupClosedThisFrame;
		}
	}

	public static bool DisplayingFloatingText
	{
		get
		{
			return _displayedFloatingText != null || _pendingFloatingTexts.Count > 0 || _floatingTextClosedThisFrame;
		}
	}

	public static void Initialize()
	{
		_displayedPopups.Clear();
		_pendingPopups.Clear();
		_popupClosedThisFrame = false;
		_displayedFloatingText = null;
		_pendingFloatingTexts.Clear();
		_floatingTextClosedThisFrame = false;
		InputDisabled = false;
		CreateUpdaterIfNeeded();
		ValbezoDebug.Log("[NotificationsManager] Initialized.");
	}

	public static void AskForPopup(AbstractValbezoPopup popup, PopupArguments args = null, bool onTop = false)
	{
		if (popup == null)
		{
			ValbezoDebug.LogError("[NotificationsManager] Cannot display a null popup.");
			return;
		}

		CreateUpdaterIfNeeded();
		object[] arguments = args != null ? args.Arguments : null;
		if (onTop || (_displayedPopups.Count == 0 && _pendingPopups.Count == 0))
		{
			DisplayPopup(popup, arguments);
		}
		else
		{
			ValbezoDebug.Log("[NotificationsManager] Queuing popup " + popup.name + ".");
			_pendingPopups.Enqueue(new KeyValuePair<AbstractValbezoPopup, object[]>(popup, arguments));
		}
	}

	public static void AskForFloatingText(SkippableFloatingText floatingText, string text)
	{
		if (floatingText == null)
		{
			ValbezoDebug.LogError("[NotificationsManager] Cannot display a null floating text.");
			return;
		}

		CreateUpdaterIfNeeded();
		if (_displayedFloatingText == null && _pendingFloatingTexts.Count == 0)
		{
			DisplayFloatingText(floatingText, text);
		}
		else
		{
			_pendingFloatingTexts.Enqueue(new KeyValuePair<SkippableFloatingText, string>(floatingText, text));
		}
	}

	internal static void PopupHasFinished(AbstractValbezoPopup popup)
	{
		if (!_displayedPopups.Remove(popup))
		{
			return;
		}

		ValbezoDebug.Log("[NotificationsManager] Popup " + popup.name + " has finished.");
		_popupClosedThisFrame = true;
		UnityEngine.Object.Destroy(popup.gameObject);
	}

	internal static void FloatingTextHasFinished(SkippableFloatingText floatingText)
	{
		if (floatingText != _displayedFloatingText)
		{
			return;
		}

		_displayedFloatingText = null;
		_floatingTextClosedThisFrame = true;
		UnityEngine.Object.Destroy(floatingText.gameObject);
	}

	internal static void Update()
	{
		foreach (AbstractValbezoPopup popup in _displayedPopups.ToArray())
		{
			if (popup != null && _displayedPopups.Contains(popup))
			{
				popup.UpdateSpecific();
			}
		}

		if (_topPopupReceivesBack && !InputDisabled && _displayedPopups.Count > 0
			&& (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button6) || Input.GetKeyDown(KeyCode.Joystick1Button1)))
		{
			AbstractValbezoPopup top = _displayedPopups[_displayedPopups.Count - 1];
			if (top != null)
			{
				top.OnBackActionCalled();
			}
		}
	}

	internal static void LateUpdate()
	{
		// Popups destroyed with their scene count as finished.
		if (_displayedPopups.RemoveAll(popup => popup == null) > 0)
		{
			_popupClosedThisFrame = true;
		}

		while (_displayedPopups.Count == 0 && _pendingPopups.Count > 0)
		{
			KeyValuePair<AbstractValbezoPopup, object[]> next = _pendingPopups.Dequeue();
			if (next.Key != null)
			{
				DisplayPopup(next.Key, next.Value);
			}
		}

		if (_popupClosedThisFrame && _displayedPopups.Count == 0)
		{
			_popupClosedThisFrame = false;
			ValbezoDebug.Log("[NotificationsManager] All popups are finished.");
			if (AllPopupAreFinished != null)
			{
				AllPopupAreFinished();
			}
		}
		_popupClosedThisFrame = false;
		// A popup shown during this frame takes the back key from the next frame on.
		_topPopupReceivesBack = _displayedPopups.Count > 0;

		// Same for a floating text destroyed with its scene.
		if (!ReferenceEquals(_displayedFloatingText, null) && _displayedFloatingText == null)
		{
			_displayedFloatingText = null;
			_floatingTextClosedThisFrame = true;
		}

		while (_displayedFloatingText == null && _pendingFloatingTexts.Count > 0)
		{
			KeyValuePair<SkippableFloatingText, string> next = _pendingFloatingTexts.Dequeue();
			if (next.Key != null)
			{
				DisplayFloatingText(next.Key, next.Value);
			}
		}

		if (_floatingTextClosedThisFrame && _displayedFloatingText == null)
		{
			_floatingTextClosedThisFrame = false;
			if (AllFloatingTextAreFinished != null)
			{
				AllFloatingTextAreFinished();
			}
		}
		_floatingTextClosedThisFrame = false;
	}

	private static void DisplayPopup(AbstractValbezoPopup popupPrefab, object[] args)
	{
		GameObject instance = InstantiateUnderAnchor(popupPrefab.gameObject);
		AbstractValbezoPopup popup = instance.GetComponent<AbstractValbezoPopup>();
		_displayedPopups.Add(popup);
		_topPopupReceivesBack = false;

		ValbezoDebug.Log("[NotificationsManager] Displaying popup " + instance.name + ".");
		popup.ShowPopup(args);
	}

	private static void DisplayFloatingText(SkippableFloatingText floatingTextPrefab, string text)
	{
		GameObject instance = InstantiateUnderAnchor(floatingTextPrefab.gameObject);
		_displayedFloatingText = instance.GetComponent<SkippableFloatingText>();

		ValbezoDebug.Log("[NotificationsManager] Displaying floating text \"" + text + "\".");
		_displayedFloatingText.Show(text);
	}

	private static GameObject InstantiateUnderAnchor(GameObject prefab)
	{
		Valbezo.Ads.Instance.HideBanner();

		Transform parent = null;
		AnchorPopup anchor = AnchorPopup.GetLastAnchorPopup();
		if (anchor != null)
		{
			parent = anchor.transform;
		}
		else
		{
			UIRoot root = UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
			if (root != null)
			{
				parent = root.transform;
			}
		}

		GameObject instance = parent != null
			? NGUITools.AddChild(parent.gameObject, prefab)
			: UnityEngine.Object.Instantiate(prefab) as GameObject;
		instance.name = prefab.name;
		instance.SetActive(true);
		return instance;
	}

	private static void CreateUpdaterIfNeeded()
	{
		if (_updater == null)
		{
			GameObject updaterObject = new GameObject("NotificationsManager");
			UnityEngine.Object.DontDestroyOnLoad(updaterObject);
			_updater = updaterObject.AddComponent<NotificationsManagerUpdater>();
		}
	}
}
