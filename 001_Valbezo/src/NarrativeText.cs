/*
 * Shows a localised line of text in a label parented to the in-game HUD. Awake sets the label in
 * the bottom corner beside the HUD, on whichever side HUDLeft selects, and sizes it to the free
 * screen width. DisplayWithText sets the text and, when given a duration, Update counts unpaused
 * time and then fades the label out with an alpha tween that removes itself when done.
 */
using UnityEngine;
using Valbezo;

public class NarrativeText : MonoBehaviour {
	[SerializeField] private UILabel                 _label;
	[SerializeField] private Vector2                 _relativePlacement = new Vector2(40f, 40f);

	private TweenAlpha                 _tween;
	private bool                _waiting;
	private float                _timeAccu;
	private float                _waitingTime;

	

	void Awake() {
		transform.parent = HUDInGameBFFControl.Instance.HUDRoot.transform;
		transform.localScale = Vector3.one;

		if(HUDInGameBFFControl.Instance.HUDLeft) {
			_label.pivot = UIWidget.Pivot.BottomLeft;
			// The bottom-left pivot grows the label rightward from just past the HUD's right edge;
			// the other side mirrors this.
			transform.localPosition = new Vector3( HUDInGameBFFControl.Instance.HUDRect.xMax + _relativePlacement.x, HUDInGameBFFControl.Instance.ScreenRect.yMin + _relativePlacement.y, 0f);
		}
		else {
			_label.pivot = UIWidget.Pivot.BottomRight;
			transform.localPosition = new Vector3( HUDInGameBFFControl.Instance.HUDRect.xMin - _relativePlacement.x, HUDInGameBFFControl.Instance.ScreenRect.yMin + _relativePlacement.y, 0f);
		}

		// Free width minus both margins: a 1920 screen, a 400 HUD and a 40 margin give 1920 - 400
		// - 80 = 1440.
		_label.width = Mathf.RoundToInt(HUDInGameBFFControl.Instance.ScreenRect.width - HUDInGameBFFControl.Instance.HUDRect.width - 2 * _relativePlacement.x);
	}

	void Update() {
		if(!InGameScene.Paused && _waiting) {
			// Time accumulates only while the scene is unpaused, so pausing delays the fade.
			_timeAccu += Time.deltaTime;

			if(_timeAccu >= _waitingTime) {
				_timeAccu = 0f;
				_waiting = false;
				_tween = gameObject.AddComponent<TweenAlpha>();
				_tween.from = 1f;
				_tween.to = 0f;
				_tween.eventReceiver = gameObject;
				// The tween calls DestroyTween by name on this GameObject when the fade finishes.
				_tween.callWhenFinished = "DestroyTween";
			}
		}
	}

	void DestroyTween() {
		if(_tween != null) {
			Destroy( _tween );
			_tween = null;
		}
	}

	/// <summary>
	/// Without a duration the text stays at full alpha until it is replaced or hidden.
	/// </summary>
	public void DisplayWithText( string locId ) { DisplayWithText( locId, false, 0f ); }
	public void DisplayWithText( string locId, float displayTextDuration ) { DisplayWithText( locId, true, displayTextDuration ); }
	void DisplayWithText( string locId, bool fade, float displayTextDuration ) {
		// Drops any running fade, so new text starts fully visible.
		if(_tween != null) {
			Destroy( _tween );
			_tween = null;
		}

		_label.text = ValbezoLocManager.GetLocalisation( locId );
		_label.alpha = 1f;
		_waiting = fade;
		_waitingTime = fade ? displayTextDuration : 0f;
		_timeAccu = 0f;
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void DisplayText() {
		gameObject.SetActive(true);
	}
}
