// Jobs 21 (ads and Tapjoy gems), 23 (multiplayer through the web relay), 24 (leaderboard when signed out).
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetTests : GameTest
{
	// The first count messages the relay holds from one sender (0 master, 1 guest), waiting for them to land.
	List<string> Relay(int id, int count)
	{
		var l = new List<string>();
		using (var c = new HttpClient())
			for (int tries = 0; l.Count < count && tries < 100; )
			{
				var form = new Dictionary<string, string> { { "select", "Get_Data" }, { "id", "" + id }, { "num", "" + l.Count } };
				string d = c.PostAsync(S.Server.BaseUrl + "Server.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
				if (d != "-1") l.Add(d); else { tries++; Thread.Sleep(20); }
			}
		return l;
	}

	static int Id(string m) { return int.Parse(m.Split('@')[1].Split('/')[0]); }

	[Fact]
	public void MasterMonstersAndDoubleThrowReachGuestThroughRelay()
	{
		ToLobby();
		csKey.AddBagItem("f0_0");   // an artifact of the second throw, put in a slot as the bag does
		csKey.PutSlotItem(0);
		Do("press N_Multiplay btn_PhpServerMaster btn_Master");
		Do("wait 7");
		Do("press N_Multiplay SendMessage 0 PlayerAttackEnd");
		for (int i = 0; i < 60 && M.GameMode != Manager.GAMEMODE.Clear; i++) Do("wait 1");   // through the first boss
		Vector3 at = new[] { new Vector3(400, 300, 0), new Vector3(250, 200, 0), new Vector3(550, 450, 0) }
			.First(p => Physics.Raycast(M.GameCamera.camera.ScreenPointToRay(p), out RaycastHit h, Mathf.Infinity) && h.transform.tag == "GROUND");   // not on a drop
		Do("tap " + at.x + " " + at.y);                                                        // a move after it
		List<string> sent = Relay(0, csWeb.Instance.MessageSendId);
		Assert.Equal(csWeb.Instance.MessageSendId, sent.Count);
		Assert.StartsWith("moc@mob_", sent[0]);
		Assert.Contains(sent, m => m.StartsWith("i@"));
		Assert.Contains(Enumerable.Range(1, sent.Count - 2), i => sent[i].StartsWith("pas@") && sent[i + 1].StartsWith("pas@"));   // a double throw
		Assert.All(sent.Where(m => m.StartsWith("pas@")), m => Id(m));
		Assert.Contains("pae@0", sent);
		string move = sent.Last(m => m.StartsWith("p@"));
		Assert.True(sent.LastIndexOf(move) > sent.IndexOf("moh@0/"));   // the boss's hide, though it was never sent as a net object, then a move

		// The guest's device starts the stage afresh and polls the master's messages from the first.
		Do("press Ngui btn_lobby");
		Do("press N_Multiplay btn_PhpServerGuest btn_Guest");
		for (int i = 0; i < 3000 && csWeb.Instance.MessageGetId < sent.Count; i++) Do("frames 1");
		Assert.Equal(sent.Count, csWeb.Instance.MessageGetId);
		Assert.StartsWith("i@", Relay(1, 1)[0]);
		Do("wait 3");
		string[] to = move.Split('@')[1].Split('/');
		Assert.True(Vector3.Distance(new Vector3(float.Parse(to[0]), 0, float.Parse(to[1])), Find<Dummy>().transform.position) < 0.5f);   // the last move reached the guest
		Assert.DoesNotContain(S.Exceptions, e => e.Contains("MessageAction"));

		var made = sent.Where(m => m.StartsWith("moc@")).SelectMany(m => m.Split('/').Skip(2).Where(n => n != "").Select(int.Parse)).ToList();
		Assert.Equal(100, made.Count);
		var shown = new Dictionary<int, bool>();   // by net id: shown last (true) or hidden last
		foreach (string m in sent)
			if (m.StartsWith("mos@")) shown[int.Parse(m.Split('/')[2])] = true;
			else if (m.StartsWith("moh@")) shown[Id(m)] = false;
		Assert.Contains(false, shown.Values);
		foreach (int id in made)
		{
			GameObject mob = Manager.Instance.GetNetObject(id);
			Assert.Equal("4_ObjectPool", mob.transform.parent.name);
			Assert.Equal(shown.ContainsKey(id), mob.transform.position != new Vector3(100f, 0f, 0f));
			if (!shown.TryGetValue(id, out bool on) || !on) Assert.False(mob.activeSelf);
		}
		Do("press N_Multiplay MessageAction moc@mob_DevilkinW01/5/900/901/");   // fewer ids than its count
		Assert.Equal("mob_DevilkinW01(Clone)", Manager.Instance.GetNetObject(901).name);
		NoExceptions();
	}

	// Issue 25: a send that fails goes again under its number; a peer's init that comes first is answered
	// with this side's own (sender 1 here, as no master); an attack end reaches the dummy.
	[Fact]
	public void FailedSendKeepsItsNumberAndPeerInitIsAnswered()
	{
		ToLobby();
		string host = WWW.HostMap["game-server.example"];
		WWW.HostMap["game-server.example"] = "127.0.0.1:1";   // nothing listens there
		Do("press N_Multiplay SendMessage 0 PlayerAttackEnd");
		WWW.HostMap["game-server.example"] = host;
		Do("press N_Multiplay MessageAction i@1/0/0/0/9/5/");
		Do("wait 2");
		List<string> sent = Relay(1, 2);
		Assert.Equal("pae@0", sent[0]);
		Assert.StartsWith("i@", sent[1]);
		Do("press N_Multiplay MessageAction pae@0");
		Assert.Equal(true, Find<Dummy>().DummyAni.animator.parameters["A_Attack"]);
		NoExceptions();
	}

	[Fact]
	public void NoAdReadyHidesVideoButtonAndRevivalCostsAGem()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_Store");   // the store shows the video button
		btn_TapJoyVideo video = Find<btn_TapJoyVideo>();
		Assert.False(video.Btn.activeSelf);
		Do("press btn_TapJoyVideo ShowVideo");
		Assert.False(video.Btn.activeSelf);
		Do("press Ngui win_UpgradeClose");

		Do("press Ngui btn_start");
		Do("wait 1");
		Ngui ngui = Find<Ngui>();
		int cash = csKey.GetCash();
		csKey.BuyBag(1);   // the bag bought with gems, not the ad-free pack
		Do("press Ngui win_RevivalOpen");   // as the player's death opens it
		Assert.False(ngui.go_RevivalAdShow[0].activeSelf);
		Assert.Equal(" X  1", ngui.RevivalCashCount.text);
		Do("press Ngui btn_RevivalOk btn_Revival");
		Assert.Equal(cash - 1, csKey.GetCash());
		Assert.False(ngui.winRivival.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void TapjoyBalanceBecomesGems()
	{
		ToLobby();
		int cash = csKey.GetCash();
		string screen = Do("press csStart HandleGetCurrencyBalanceResponse Gems 30");   // Tapjoy answers a balance of 30
		Assert.Equal(cash + 30, csKey.GetCash());
		Assert.Contains("ui_Cash/Label: " + (cash + 30), screen);
		NoExceptions();
	}

	[Fact]
	public void StartSubmitsNoScoreWhenNeverSignedIn()
	{
		ToLobby();
		csKey.AddCrownCount("gold");
		Do("press Ngui btn_lobby");   // the stage starts again, where a signed-in player's score is sent
		Assert.Equal(Manager.GAMEMODE.Lobby, Manager.Instance.GameMode);
		Assert.DoesNotContain(S.Log, l => l.StartsWith("leaderboard"));
		NoExceptions();
	}
}
