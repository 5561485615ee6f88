// Stand-in for NGUI's UISprite (a widget showing one sprite of an atlas).
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	/// Sizes the widget to its sprite's pixel size (even numbers), except for tiled sprites.
	public override void MakePixelPerfect ()
	{
		UISpriteData sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp == null) return;
		base.MakePixelPerfect();
		if (mType == Type.Tiled) return;
		int x = sp.width, y = sp.height;
		if ((x & 1) == 1) ++x;
		if ((y & 1) == 1) ++y;
		width = x;
		height = y;
	}
}
