// Jobs 25 (map and navigation tools), 26 (king dialogue), 27 (the boss HP bar a round rests on).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public class ToolTests : GameTest, IDisposable
{
	readonly string dataPath = Application.dataPath;

	// The tools write into Application.dataPath/Resources/XML: point it at a copy of src/Resources.
	public ToolTests()
	{
		string xml = Path.Combine(Dir, "data", "Resources", "XML");
		Directory.CreateDirectory(xml);
		foreach (string f in Directory.GetFiles(Path.Combine(dataPath, "Resources", "XML"))) File.Copy(f, Path.Combine(xml, Path.GetFileName(f)));
		Application.dataPath = Path.Combine(Dir, "data");
	}

	void IDisposable.Dispose() { Application.dataPath = dataPath; Dispose(); }

	string Xml(string name) { return File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "XML", name + ".xml")); }

	string Uploaded(string name)
	{
		string f = Path.Combine(S.Server.Dir, "upload", name);
		for (int i = 0; i < 100 && !(File.Exists(f) && new FileInfo(f).Length > 0); i++) Thread.Sleep(20);   // written, not just made
		return File.ReadAllText(f);
	}

	[Fact]
	public void SavedMapLoadsBackItsRoadsAndDebugKeyWritesDataTables()
	{
		ToLobby();
		Transform map = GameObject.Find("2_Map").transform;
		new GameObject("map_road01") { tag = "ROAD" }.transform.parent = map;
		Do("press Ground CreateGround 0 0");
		Assert.Equal(32, map.Cast<Transform>().Count(t => t.name.StartsWith("map_block0") && t.position.x % 4 == 2 && t.position.z % 4 == 2));

		Do("press Stage MapSave 3 1");
		string saved = Xml("MapData");
		Assert.Contains("<Stage3-1>", saved);
		Assert.Contains("<ROAD>map_road01</ROAD>", saved);
		Assert.Contains("<Stage0-0>", saved);   // other stages stay
		Assert.Equal(32, Regex.Matches(saved, "<STARTOBJ>map_block0").Count);
		Assert.Equal(saved, Uploaded("MapData"));
		UnityEngine.Object.Destroy(GameObject.Find("map_road01"));
		Do("press Stage MapLoad 3 1");
		GameObject road = GameObject.Find("map_road01(Clone)");
		Assert.Equal(Vector3.zero, road.transform.position);

		Do("key c");   // the spawn and weapon price tables
		string data = Xml("Data");
		Assert.Contains("<Leve_1>", data);
		Assert.Equal(100, Regex.Matches(data, "<Lv>").Count);
		Assert.False(File.Exists(Path.Combine(dataPath, "Resources", "XML", "Data.xml")));
		NoExceptions();
	}

	[Fact]
	public void SavedNavigationGridLoadsBackAsWallsAndPathsGoAround()
	{
		ToLobby();
		Do("press Navigation Edit 0 0");   // the shipped box at cell 8_12, and one placed at 5,6
		UnityEngine.Object.Instantiate(Resources.Load("PREFAB/ui_NaviBox"), new Vector3(5f, 0.5f, 6f), Quaternion.identity);
		Do("press Navigation NaviMapSave 4 2");
		string saved = Xml("Map_Navi");
		Assert.Contains("<Stage4-2>", saved);
		Assert.Contains("<Stage0-0>", saved);
		Assert.Contains("<WALL>8_12</WALL>", saved);
		Assert.Contains("<WALL>20_24</WALL>", saved);
		Assert.Equal(saved, Uploaded("Map_Navi"));
		Do("press Navigation NaviMapSave 4 2");   // again: in place of the first
		Assert.Equal(saved, Xml("Map_Navi"));

		Navigation nav = Find<Navigation>();
		Assert.False(nav.GetWall(new Vector3(2f, 0f, 3f)));
		Do("press Navigation NaviMapLoad 4 2");
		Assert.True(nav.GetWall(new Vector3(1.8f, 0f, 2.8f)));   // the block CollBoxCheck marks around the box at 2,3
		Assert.False(nav.GetWall(new Vector3(2.3f, 0f, 3.3f)));
		Assert.True(nav.GetWall(new Vector3(5f, 0f, 6f)));
		Assert.False(nav.GetWall(new Vector3(1f, 0f, 1f)));

		// Straight up from 2,2 runs into the wall at 1.75..2.25, 2.75..3.25: the route goes around it.
		Do("press Navigation FindPath 2.25 2");                                        // not vectors: told, not thrown
		Assert.Contains("bad command: press Navigation FindPath 2.25 2", S.Log);
		Do("press Navigation FindPath 2,4.5,0 2,2,0");
		Vector2[] road = nav.GetRoad();
		Assert.DoesNotContain(road, p => nav.GetWall(new Vector3(p.x, 0f, p.y)));
		Assert.Contains(road, p => p.x != 2f);
		Assert.Equal(road.Length, GameObject.FindGameObjectsWithTag("NAVIFINDBOX").Length);
		Do("press Navigation FindPath 2,2,0 2,2,0");   // already there
		Assert.Equal(new[] { new Vector2(2f, 2f) }, nav.GetRoad());

		GameObject go = new GameObject("wide");
		go.SetActive(false);
		Navigation wide = go.AddComponent<Navigation>();
		wide.hight = 160;   // as the inspector sets it, before Awake
		go.SetActive(true);
		wide.CollBoxCheck();
		Assert.True(wide.GetWall(new Vector3(5f, 0f, 6f)));
		Assert.False(wide.GetWall(new Vector3(1f, 0f, 39f)));
		NoExceptions();
	}

	[Fact]
	public void KingSpeechShowsEachLineThenReturnsToMenu()
	{
		ToLobby();
		Do("press Ngui btn_lobby");   // a second start of the stage: the lobby itself, past the tutorial
		Ngui ngui = Find<Ngui>();
		Assert.Equal(Manager.GAMEMODE.Lobby, Manager.Instance.GameMode);
		Do("press Ngui win_MenuClose");
		Assert.Contains("KingSpeech_Label: 용사여", Do("press Ngui KingSpeechLoad 0"));
		Assert.Contains("KingSpeech_Label: 어서 나가", Do("press Ngui KingSpeechNext"));
		Do("press Ngui KingSpeechNext");
		Assert.False(ngui.ui_KingSpeech.activeSelf);
		Assert.True(ngui.winMenu.activeSelf);
		Assert.Contains("KingSpeech_Label: 용사여", Do("press Ngui KingSpeechLoad 0"));   // a second speech starts at its first line
		NoExceptions();
	}

	[Fact]
	public void PillageMessageTellsThiefAndMoney()
	{
		ToLobby();
		string screen = Do("press Ngui pillageMessage Goblin 300");
		Assert.Contains("KingSpeech_Label:", screen);
		Assert.Matches("Goblin .* 300 ", screen);
		Do("press Ngui KingSpeechNext");
		Assert.False(Find<Ngui>().ui_KingSpeech.activeSelf);
		Assert.Matches("Goblin .* 300 ", Do("press Ngui pillageMessage Goblin 300"));   // a second theft is told too
	}

	[Fact]
	public void BossHpBarFollowsTheBossAndHidesWhenItFalls()
	{
		ToLobby();
		Do("press Ngui btn_start");
		GameObject hp = Find<Ngui>().Boss_Hp[0];
		for (int i = 0; i < 60 && !hp.activeSelf; i++) Do("wait 1");
		Monster boss = hp.GetComponent<BossHpBar>().Mob;
		Assert.Same(boss.GuardianHelmetPoint, hp.GetComponent<FollowText>().Tm_Target);
		Assert.Equal(1f, hp.GetComponent<BossHpBar>().Bar.fillAmount);
		Assert.NotEqual(1000f, hp.transform.localPosition.y);   // placed over the boss on screen
		for (int i = 0; i < 60 && boss.GetHp() > 0; i++) Do("wait 1");
		Assert.False(hp.activeSelf);
		NoExceptions();
	}
}
