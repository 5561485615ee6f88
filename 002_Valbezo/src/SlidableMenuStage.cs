using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public abstract class SlidableMenuStage : MenuStage
{
	// prefab with UIDragScrollView which children (Item) is instantiated to act as container
	[SerializeField]
	private	UIDragScrollView		_contentPrefab;

	// DraggablePanel UIDragScrollView is attached, script UIDragPanelContents is attached too
	[SerializeField]
	private	UIScrollView		_draggablePanel;

	// grid to easy bind horizontal and vertical sliding
	[SerializeField]
	private	UIGrid			_uiGrid;

	// indicate if all element should be initialized at once (money window) instead of Init loop until InitContentAtIndex returns false
	[SerializeField]
	private bool _initializeAll = false;

	// indicate if all the elements should be sorted in the reverse order
	[SerializeField]
	private bool _inverseSorting = false;
	
	// this flag allows 1st initializing all data in window, and 2nd setting them to the right position in OnEnter,
	bool			_shouldResetPosition;

	bool 			_isCorrect = false;

	// return element count
	protected abstract int 		MaxNumberOfElements { get; }

	// return true=the element at this index is initialized and displayed, false=it is hidden
	// called once per element with its index
	protected abstract bool 	InitContentAtIndex(int index, GameObject content);

	// list of DragPanelContent
	private List<GameObject> _content = new List<GameObject>();
	// list of DragPanelContent active (positioned and initialized)
	private List<GameObject> _activeContent = new List<GameObject>();

	// Init as less item as possible for 1st, but not for following one
	private bool _firstInit = true;
	// max amount of dragPanel children added to the list in one Init cycle
	[SerializeField]
	private int _maxNumberOfElementsPerInitialization = 5;

	#region Special
	protected override bool OnInit ()
	{
		// check configuration
		if(_firstInit)
		{
			base.OnInit();

			if(_contentPrefab != null && _uiGrid != null && _draggablePanel != null && _contentPrefab.GetComponent<UIDragScrollView>() != null)
			{
				_isCorrect = true;
				_firstInit = false;
			}
			else
			{
				ValbezoDebug.LogError("[Menu.Sliding] Not configured!");
				_firstInit = false;
				return true;
			}
		}

		int maxNumberOfElements = MaxNumberOfElements;

		int count = _content.Count;

		// create DragPanelContent
		for(int i = count, iMax = Mathf.Min(maxNumberOfElements, _content.Count + _maxNumberOfElementsPerInitialization) ; i < iMax ; i++)
		{
			GameObject contentGo = NGUITools.AddChild(gameObject, _contentPrefab.gameObject);
			contentGo.name += _inverseSorting ? (maxNumberOfElements - i).ToString("000") : i.ToString("000");
			_content.Add(contentGo);

			BoxCollider collider = contentGo.GetComponent<BoxCollider>();
			if(collider == null)
			{
				ValbezoDebug.LogError("[Menu.Sliding] no collider on DragPanelContent. The ");
			}
			else
			{
				if(_uiGrid.cellWidth != collider.size.x || _uiGrid.cellHeight != collider.size.y)
				{
					ValbezoDebug.LogWarning("[Menu.Sliding] DragPanelContent has a different size than UIGrid cell size...");
				}
			}

			NGUITools.SetActive(contentGo, false);
		}

		// end of init if we have as much elements as maxNumberOfElements
		return _content.Count >= maxNumberOfElements;
	}

	protected override void OnEnterStage()
	{
		base.OnEnterStage();

		RefreshMenu();
	}

	public virtual void RefreshMenu()
	{
		// check configuration
		if(!_isCorrect)
		{
			ValbezoDebug.LogError("[SlidableMenuStage] Not configured! ( OnEnter )");
			return;
		}

		_draggablePanel.ResetPosition();

		// move all currently active element back under this stage
		foreach(GameObject go in _activeContent)
		{
			go.transform.parent = this.transform;
		}
		_activeContent.Clear();

		// disable all element
		foreach(GameObject go in _content)
		{
			NGUITools.SetActive(go, false);
		}

		// activate and Init newly displayed element
		for(int i = 0, iMax = MaxNumberOfElements ; i < iMax ; i++)
		{
			GameObject contentGo = _content[i];
			NGUITools.SetActive(contentGo, true);

			if(InitContentAtIndex(i, contentGo))
			{
				contentGo.transform.parent = _uiGrid.transform;
				contentGo.collider.enabled = true;

				foreach(UIDragScrollView dragScrollView in contentGo.GetComponentsInChildren<UIDragScrollView>())
				{
					dragScrollView.scrollView = _draggablePanel;
				}

				_activeContent.Add(contentGo);
			}
			else
			{
				NGUITools.SetActive(contentGo, false);

				if(!_initializeAll)
				{
					break;
				}
			}
		}

		// reposition grid
		_uiGrid.Reposition();

		_draggablePanel.ResetPosition();
		NGUITools.MarkParentAsChanged(_draggablePanel.gameObject);

		_shouldResetPosition = true;
	}
	#endregion
}
