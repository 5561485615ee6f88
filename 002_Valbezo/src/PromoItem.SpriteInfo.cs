/*
 * The parsing half of PromoItem.SpriteInfo: reads the vectors written in the shop tags, such as
 * "12,-4.5,0" or "(12, -4.5, 0)", with '.' as decimal point. A missing z reads as 0, so a size may
 * be written "width,height".
 */
using System.Globalization;
using UnityEngine;

public partial class PromoItem
{
	public partial class SpriteInfo
	{
		private static bool Vector3FromString(string text, out Vector3 result)
		{
			result = Vector3.zero;
			string[] components = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
			if(components.Length < 2 || components.Length > 3)
			{
				return false;
			}
			for(int i = 0; i < components.Length; ++i)
			{
				float value;
				if(!float.TryParse(components[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					return false;
				}
				result[i] = value;
			}
			return true;
		}
	}
}
