// Stand-in for NGUI's UIAtlas and UISpriteData (an atlas is a named list of sprite rectangles).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }

	public UISpriteData GetSprite (string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sp in mSprites) if (sp != null && sp.name == name) return sp;
		return null;
	}
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
}
