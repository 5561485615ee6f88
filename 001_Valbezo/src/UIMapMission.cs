/*
 * A mission on the map. MapMenuScreenBFF sets its state from the saved wins (or the tutorial); the
 * picture follows the state, a selection mark shows while selected, and a tap on an open mission
 * selects it through MapMenuScreenBFF.SelectMission (a second tap on the selected one opens the
 * brief). Closed and forced-closed missions ignore taps. FakePress only plays the press feedback.
 */
using UnityEngine;

public abstract class UIMapMission : MonoBehaviour
{
	public enum EMapTileState
	{
		Closed,
		Current,
		CurrentSelected,
		Selected,
		Finished,
		FinishedButForcedClosed
	}

	[SerializeField]
	private string _levelName = string.Empty;
	[SerializeField]
	private UISprite _sprite;
	[SerializeField]
	private string _closedSpriteName = string.Empty;
	[SerializeField]
	private string _currentSpriteName = string.Empty;
	[SerializeField]
	private string _finishedSpriteName = string.Empty;
	[SerializeField]
	private GameObject _selectionMark;
	[SerializeField]
	protected UILabel _label;

	private EMapTileState _state = EMapTileState.Closed;

	public string LevelName
	{
		get { return _levelName; }
	}

	public EMapTileState CurrentState
	{
		get { return _state; }
		set
		{
			_state = value;
			RefreshState();
		}
	}

	private bool IsOpen
	{
		get { return _state != EMapTileState.Closed && _state != EMapTileState.FinishedButForcedClosed; }
	}

	protected abstract string LabelText { get; }

	void Start()
	{
		if (_label != null)
		{
			_label.text = LabelText;
		}
		RefreshState();
	}

	private void RefreshState()
	{
		if (_sprite != null)
		{
			switch (_state)
			{
			case EMapTileState.Closed:
				_sprite.spriteName = _closedSpriteName;
				break;
			case EMapTileState.Current:
			case EMapTileState.CurrentSelected:
				_sprite.spriteName = _currentSpriteName;
				break;
			default:
				_sprite.spriteName = _finishedSpriteName;
				break;
			}
		}
		if (_selectionMark != null)
		{
			_selectionMark.SetActive(_state == EMapTileState.CurrentSelected || _state == EMapTileState.Selected);
		}
		Collider col = GetComponent<Collider>();
		if (col != null)
		{
			col.enabled = IsOpen;
		}
	}

	public void FakePress()
	{
		TweenScale tween = GetComponent<TweenScale>();
		if (tween == null)
		{
			tween = gameObject.AddComponent<TweenScale>();
		}
		tween.from = Vector3.one * 0.9f;
		tween.to = Vector3.one;
		tween.duration = 0.2f;
		tween.method = UITweener.Method.EaseOut;
		tween.ResetToBeginning();
		tween.Play(true);
	}

	void OnClick()
	{
		if (!IsOpen)
		{
			ValbezoDebug.Log("[UIMapMission] " + _levelName + " is closed.");
			return;
		}
		MapMenuScreenBFF.Instance.SelectMission(this);
	}
}
