/*
 * Pairs a world position with a resource path to spawn.
 */
using UnityEngine;

public class SpawnPrefab  {
	
	public Vector3 Pos;
	public string Path = string.Empty;
}
