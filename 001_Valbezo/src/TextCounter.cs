/*
 * Animates an NGUI label from one integer to another over a set duration. A StartCounting overload
 * stores the start, target, optional formatter and threshold, and works out a per-second speed.
 * Update then advances the value each frame and writes the rounded value through the formatter, or
 * plain ToString when there is none. It turns the label green once the value passes the threshold.
 * On reaching the target it writes the exact target, stops and raises EndTextCounting.
 */
using UnityEngine;
using Valbezo;

public class TextCounter : MonoBehaviour {
	///<summary>
	///Use for formating time. E.g. 125 becomes 2:05.
	///</summary>
	public class TimeFormatter : IIntegerFormatter {
		public TimeFormatter()
		{
		}

		public string Format(int iValue)
		{
			// Only the seconds are padded to two digits, so 605 gives "10:05" and 59 gives "0:59".
			string seconds = (iValue % 60 < 10) ? "0" + (iValue % 60) : (iValue % 60).ToString ();
            return (iValue / 60).ToString() + ":" + seconds;
		}
	}
	
	///<summary>
	///Use for formating percentages. E.g. 125 becomes 100 %
	///</summary>
	public class PercentageFormatter : IIntegerFormatter {
		public PercentageFormatter()
		{
		}

		public string Format(int iValue)
		{
			// Values below zero also clamp, so -5 shows as "0 %".
			return Mathf.Clamp(iValue, 0, 100) + " %";
		}

	}
	
	public delegate void EndTextCountingEvent();

	///<summary>
	///Allows you to customize how to display an integer.
	///</summary>
	public interface IIntegerFormatter {
		string Format(int iValue);
	}
	
	public event EndTextCountingEvent EndTextCounting;
	///<summary>
	///UILabel that receives the value to format.
	///</summary>
	[SerializeField]
	private UILabel _counterLabel;
	public UILabel CounterLabel {
		get { return _counterLabel; }
		set { _counterLabel = value; }
	}
	private bool _roll;
	private float _current;
	private int _to;
	private float _speed;
	private int _threshold;
	private IIntegerFormatter _formatter;
	private Color _baseColor;
	private bool _colored;

	///<summary>
	///Starts the number rolling.
	///</summary>
	///<param name="iFrom">value when counting starts.</param>
	///<param name="iTo">value when counting ends.</param>
	///<param name="time">counting duration.</param>
	public void StartCounting(int iFrom, int iTo, float time)
	{
		// With int.MaxValue as the threshold the value effectively never exceeds it, so these
		// overloads leave the label colour alone.
		StartCounting (iFrom, iTo, time, int.MaxValue, null);
	}

	///<summary>
	///Starts the number rolling.
	///</summary>
	///<param name="iFrom">value when counting starts.</param>
	///<param name="iTo">value when counting ends.</param>
	///<param name="time">counting duration.</param>
	///<param name="formatter">IIntegerFormatter to use to format your number</param>
	public void StartCounting(int iFrom, int iTo, float time, IIntegerFormatter formatter)
	{
		StartCounting (iFrom, iTo, time, int.MaxValue, formatter);
	}

	///<summary>
	///Starts the number rolling.
	///</summary>
	///<param name="iFrom">value when counting starts.</param>
	///<param name="iTo">value when counting ends.</param>
	///<param name="time">counting duration.</param>
	///<param name="threshold">number at which counter will switch to alternative color.</param>
	public void StartCounting(int iFrom, int iTo, float time, int threshold)
	{
		StartCounting (iFrom, iTo, time, threshold, null);
	}

	///<summary>
	///Starts the number rolling.
	///</summary>
	///<param name="iFrom">value when counting starts.</param>
	///<param name="iTo">value when counting ends.</param>
	///<param name="time">counting duration.</param>
	///<param name="threshold">number at which counter will switch to alternative color.</param>
	///<param name="formatter">IIntegerFormatter to use to format your number</param>
	public void StartCounting(int iFrom, int iTo, float time, int threshold, IIntegerFormatter formatter)
	{
		_formatter = formatter;
		if (_colored) {
			_counterLabel.color = _baseColor;
			_colored = false;
		}
		_to = iTo;
		_current = iFrom;
		_roll = true;
		// Shows the start value at once, so the label does not keep its old text until the first
		// Update.
		_counterLabel.text = (_formatter == null) ? iFrom.ToString () : _formatter.Format (iFrom);
		_threshold = threshold;
		// This is float division because time is a float: counting from 0 to 50 over 2 seconds
		// gives 25 per second. If iTo is below iFrom, the first Update already finds _current >=
		// _to and shows the final value.
		_speed = (iTo - iFrom) / time;	
	}

	private void Update()
	{	
		if (_roll) {
			// At 25 per second and 60 frames per second each frame adds about 0.42, so the rounded
			// number changes every two or three frames.
			_current += Time.deltaTime * _speed;
			_counterLabel.text = (_formatter == null) ? Mathf.RoundToInt (_current).ToString () : _formatter.Format (Mathf.RoundToInt (_current));
			if (_current > _threshold) {
				if (!_colored) {
					_baseColor = _counterLabel.color;
					_colored = true;
				}
				_counterLabel.color = Color.green;
			}
			if (_current >= _to) {
				// The float usually overshoots the target on the last frame, so the exact target
				// is written instead of the rounded current value.
				_counterLabel.text =  (_formatter == null) ? _to.ToString() : _formatter.Format(_to);
				_roll = false;
				// _roll is cleared before the event is raised, so a handler can start a new count
				// from inside the callback.
				if (EndTextCounting != null) {
					EndTextCounting ();
				}
			}
		}
	}
}
