// Stand-in for NGUI's UITweener (base of the tweens: advances on the frame loop; when done, runs onFinished and sends callWhenFinished).
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	/// The tween whose onFinished / callWhenFinished is running.
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	/// Factor change per second (negative when playing in reverse).
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	protected virtual void Start () { Update(); }

	protected virtual void OnDisable () { mStarted = false; }

	protected void Update ()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted) { mStarted = true; mStartTime = time + delay; }
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta; }
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			UITweener before = current;
			current = this;
			List<EventDelegate> finished = onFinished;
			onFinished = new List<EventDelegate>();
			EventDelegate.Execute(finished);
			foreach (EventDelegate ed in finished) if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, false);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			current = before;
		}
		else Sample(mFactor, false);
	}

	/// Applies the eased value of factor (0..1) to the target.
	public void Sample (float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
			case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
			case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
			case Method.BounceIn: val = 1f - BounceLogic(1f - val); break;
			case Method.BounceOut: val = BounceLogic(val); break;
		}
		// Passes the eased value straight on. NGUI's UITweener first maps it through its
		// animationCurve, which this stub does not have.
		OnUpdate(val, isFinished);
	}

	static float BounceLogic (float val)
	{
		if (val < 0.363636f) return 7.5685f * val * val;
		if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
		if (val < 0.909090f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
		val -= 0.9545454f;
		return 7.5625f * val * val + 0.984375f;
	}

	/// Starts playing forward or in reverse from the current factor.
	public void Play (bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void PlayForward () { Play(true); }
	public void PlayReverse () { Play(false); }

	public void Toggle ()
	{
		if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
		else mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	/// Back to the start of the current direction (the delay counts again), value applied at once.
	public void ResetToBeginning ()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate (float factor, bool isFinished);
}
