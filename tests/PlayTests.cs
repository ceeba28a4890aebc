// Lobby, a round, the player, monsters, pickups, death and revival (jobs 4 to 9), through typed commands.
// A drop is placed with Instantiate as Monster.ItemDrop and BonusItem do; taps go to a ground point on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// Each helper below reads live singletons and the scene at the moment it is called, so a value
	/// read before a command such as a revival or a return to the lobby can be out of date after
	/// it.
	/// </summary>
	static Player P => Player.Instance;
	/// <summary>
	/// Takes the text before the first slash of the player's hp/sp string, so "80/20" gives 80; any
	/// text without a leading number there throws.
	/// </summary>
	static int Hp => int.Parse(P.GetCurrentHp_Sp().Split('/')[0]);
	static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
	/// <summary>
	/// Loads the prefab from Resources under PREFAB/ and instantiates it at the given point with no
	/// rotation; a missing prefab fails at the cast or the instantiate.
	/// </summary>
	static GameObject Drop(string prefab, Vector3 at) => (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PREFAB/" + prefab), at, Quaternion.identity);
	/// <summary>
	/// Single throws when the scene holds no clear box or more than one, so call it only after a
	/// clear, while exactly one Clear-type BonusItem exists.
	/// </summary>
	static BonusItem ClearBox => EngineHost.Scene.Select(g => g.GetComponent<BonusItem>()).Single(b => b != null && b.Type == BonusItem.TYPE.Clear);
	/// <summary>
	/// Gives the full name of the first scene object whose name begins with the prefix, or null
	/// when none does, so "item_cart01" also matches its "(Clone)".
	/// </summary>
	static string Named(string prefix) => EngineHost.Scene.FirstOrDefault(g => g.name.StartsWith(prefix))?.name;

	void Play() { ToLobby(); Do("press Ngui btn_start"); }
	/// <summary>
	/// The invariant culture keeps the decimal point a dot in the typed command whatever the
	/// machine's locale, as the command parser reads the two numbers from text.
	/// </summary>
	string Screen(Vector3 w) { Vector3 s = M.GameCamera.camera.WorldToScreenPoint(w); return string.Format(CultureInfo.InvariantCulture, "{0} {1}", s.x, s.y); }
	string Tap(Vector3 w) => Do("tap " + Screen(w));
	/// <summary>
	/// The two screen points are sent as one two-finger touch; the tests place them one unit either
	/// side of a target, so the target is their midpoint.
	/// </summary>
	string Touch2(Vector3 a, Vector3 b) => Do("touch2 " + Screen(a) + " " + Screen(b));
	/// <summary>
	/// Damage of 1000 is meant to exceed any hp the player has; the 2.5-second wait lets the death
	/// finish and the revival window open.
	/// </summary>
	void Die() { Do("press Player Damage 1000 0"); Do("wait 2.5"); }
	/// <summary>
	/// Polls every five frames and adds 0.1 per poll, so seconds counts polls over ten: 40 allows
	/// up to 400 polls, not 40 seconds of game time. The final assert makes a timeout fail the
	/// test.
	/// </summary>
	void WaitFor(Func<bool> done, float seconds) { for (float t = 0; !done() && t < seconds; t += 0.1f) Do("frames 5"); Assert.True(done()); }
	/// <summary>
	/// Taps a point 1.5 units past the object on the line from the player, so the walk crosses it:
	/// player at (0,0,0) and object at (2,0,0) give a tap at (3.5,0,0).
	/// </summary>
	void WalkThrough(GameObject go) { Vector3 at = go.transform.position; Tap(at + (at - P.transform.position).normalized * 1.5f); }

	[Fact]
	public void StageChoiceStepsThroughClearedGroupsAndStartOffersTheJump()
	{
		ToLobby();
		Do("press Ngui btn_NextPlayStage");
		Assert.Equal(0, csKey.GetCurrentLevelGroup());   // nothing cleared yet
		csKey.SetHightLevel(6);                          // two groups cleared
		// Three presses reach one past the highest open group; the index staying at 2 shows the
		// extra press is ignored, and the label shows the index plus one.
		for (int i = 0; i < 3; i++) Do("press Ngui btn_NextPlayStage");
		Assert.Equal(2, csKey.GetCurrentLevelGroup());
		Assert.Equal("Stage - 3", N.ui_Stage.text);
		Assert.False(N.ui_NextStage.activeSelf);
		for (int i = 0; i < 3; i++) Do("press Ngui btn_BackPlayStage");
		Assert.Equal(0, csKey.GetCurrentLevelGroup());
		Assert.False(N.ui_BackStage.activeSelf);
		Do("press Ngui btn_start");
		Assert.True(N.winStageJump.activeSelf);
		Assert.NotEqual(Manager.GAMEMODE.Play, M.GameMode);
		Do("press Ngui btn_StageJump");                  // to the group's furthest level
		Assert.False(N.winStageJump.activeSelf);
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		// With group 2 chosen, the jump must land on the stage number that group maps to.
		Assert.Equal(Ngui.Xml_GetStageNum(2), M.currentStage);
		NoExceptions();
	}

	[Fact]
	public void LobbyDemoCharacterHuntsTheMonsterItSpawns()
	{
		ToLobby();
		Do("press Ngui btn_lobby");
		Do("frames 2");
		Assert.Equal(Manager.GAMEMODE.Lobby, M.GameMode);
		// The lobby must hold exactly one tagged monster, the one the demo spawns.
		GameObject mob = Assert.Single(Tagged("MOB"));
		Assert.StartsWith("mob_Pugg01", mob.name);
		Vector3 start = P.transform.position;
		Do("wait 4");
		Assert.NotEqual(start, P.transform.position);
		// Hp below its maximum shows the demo player has already struck it.
		Assert.True(mob.GetComponent<Monster>().GetHp() < mob.GetComponent<Monster>().HP);
		Do("press Ngui btn_start");
		WaitFor(() => M.GameMode == Manager.GAMEMODE.Clear, 45);                                 // the demo's monster holds no round back
		NoExceptions();
	}

	[Fact]
	public void RoundSpawnsTheDataWavesAndBossThenClearsSavesAndContinues()
	{
		Play();
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		Assert.Equal("STAGE - 1", N.ui_KillBar.transform.FindChild("Label_Stage").GetComponent<UILabel>().text);
		string boss = null;
		// Polls every 0.2 seconds for up to 40 seconds while the round plays, checking each live
		// monster's type and noting the one wearing a crown.
		for (float t = 0; M.GameMode == Manager.GAMEMODE.Play && t < 40; t += 0.2f)
		{
			Do("wait 0.2");
			foreach (GameObject mob in Tagged("MOB"))
			{
				Assert.Contains(mob.name.Replace("(Clone)", ""), new[] { "mob_DevilkinW01", "mob_Pugg01", "mob_Pugg01_big" });
				Transform crown = mob.GetComponent<Monster>().GuardianHelmetPoint;
				// Only the boss carries a child at its helmet point, so the last crowned monster
				// seen is the boss.
				if (crown.childCount > 0) boss = mob.name + " " + crown.GetChild(0).name;
			}
		}
		Assert.Equal("mob_Pugg01_big(Clone) item_crown2(Clone)", boss);
		Assert.Equal(Manager.GAMEMODE.Clear, M.GameMode);
		Assert.NotNull(ClearBox);
		Assert.Contains(Tagged("ITEM"), i => i.GetComponent<Item>().Type == Item.TYPE.money);   // the kills' drops
		// The kill bar fills by kills over the group's total: 21 / 69 is about 0.304, inside the
		// range.
		Assert.InRange(N.ui_KillBar.fillAmount, 0.3f, 0.31f);                                     // 21 of the group's 69
		Assert.Matches(@"Label: -\d+", Do("frames 1"));                                           // damage numbers
		string screen = null;
		// The lambda keeps the latest screen text so the clear window's labels can be checked
		// after the wait ends.
		WaitFor(() => (screen = Do("wait 1")).Contains("winClearWindow"), 15);
		Assert.Contains("Label_CrownCount[2]: 1", screen);
		Assert.Equal(1, csKey.GetCrownCount("silver"));
		Assert.Equal(1, csKey.GetHightLevel());
		Assert.Equal(2, csKey.GetCurrentStage());
		Assert.Equal(1, csKey.GetInt("PP_NEWPET"));
		Assert.True(csKey.GetPet(0));                                                             // the boss's Pet_Pugg01
		Assert.Contains(S.Server.Log, l => l.Contains("select=Log_Clear"));

		Do("press Ngui btn_lobby");
		Do("press Ngui btn_start");
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		Assert.Equal(2, M.currentStage);                                                          // the next level
		// Reaching stage 3 shows stage 2 was cleared too, leaving a round to resume below.
		WaitFor(() => M.currentStage == 3, 20);
		Do("press Ngui btn_lobby");
		Do("press Ngui btn_start");
		Assert.True(N.winStageLoad.activeSelf);                                                   // resume the left round
		Do("press Ngui btn_StageLoad");
		Assert.False(N.winStageLoad.activeSelf);
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		// The resumed round must run at normal speed rather than stay paused behind the load
		// window.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(csKey.GetCurrentStage(), M.currentStage);
		NoExceptions();
	}

	[Fact]
	public void ClearBoxOpensIntoMoneyThatTheClearSaves()
	{
		Play();
		// Moving off first keeps the player from opening the box the moment it lands, before the
		// kill money has been counted.
		Tap(new Vector3(13f, 0, 8.5f));                                                           // away from where the box falls
		WaitFor(() => M.GameMode == Manager.GAMEMODE.Clear, 40);
		Do("wait 5.5");                                                                           // the kills' money is gone from the ground
		long before = csKey.GetMoney(), kills = M.StageMoney;
		WalkThrough(ClearBox.gameObject);
		WaitFor(() => ClearBox.tag == "Untagged", 4);                                             // opened by the touch
		WaitFor(() => N.winClearWindow.activeSelf, 15);
		// Kill money alone would give before plus kills; anything above that comes from the opened
		// box.
		Assert.True(csKey.GetMoney() > before + kills);                                          // the box's money reached the save
		NoExceptions();
	}

	[Fact]
	public void TapWalksThePlayerThereWithAHop()
	{
		Play();
		Vector3 to = P.transform.position + new Vector3(3f, 0, 2f);
		Tap(to);
		Do("frames 5");
		// Five frames in, a hop has lifted the player; a plain walk would keep y at zero.
		Assert.True(P.transform.position.y > 0.1f);                                               // in the air
		Do("wait 3");
		Assert.Equal(0f, P.transform.position.y);                                                 // landed
		// Only x and z are compared, since the target point's height is ignored after landing.
		Assert.True(Vector3.Distance(new Vector3(to.x, 0, to.z), P.transform.position) <= 0.5f);  // arrived
		Assert.Equal(Player.STATE.idle, P.State);
		NoExceptions();
	}

	[Fact]
	public void TwoFingerTouchFiresTheEquippedDodgeOncePerCooldownAndRevivalReadiesIt()
	{
		Play();
		Vector3 from = P.transform.position, to = from + new Vector3(4f, 0, 0);
		// The fingers sit one unit either side of a point four units east, so the dodge aims
		// there.
		Touch2(to + Vector3.forward, to - Vector3.forward);
		Assert.Equal(Player.STATE.dodge, P.State);
		Do("wait 0.6");
		Assert.True(P.transform.position.x > from.x + 3f);                                        // rolled to the touch
		Touch2(from + Vector3.forward, from - Vector3.forward);
		// A second touch straight after must not start another dodge while the first is cooling
		// down.
		Assert.NotEqual(Player.STATE.dodge, P.State);                                             // still cooling down
		Die();
		Do("press Ngui btn_RevivalOk btn_RevivalOk");
		Do("wait 2.5");                                                                           // the revival shield
		// After the revival the same touch fires again, so a revival readies the dodge without
		// waiting out the cooldown.
		Touch2(from + Vector3.forward, from - Vector3.forward);
		Assert.Equal(Player.STATE.dodge, P.State);
		NoExceptions();
	}

	[Fact]
	public void UnlearnedSkillDoesNotFireAndLearnedTeleportDoes()
	{
		ToLobby();
		// This string and the one below differ only in the ninth slash-separated field.
		csKey.SetString("PP_SKILLINFO", "5/1/1/0/0/-1/-1/-1/-1/-1/");                            // teleport equipped, not learned
		Do("press Ngui btn_start");
		Vector3 from = P.transform.position, to = from + new Vector3(-4f, 0, 2f);
		Touch2(to + Vector3.right, to - Vector3.right);
		Do("frames 2");
		Assert.True(Vector3.Distance(from, P.transform.position) < 0.5f);
		csKey.SetString("PP_SKILLINFO", "5/1/1/0/0/-1/-1/-1/0/-1/");                              // learned
		Touch2(to + Vector3.right, to - Vector3.right);
		// No frames pass between the touch and the check, so a learned teleport moves the player
		// at once.
		Assert.True(Vector3.Distance(new Vector3(to.x, 0, to.z), P.transform.position) < 0.3f);
		NoExceptions();
	}

	[Fact]
	public void MonsterChasesThePlayerAndItsBlowHitsTheUserInItsReach()
	{
		Play();
		Tap(new Vector3(0.5f, 0, 5.5f));                                                          // to the ground's west edge
		Do("wait 3");
		int full = Hp;
		// Thirty-five units west puts it off the ground, so it has to walk in before it can
		// strike.
		GameObject mob = Drop("mob_Pugg01", P.transform.position + new Vector3(-35f, 0, 0));      // off the ground, out of the player's aim
		mob.GetComponent<Monster>().HP = 100;                                                     // a prefab's hp, more than a blow
		WaitFor(() => Hp < full, 60);                                                             // it comes when the wave is gone
		Assert.True(Vector3.Distance(mob.transform.position, P.transform.position) < 1f);          // it came all the way
		// The blow takes exactly one hp, no more.
		Assert.Equal(full - 1, Hp);                                                               // its power 1, at least 1
		Assert.Contains("ui_inGame/HP_Label: " + Hp, Do("frames 1"));

		Partner partner = Drop("Partner_Pugg01", P.transform.position).GetComponent<Partner>();
		Do("wait 1.5");                                                                           // awake
		// The partner stands 0.9 units past the player, so the monster reaches the player before
		// its target.
		partner.transform.position = P.transform.position + new Vector3(0.9f, 0, 0);              // past the player, out of the monster's reach
		mob.GetComponent<Monster>().Damage(10, partner.gameObject, 0);                            // the partner's blow makes it the monster's target
		full = Hp;
		// Stops at the first hurt on either side, so the asserts below show who took that blow.
		WaitFor(() => Hp < full || partner.GetHp() < partner.HP, 5);
		Assert.Equal(full - 1, Hp);                                                               // its next blow hits the player in its reach
		Assert.Equal(partner.HP, partner.GetHp());                                                // not the target beyond it
		NoExceptions();
	}

	[Fact]
	public void PotionHealsMagnetTurnsOnAndMoneyAndGemsFillTheStageBag()
	{
		Play();
		Do("press Player Damage 50 0");
		Do("wait 1.5");
		int hurt = Hp;                                                                            // the stage buff may add hp or def
		Assert.True(hurt < P.HP);
		Vector3 at = P.transform.position;
		Drop("item_potion01", at);
		Drop("item_magnet", at);
		Drop("item_money", at);
		Drop("item_Cash", at);
		Do("wait 1.5");
		// Healing adds a third of full hp, capped at full: full 100 and hurt 60 give min(100, 60 +
		// 33) = 93.
		Assert.Equal(Math.Min(P.HP, hurt + (int)(P.HP * 0.333f)), Hp);                            // a third of the full hp
		Assert.Equal(Player.ITEMMODE.magnet, P.ItemMode);
		Assert.True(P.ui_ItemMode_Magnet.activeSelf);
		Assert.True(M.StageMoney >= 1);
		Assert.Equal(1, M.StageCash);
		// Ten more seconds outlast the magnet, so the item mode falls back to none.
		Do("wait 10");
		Assert.Equal(Player.ITEMMODE.none, P.ItemMode);
		NoExceptions();
	}

	[Fact]
	public void BonusBoxOpensIntoOneOfItsPrizes()
	{
		Play();
		Drop("item_bounsBox", P.transform.position + Vector3.up * 5f);
		string[] prizes = { "item_cart01", "Partner_Pugg01", "item_potion01", "item_puggBox" };
		// Waits until any prize shows, then requires exactly one so a box never pays out twice.
		WaitFor(() => prizes.Any(p => Named(p) != null), 2);
		Assert.Single(prizes, p => Named(p) != null);
		NoExceptions();
	}

	[Fact]
	public void CartRideShieldsThePlayerThenEnds()
	{
		Play();
		GameObject cart = Drop("item_cart01", P.transform.position);
		Do("wait 1.5");
		WalkThrough(cart);
		Do("wait 1.5");
		Assert.Equal(Player.ITEMMODE.cart, P.ItemMode);
		int hp = Hp;
		Do("press Player Damage 50 0");
		Do("wait 0.5");
		// While riding, a hit of 50 leaves hp unchanged.
		Assert.Equal(hp, Hp);
		Do("wait 15");
		Assert.NotEqual(Player.ITEMMODE.cart, P.ItemMode);   // the ride is over (a drop picked up meanwhile may set another mode)
		NoExceptions();
	}

	[Fact]
	public void PartnerFromABoxWakesAndBouncesWhenHit()
	{
		Play();
		Partner partner = Drop("Partner_Pugg01", P.transform.position + new Vector3(1f, 0, 0)).GetComponent<Partner>();
		Do("wait 1.5");
		Assert.NotEqual(Partner.STATE.stop, partner.State);
		Do("press Partner Damage 1 0");
		Do("frames 3");
		// A hit lifts the partner off the ground for a few frames, and half a second later it is
		// back at zero height.
		Assert.True(partner.transform.position.y > 0f);                                            // bounced
		Do("wait 0.5");
		Assert.Equal(0f, partner.transform.position.y);                                           // settled
		NoExceptions();
	}

	[Fact]
	public void DeathOpensRevivalWhichGemsAndTheAdButtonEachAnswer()
	{
		Play();
		Die();
		// Death opens the revival window and holds the game in Death mode until an answer.
		Assert.True(N.winRivival.activeSelf);
		Assert.Equal(Manager.GAMEMODE.Death, M.GameMode);
		Do("press Ngui win_UpgradeOpen");                                                         // upgrades from the revival window
		Assert.False(N.winRivival.activeSelf);
		Do("press Ngui win_UpgradeClose");
		Assert.True(N.winRivival.activeSelf);                                                     // back to it, not to the lobby menu
		Assert.False(N.winMenu.activeSelf);
		Assert.Contains(S.Server.Log, l => l.Contains("select=Log_Death"));
		Assert.Equal(" X  1", N.RevivalCashCount.text);
		Assert.False(N.go_RevivalAdShow[0].activeSelf);                                            // the ad is never ready
		Do("press Ngui btn_RevivalOk btn_RevivalOk");
		// The first revival costs one gem and the second five, so the balance drops 119 to 114;
		// the third asks ten.
		Assert.Equal(119, csKey.GetCash());
		Assert.False(N.winRivival.activeSelf);
		Assert.Equal(P.HP, Hp);
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		Do("wait 2.5");
		Die();
		Assert.Equal(" X  5", N.RevivalCashCount.text);
		Do("press Ngui btn_RevivalOk btn_RevivalOk");
		Assert.Equal(114, csKey.GetCash());
		Do("wait 2.5");
		Die();
		Assert.Equal(" X  10", N.RevivalCashCount.text);
		// The ad button revives even though the ad was never shown as ready, and takes no gems.
		Do("press Ngui btn_RevivalAdOk");
		Assert.Equal(114, csKey.GetCash());                                                       // a watched ad costs no gems
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		Do("wait 2");
		// Escape and the menu button open the in-play menu, whose upgrade window must return to
		// the menu once the revival is over.
		Do("key escape");
		Do("press Ngui win_MenuOpen");
		Do("press Ngui win_UpgradeOpen");                                                         // upgrades after the revival
		Do("press Ngui win_UpgradeClose");
		Assert.True(N.winMenu.activeSelf);                                                        // back to the menu, not to the revival window
		Assert.False(N.winRivival.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void AHitShowingTheEffectOfAnUnequippedSkillStillKills()
	{
		Play();
		csKey.SetString("PP_SKILLINFO", "5/1/1/0/0/-1/-1/-1/0/-1/");                              // the dodge swapped for teleport
		Die();
		Do("press Ngui btn_RevivalOk btn_RevivalOk");                                             // the dodge's hit effects destroyed, none made again
		// The second pass runs after a return to the lobby, where the hit effects were never
		// created again.
		for (int i = 0; i < 2; i++)
		{
			Monster mob = Drop("mob_Pugg01", P.transform.position + new Vector3(-35f, 0, 0)).GetComponent<Monster>();
			Do("frames 1");
			mob.Damage(10, P.gameObject, 1);                                                      // a knight's area hit shows the dodge's effect
			// A killed monster drops its tag, so "Untagged" here means the hit was lethal.
			Assert.Equal("Untagged", mob.tag);                                                    // dead
			Do("press Ngui btn_lobby");                                                           // a scene that never made them
		}
		NoExceptions();
	}

	[Fact]
	public void RevivalWithoutEnoughGemsIsRefusedAndTheDeathMenuLeadsToTheLobby()
	{
		Play();
		// Taking away the whole balance leaves zero gems, below the cost of any revival.
		csKey.SubCash(csKey.GetCash());
		Die();
		Do("press Ngui btn_RevivalOk btn_RevivalOk");
		Assert.True(N.winRivival.activeSelf);
		// A refused revival keeps the window open and replaces its text with the shortage message.
		Assert.Equal("보석이 부족합니다. ", N.winRivival.transform.FindChild("Label_txt").GetComponent<UILabel>().text);
		Assert.Equal(Manager.GAMEMODE.Death, M.GameMode);
		Do("press Ngui win_DeathMenuOpen");
		Do("press Ngui win_UpgradeOpen");
		Assert.False(N.winDeath.activeSelf);
		Do("press Ngui win_UpgradeClose");
		Assert.True(N.winDeath.activeSelf);
		Do("press Ngui btn_lobby");
		Do("frames 2");
		Assert.Equal(Manager.GAMEMODE.Lobby, M.GameMode);
		// Going to the lobby after a death clears the saved stage, so the next start begins again.
		Assert.Equal(0, csKey.GetCurrentStage());
		NoExceptions();
	}

	[Fact]
	public void NewPlayersOwnPetIsListedEquippedAndFollowsThePlayer()
	{
		ToLobby();
		Do("press Ngui win_PetOpen");                                                             // the first visit shows the page from #43
		Do("press PetMenu SelectPet 2");
		Do("press PetMenu btn_SelectPet");
		// Entry 2 on the pet list the first visit shows is the new player's own pet.
		Assert.Equal("Pet_Blank45", csKey.GetSelectPet());
		Do("frames 2");
		Do("press Ngui btn_start");
		Pet pet = M.PET;
		Tap(P.transform.position + new Vector3(4f, 0, 2f));
		Do("wait 3");
		Assert.True(Vector3.Distance(pet.transform.position, P.transform.position) < 1.5f);        // it came along
		NoExceptions();
	}

	[Fact]
	public void SpawnedPetBouncesOnATapAndAnAngryArcherPetThrowsAtAMonster()
	{
		ToLobby();
		PetMenu menu = M.cPetMenu;
		// Finds the list position by the name of each entry's first child, so a reordered list
		// still picks the right pet.
		int n = Enumerable.Range(0, menu.TM_PetList.childCount).First(i => menu.TM_PetList.GetChild(i).GetChild(0).name == "Pet_Dolem03");
		csKey.SetPet(n);                                                                          // owned, as from its boss
		Do("press PetMenu SelectPet " + n);
		Do("press PetMenu btn_SelectPet");
		Do("frames 2");
		Do("press Ngui btn_start");
		Pet pet = M.PET;
		Assert.Equal(Pet.TYPE.angry, pet.Type);
		Tap(P.transform.position + new Vector3(2f, 0, 0));
		Do("frames 3");
		// A tap squashes or stretches the pet, so its height scale leaves 1 for a few frames.
		Assert.NotEqual(1f, pet.transform.localScale.y);                                         // bounced
		Do("wait 1");                                                                             // the pet's attack delay
		pet.AttackType = Pet.ATTACKTYPE.archer;                                                   // as an archer pet's prefab
		Drop("mob_Pugg01", pet.transform.position + new Vector3(0.5f, 0, 0));
		List<Vector3> stood = new List<Vector3>();                                                // where monsters stood, frame by frame
		ThrowWeapon throw_ = null;
		// Runs at most 100 frames, stopping as soon as the thrown weapon appears.
		for (int i = 0; i < 100 && throw_ == null; i++)
		{
			// Positions are saved before each frame and flattened to zero height, since a monster
			// may move or die by the time the throw is found.
			stood.AddRange(Tagged("MOB").Select(g => new Vector3(g.transform.position.x, 0, g.transform.position.z)));
			Do("frames 1");
			throw_ = EngineHost.Scene.FirstOrDefault(g => g.name == "throw_pickax01(Clone)")?.GetComponent<ThrowWeapon>();
		}
		Assert.NotNull(throw_);
		// The throw's target must be within 0.05 of some spot a monster stood on.
		Assert.Contains(stood, p => Vector3.Distance(p, throw_.TargetPos) < 0.05f);               // at a monster
		NoExceptions();
	}
}
