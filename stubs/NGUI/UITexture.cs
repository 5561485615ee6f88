// Stand-in for NGUI's UITexture (a widget drawing a texture).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}
