/*
 * The score part of the in-mission HUD, set in the inspector of HUDInGameBFFControl: score and
 * dollars of the mission, mission timer, the current multiplier (x2 to x5) with the splash played
 * when it changes, and the high-score cup with its "new high score" banner.
 */
using UnityEngine;

[System.Serializable]
public class ScoreHUD
{
	public UILabel scorePoint;
	public UILabel dollarAmount;
	public UILabel missionTimer;
	public UILabel newHighScore;				// banner shown 5 s when the high score is beaten, slides in by its TweenPositions

	public UIWidget multiplier2;
	public UIWidget multiplier3;
	public UIWidget multiplier4;
	public UIWidget multiplier5;
	public UIWidget multiplier2Splash;			// its tweens are played once when the multiplier reaches 2
	public UIWidget multiplier3Splash;
	public UIWidget multiplier4Splash;
	public UIWidget multiplier5Splash;
	public UIWidget multiplierCombo;			// shown while the multiplier is between 2 and 5

	public UIWidget cup;						// high score beaten
	public UIWidget noCup;
}
