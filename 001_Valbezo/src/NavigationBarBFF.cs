/*
 * Manages a tab bar whose tabs are found among its children by GameObject name.
 * SetCurrentTabButton demotes any E_CURRENT tab to clickable before promoting the new one. After
 * each change of current tab, every tab carrying a TabButtonNewItemsOrPromoBFF badge is refreshed.
 * Instance points at the newest bar, and creating a second one destroys the first.
 */
using UnityEngine;
 
public class NavigationBarBFF : MonoBehaviour
{
    private TabButtonBFF _currentButton;
 
    // for hightlight
    public Color _defaultTabColor = Color.white;
    public Color _disableTabColor = new Color(0.396f, 0.396f, 0.396f);
    
    private static NavigationBarBFF _instance = null;
	public static NavigationBarBFF Instance {
		get {
			return _instance;
		}
	}

    /// <summary>
    /// The newer bar wins: the older bar's GameObject is destroyed and Instance moves to this one.
    /// </summary>
    private void Awake ()
    {
        if (_instance != null)
        {
            ValbezoDebug.LogError("[TabManager] Should be unique!");
            Destroy(_instance.gameObject);
        }
        _instance = this;
    }

    private void Start ()
    {
        TabButtonNewItemsOrPromoBFF[] buttons = gameObject.GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
        foreach(TabButtonNewItemsOrPromoBFF button in buttons)
        {
            button.Refresh();
        }
    }
    
    private void OnDestroy ()
    {
        // The check stops the older, destroyed bar from clearing the Instance that now points at
        // its replacement.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void OnStateChanged ()
    {
        TabButtonNewItemsOrPromoBFF[] buttons = gameObject.GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
        foreach(TabButtonNewItemsOrPromoBFF button in buttons)
        {
            button.Refresh();
        }
    }

    /// <summary>
    /// Only the first active child with exactly that name is used; an unknown name changes nothing.
    /// </summary>
    public void SetCurrentTabButton (string buttonName)
    {
        TabButtonBFF[] buttons = gameObject.GetComponentsInChildren<TabButtonBFF>();
        foreach (TabButtonBFF button in buttons) 
        {
            if (button.name.Equals(buttonName)) 
            {
                SetCurrentTabButton(button);
                break; 
            }
        }
    }
    
    /// <summary>
    /// tabbutton must not be null. If the tab has a badge component, VisitMenu is called on it
    /// before all badges are refreshed.
    /// </summary>
    public void SetCurrentTabButton (TabButtonBFF tabbutton)
    {
        TabButtonBFF[] buttons = gameObject.GetComponentsInChildren<TabButtonBFF>();
        foreach (TabButtonBFF button in buttons) 
        {
            if (button.State != TabButtonBFF.EButtonState.E_CURRENT) continue;
            button.State = TabButtonBFF.EButtonState.E_CLICKABLE;
        }

        _currentButton = tabbutton;
        _currentButton.State = TabButtonBFF.EButtonState.E_CURRENT;

        TabButtonNewItemsOrPromoBFF newItemTab = tabbutton.GetComponent<TabButtonNewItemsOrPromoBFF>();
        if(newItemTab != null)
        {
            newItemTab.VisitMenu();
        }

        // refresh ICON

        TabButtonNewItemsOrPromoBFF[] buttonsNewItem = gameObject.GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
        foreach(TabButtonNewItemsOrPromoBFF button in buttonsNewItem)
        {
            button.Refresh();
        }
    }
 
    public void DisableTabButton(TabButtonBFF tabbutton)
    {
        // Null and the current tab are ignored, so this cannot disable the tab of the screen being
        // shown.
        if (tabbutton != null && tabbutton.State != TabButtonBFF.EButtonState.E_CURRENT)
        {
            tabbutton.State = TabButtonBFF.EButtonState.E_DISABLED;
        }
    }

    public void DisableTabButtonByName(string buttonName)
    {
        TabButtonBFF[] buttons = gameObject.GetComponentsInChildren<TabButtonBFF>();
        foreach (TabButtonBFF button in buttons) 
        {
            if (button.name.Equals(buttonName)) 
            {
                DisableTabButton(button);
                break; 

            }
        }
    }

    /// <summary>
    /// Resets every active tab to clickable, including disabled ones, with Button_Back as current.
    /// This undoes DisableTabButtonByName restrictions.
    /// </summary>
    public void EnableAllButtonsOnMap()
    {
        TabButtonBFF[] buttons = gameObject.GetComponentsInChildren<TabButtonBFF>(); 
        foreach (TabButtonBFF button in buttons)
        {
            if(button.name.Equals("Button_Back"))
            {
                button.State = TabButtonBFF.EButtonState.E_CURRENT;
            }
            else
            {
                button.State = TabButtonBFF.EButtonState.E_CLICKABLE;
            }
        }

        TabButtonNewItemsOrPromoBFF[] buttonsNewItem = gameObject.GetComponentsInChildren<TabButtonNewItemsOrPromoBFF>();
        foreach(TabButtonNewItemsOrPromoBFF button in buttonsNewItem)
        {
            button.Refresh();
        }
    }

}
