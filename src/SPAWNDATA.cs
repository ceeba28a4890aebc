using UnityEngine;
using System.Collections.Generic;
internal class SPAWNDATA  {
	
	public List<string> SpawnMobList = new List<string>();
	int n;
	public int OneSpawnCount;
	public int Limit;
	public int TotalSpawnCount;
	public string BossName;
	public int BossCount;
	public int BossTiming;
	public bool bGoldCrow;
	
	public string GetMobName()
	{
		if(n >= SpawnMobList.Count)
		{
			n = 0;
		}		
		
		string s = SpawnMobList[n];
		
		n++;
		
		return s;
	}
}
