/*
 * Builds one page of an offers menu from shop data. PromoInfo.FromShopEntryName turns a shop
 * entry's tags into label keys, optional font sizes and extra sprites, and SpriteInfo.FromTag
 * parses each sprite. Init then fills this object's child labels and adds one NGUI sprite per
 * SpriteInfo. Last, it copies the quantity and shop entry name into the serialized price entries.
 * Set Quantity before Init, because Init reads it to choose the title form.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public partial class PromoItem : MonoBehaviour
{
    public partial class SpriteInfo
    {
        public string atlasName;
        public string spriteName;
        public Vector3 localPosition;
        public Vector3 localEulerRotation;
        public int width;
        public int height;
        public int spriteDepth;

        /// <summary>
        /// Expects exactly five ';'-separated fields: "atlas.sprite", then three vectors parsed by
        /// Vector3FromString (position, Euler rotation, size), then an integer depth. Any malformed
        /// field logs an error and returns null, and the caller drops that sprite.
        /// </summary>
        public static SpriteInfo FromTag(string tag)
        {
            string[] splits = tag.Split(';');

            if(splits.Length != 5)
            {
                ValbezoDebug.LogError("[PromoItem] There is not 5 \";\"-separated elements in the \"OffersMenuSprite\" tag!");
                return null;
            }

            // The first field must contain exactly one '.', so an atlas or sprite name that itself
            // contains a dot is rejected.
            string[] atlasNameSplit = splits[0].Split('.');
            if(atlasNameSplit.Length != 2)
            {
                ValbezoDebug.LogError("[PromoItem] Could not find both the atlas name and the sprite name in the \"OffersMenuSprite\" tag!");
                return null;
            }

            Vector3[] vector3s = new Vector3[3];
            for(int i = 0; i < 3; ++i)
            {
                if(!Vector3FromString(splits[i + 1], out vector3s[i]))
                {
                    ValbezoDebug.LogError("[PromoItem] One of the Vector's transform in the \"OffersMenuSprite\" tag is non parsable!");
                    return null;
                }
            }

            int spriteDepth;
            if(!int.TryParse(splits[4], out spriteDepth))
            {
                ValbezoDebug.LogError("[PromoItem] Sprite Depth in the \"OffersMenuSprite\" tag is non parsable!");
                return null;
            }

            // Only x and y of the size vector are used, and the int cast truncates them: a size of
            // (120.7, 64.2, 0) gives width 120 and height 64, and z is ignored.
            return new SpriteInfo()
            {
                atlasName = atlasNameSplit[0],
                spriteName = atlasNameSplit[1],
                localPosition = vector3s[0],
                localEulerRotation = vector3s[1],
                width = (int)vector3s[2].x,
                height = (int)vector3s[2].y,
                spriteDepth = spriteDepth
            };
        }
    }

    /// <summary>
    /// Pairs a localisation key with a font size. A size of -1 means absent or unparsable, and 0
    /// hides the label (see InitLabelFontScale).
    /// </summary>
    public class LabelInfo
    {
        public string keyLoc;
        public float fontSize;

        public LabelInfo(string keyLoc, float fontSize)
        {
            this.keyLoc = keyLoc;
            this.fontSize = fontSize;
        }
    }

    public class PromoInfo
    {
        public string shopEntryName;
        public LabelInfo title;
        public LabelInfo subtitle;
        public LabelInfo description;
        public List<SpriteInfo> additionalSprites = new List<SpriteInfo>();

        /// <summary>
        /// When the shop has no entry with this name, only shopEntryName is set: the three labels
        /// stay null and additionalSprites stays empty.
        /// </summary>
        public static PromoInfo FromShopEntryName(string shopEntryName)
        {
            PromoInfo info = new PromoInfo();

            info.shopEntryName = shopEntryName;

            Valbezo.ShopEntry entry = Valbezo.Shop.Instance.GetShopEntry(shopEntryName);

            if (entry != null)
            {
                float fontSize;
                // Parsing uses the invariant culture, so "12.5" reads the same under any device
                // locale. A missing tag or unparsable value falls back to -1, which keeps the
                // label visible. fontSize is reused for all three labels.
                if(!entry.HasTag("TitleFontSize") || !float.TryParse(entry.GetTagValue("TitleFontSize"),NumberStyles.Any,CultureInfo.InvariantCulture,out fontSize))
                {
                    fontSize = -1.0f;
                }

                // Each key is the entry name plus a suffix: entry "Starter" gives "Starter_Title",
                // "Starter_SubTitle" and "Starter_Desc".
                info.title = new LabelInfo(shopEntryName + "_Title", fontSize);

                if(!entry.HasTag("SubTitleFontSize") || !float.TryParse(entry.GetTagValue("SubTitleFontSize"),NumberStyles.Any,CultureInfo.InvariantCulture,out fontSize))
                {
                    fontSize = -1.0f;
                }

                info.subtitle = new LabelInfo(shopEntryName + "_SubTitle", fontSize);

                if(!entry.HasTag("DescFontSize") || !float.TryParse(entry.GetTagValue("DescFontSize"),NumberStyles.Any,CultureInfo.InvariantCulture,out fontSize))
                {
                    fontSize = -1.0f;
                }
                
                info.description = new LabelInfo(shopEntryName + "_Desc", fontSize);

                // Each tag whose name starts with "OffersMenuSprite" (e.g. "OffersMenuSprite1",
                // "OffersMenuSprite2") adds one sprite. Values that fail to parse are skipped
                // after FromTag logs.
                foreach (var tag in entry.Tags.Where(tag => tag.StartsWith("OffersMenuSprite")))
                {
                    SpriteInfo spriteInfo = SpriteInfo.FromTag(entry.GetTagValue(tag));

                    if(spriteInfo != null)
                    {
                        info.additionalSprites.Add(spriteInfo);
                    }
                }
            }

            return info;
        }
    }

	/// <summary>
	/// Price widgets on this item; Init copies the quantity and shop entry name into each non-null
	/// one.
	/// </summary>
	[SerializeField] private List<SerializedPriceEntry> entries = new List<SerializedPriceEntry>();
    [SerializeField] private int _quantity = 1;

    public int Quantity
    {
        get
        {
            return _quantity;
        }
        set
        {
            _quantity = value;
        }
    }

    /// <summary>
    /// Looks only at direct children and at the children of a child named "Tween". A label is
    /// filled only when its name matches and it has a UILabel. The counter shows page over
    /// totalPage, e.g. 2 and 5 give "2/5".
    /// </summary>
    public void Init(int page, int totalPage, PromoInfo info)
	{
        foreach(Transform t in transform)
		{
            if(t.name == "Tween")
			{
                foreach(Transform t2 in t.transform)
				{
					if(t2.name == "Label_Desc" && t2.GetComponent<UILabel>() != null)
					{
                        InitLabel(t2, info.description);
					}
				}
			}

            if(t.name == "Label_Page"	&& t.GetComponent<UILabel>() != null)
			{
				t.GetComponent<UILabel>().text = page.ToString() + "/" + totalPage.ToString();
			}

            else if(t.name == "Label_Desc" && t.GetComponent<UILabel>() != null)
			{
                InitLabel(t, info.description);
			}

            else if(t.name == "Label_Title" && t.GetComponent<UILabel>() != null)
			{
                // A quantity above 1 switches the title to the form with an " xN" suffix.
                if(_quantity > 1)
				{
                    InitLabelTitleConsum(t, info.title);
				}

				else
				{
                    InitLabel(t, info.title);
                }
            }

            else if(t.name == "Label_SubTitle" && t.GetComponent<UILabel>() != null)
			{
                InitLabel(t, info.subtitle);
            }
        }


		// Looks up every loaded UIAtlas by name. When none matches, FirstOrDefault returns null,
		// and that null is passed to AddSprite.
		UIAtlas[] atlases = (UIAtlas[])Resources.FindObjectsOfTypeAll(typeof(UIAtlas));
		foreach(var spriteInfo in info.additionalSprites)
		{
			UIAtlas desiredAtlas = atlases.FirstOrDefault(a => a.name == spriteInfo.atlasName);

			var sprite = NGUITools.AddSprite(this.gameObject, desiredAtlas, spriteInfo.spriteName);

			sprite.transform.localPosition = spriteInfo.localPosition;
			sprite.transform.localRotation = Quaternion.Euler(spriteInfo.localEulerRotation);

			sprite.width = spriteInfo.width;
			sprite.height = spriteInfo.height;
			sprite.depth = spriteInfo.spriteDepth;
		}

		foreach (var entry in entries)
        {
			if(entry != null)
			{
				entry.Quantity = _quantity;
				entry.ShopEntryName = info.shopEntryName;
			}
		}

    }

    /// <summary>
    /// Same as InitLabel but appends the quantity: a localised title "Grenades" with quantity 3
    /// becomes "Grenades x3".
    /// </summary>
    private void InitLabelTitleConsum(Transform t, LabelInfo labelInfo)
    {
        var lml = t.GetComponent<UILabelValbezo>();
        if (lml != null)
        {
            lml.KeyLoc = string.Empty;
        }

        string locTitle = Valbezo.ValbezoLocManager.GetLocalisation(labelInfo.keyLoc) + " x" + _quantity.ToString();
        t.GetComponent<UILabel>().text = locTitle;


        InitLabelFontScale(t, labelInfo);
    }

    private void InitLabel(Transform t, LabelInfo labelInfo)
    {
        var lml = t.GetComponent<UILabelValbezo>();
		if (lml != null)
		{
			lml.KeyLoc = string.Empty;
		}

		t.GetComponent<UILabel> ().text = Valbezo.ValbezoLocManager.GetLocalisation(labelInfo.keyLoc);

        InitLabelFontScale(t, labelInfo);
    }

    /// <summary>
    /// Turns fontSize into visibility: exactly 0 deactivates the label object, a negative value
    /// (the -1 default) activates it, and a positive value leaves the active state unchanged.
    /// </summary>
    private void InitLabelFontScale(Transform t, LabelInfo labelInfo)
    {
        if (labelInfo.fontSize > 0.0f)
        {
        }

        else if (labelInfo.fontSize == 0.0f)
        {
            t.gameObject.SetActive(false);
        }

        else
        {
            t.gameObject.SetActive(true);
        }
    }
}
