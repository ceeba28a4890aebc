/*
 * Holds one spawn wave's settings, and GetMobName hands out SpawnMobList entries in a repeating
 * cycle.
 */
using UnityEngine;
using System.Collections.Generic;
internal class SPAWNDATA  {
	
	public List<string> SpawnMobList = new List<string>();
	int nextMob;
	public int OneSpawnCount;
	public int Limit;
	public int TotalSpawnCount;
	public string BossName;
	public int BossCount;
	public int BossTiming;
	public bool bGoldCrow;
	
	public string GetMobName()
	{
		// Wraps back to the start of the list; an empty list throws.
		if(nextMob >= SpawnMobList.Count)
		{
			nextMob = 0;
		}		
		
		string s = SpawnMobList[nextMob];
		
		nextMob++;
		
		return s;
	}
}
