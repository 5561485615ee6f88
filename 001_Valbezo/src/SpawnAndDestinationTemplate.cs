/*
 * Asset telling a wave category where its enemies come from and where they go: the spawn point
 * types in order of preference and the destination zone types in order of preference (empty:
 * any).
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnAndDestinationTemplate : ScriptableObject
{
	public List<SpawnPoint.ESpawnPointType> spawnPointOrder = new List<SpawnPoint.ESpawnPointType>();
	public List<DestinationZone.EDestinationZoneType> destinationZoneOrder = new List<DestinationZone.EDestinationZoneType>();
}
