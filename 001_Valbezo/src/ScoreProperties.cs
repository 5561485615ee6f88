/*
 * What killing a Hittable is worth: whether it counts for the score and how many points
 * (multiplied by ScoreManager's current multiplier).
 */
[System.Serializable]
public class ScoreProperties
{
	public bool participateInScore = true;
	public int numberOfPoint = 10;
}
