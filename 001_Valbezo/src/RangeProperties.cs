/*
 * The range class of a weapon: a target farther from the start of the shot than the range's
 * distance (StaticGameData.ranges) is out of range.
 */
[System.Serializable]
public class RangeProperties
{
	public RangeData.ERange eRange = RangeData.ERange.E_RANGE_LONG;

	public bool IsOutOfSqrRange(float sqrDistance)
	{
		foreach (RangeData range in StaticGameData.ranges)
		{
			if (range.Range == eRange)
			{
				return sqrDistance > range.RangeDistance * range.RangeDistance;
			}
		}
		return false;
	}
}
