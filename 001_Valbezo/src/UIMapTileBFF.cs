/*
 * A campaign mission on the map, labelled with its number in the campaign.
 */
using System;

public class UIMapTileBFF : UIMapMission
{
	protected override string LabelText
	{
		get { return (Array.FindIndex(StaticGameData.mapInfos, info => info.mapName == LevelName) + 1).ToString(); }
	}
}
