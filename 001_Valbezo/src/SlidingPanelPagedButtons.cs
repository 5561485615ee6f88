/*
 * Draws one page dot per UIDragScrollView child and resizes the dots every frame from the scroll
 * position. The current page's dot grows toward _scaleRatio times the base size and its neighbours
 * shrink back linearly. Refresh destroys and rebuilds the dots. The first Init records the start
 * position and clip centre, and later calls restore them so pages are measured from the same
 * origin.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;

public class SlidingPanelPagedButtons : MonoBehaviour
{
	private List<UISprite> _buttonList = new List<UISprite>();
	[SerializeField]private UIPanel _refPanelForDots;
	[SerializeField]private UIAtlas _atlas;
	[SerializeField]private string _spriteName;
	[SerializeField]    private Vector3 _initialSize = Vector3.zero;
	[SerializeField] private float _scaleRatio = 1.5f;
	[SerializeField] private float _horizontalSpacing = 10;
	
	private Vector3 _StartPos;
	private float _PanelCenterX;
	private bool _StartPosSet = false;
	private UIGrid _uiGrid;

	private void Start()
	{
		Refresh();
	}

	private void Update()
	{
		var realPos = -transform.localPosition.x + _StartPos.x;
		var page = realPos / _uiGrid.cellWidth;
		var currentPage = Mathf.FloorToInt(page + 1.5f);
		currentPage = Mathf.Clamp(currentPage, 1, _buttonList.Count);
		
		for (int i = 0; i < _buttonList.Count; i++)
		{
			// Dot i is full size when page equals i - 1 and fades over one page each way. At page
			// 0 the first dot's ratio is 1 and the second's is 0; at page 0.5 both are 0.5.
			float currentDistance= page - i + 1;
			float currentRatio = Mathf.Clamp01( (currentDistance <= 1) ? currentDistance : 2 - currentDistance);

			_buttonList[i].spriteName = _spriteName;
			var newSize = _initialSize * (currentRatio * _scaleRatio + (1 - currentRatio) * 1.0f);
			_buttonList[i].width= (int)newSize.x;
			_buttonList[i].height = (int)newSize.y;
			_buttonList[i].depth = 1 * Mathf.RoundToInt(_buttonList[i].transform.localScale.x);
		}
	}


	private void Init()
	{
		var dragScrollViews = this.GetComponentsInChildren<UIDragScrollView>();
		if (!_StartPosSet)
		{
			_StartPosSet = true;
			_StartPos = this.transform.localPosition;
			_PanelCenterX =  this.GetComponent<UIPanel>().baseClipRegion.x;
		}
		else
		{
			this.transform.localPosition = _StartPos;
			var clipRegion = this.GetComponent<UIPanel>().baseClipRegion;
			clipRegion.x = _PanelCenterX;
			this.GetComponent<UIPanel>().baseClipRegion = clipRegion;
		}

		_uiGrid = GetComponentInChildren<UIGrid>();

		
		 for (int i = 0; i < dragScrollViews.Length; ++i)
		{
			var spriteObj = NGUITools.AddWidget<UISprite>(_refPanelForDots.gameObject);
			spriteObj.atlas = _atlas;
			spriteObj.spriteName = _spriteName;
			spriteObj.width = (int)_initialSize.x;
			spriteObj.height = (int)_initialSize.y;

			spriteObj.transform.localPosition = new Vector3(i*(_initialSize.x + _horizontalSpacing), 0, -1);
			
			_buttonList.Add(spriteObj);
		}

		if (_buttonList.Count == 0)
		{
			return;
		}

		// Sum of the first and last dot x; subtracting half of it centres the row on 0, e.g. dots
		// at 0 and 200 become -100 and 100.
		var posMax = _buttonList[0].transform.position.x + _buttonList[_buttonList.Count - 1].transform.position.x;

		// align 0 with 0 pos on screen
		for (int i = 0; i < dragScrollViews.Length; ++i)
		{
			_buttonList[i].transform.position -= new Vector3(posMax/2, 0, 0);
		}
		
	}

	public void Refresh()
	{
		foreach (var button in _buttonList)
		{
			Destroy(button.gameObject);
		}
		_buttonList.Clear();
		Init();
	}
}
