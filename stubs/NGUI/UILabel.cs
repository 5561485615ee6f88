// Stand-in for NGUI's UILabel (a widget drawing text).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Font mTrueTypeFont;

	/// <summary>
	/// Only stores the text; NGUI's UILabel also marks the label as changed so that it is drawn
	/// again.
	/// </summary>
	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
	public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
}
