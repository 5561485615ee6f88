/*
 * A special mission folder on the map (the extra maps), labelled with the mission's own name.
 */
public class UIMapFolderBFF : UIMapMission
{
	protected override string LabelText
	{
		get { return Valbezo.ValbezoLocManager.GetLocalisation(LevelName); }
	}
}
