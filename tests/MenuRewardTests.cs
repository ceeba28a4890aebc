// Lobby menus (JOBS 16-18): pets, missions and stage rewards, through the handlers that the
// scene's buttons call.
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class MenuRewardTests : GameTest
{

	// The pet window opens once the server's time has come back (a real request to the local server).
	PetMenu OpenPets()
	{
		// Waits up to 500 frames, 10 ms of real time each (about 5 s), for the server time that
		// the pet window needs, then presses the open button.
		for (int i = 0; i < 500 && !csWeb.Instance.ConnectTimeServer; i++) { Thread.Sleep(10); Do("frames 1"); }
		Do("press Ngui win_PetOpen btn_Pet");
		return Find<PetMenu>();
	}

	[Fact]
	public void PetWindowPagesAndEquipsOnlyAnOwnedPet()
	{
		ToLobby();
		csKey.SetStory(1, true);   // the pet tutorial was seen
		// Grants pet 2, so the unit Pet_2 below is an owned one.
		csKey.SetPet(2);
		PetMenu m = OpenPets();
		Transform list = m.TM_PetList;
		PetMenuUnit unit = list.Find("Pet_2").GetComponent<PetMenuUnit>();
		Vector3 at = unit.transform.position;
		// After four simulated seconds, the run-in has ended and the unit has left its starting
		// position.
		unit.OnUserRnd();   // the run-in: moves, then stops by itself
		Do("wait 4");
		Assert.False(unit.UserRnd);
		Assert.NotEqual(at, unit.transform.position);
		// Before paging, Pet_5 sits at y 0 and Pet_6 at y -10. One page on, Pet_6 is at 0 and
		// Pet_0 at -10.
		Assert.Equal(0f, list.Find("Pet_5").localPosition.y);
		Assert.Equal(-10f, list.Find("Pet_6").localPosition.y);
		Do("press PetMenu ShowPetNext");
		Assert.Equal(0f, list.Find("Pet_6").localPosition.y);
		Assert.Equal(-10f, list.Find("Pet_0").localPosition.y);
		Do("press PetMenu ShowPetBack");
		// Pet 1 is not owned, so equipping it leaves the selection at "0".
		Do("press PetMenu SelectPet 1");
		Do("press PetMenu btn_SelectPet");   // not owned
		Assert.Equal("0", csKey.GetSelectPet());
		Do("press PetMenu SelectPet 2");
		Assert.Equal("Pet_Pugg03", m.PetName);
		Do("press PetMenu btn_SelectPet");   // equips it and goes back to the lobby
		// Two frames let the lobby reload and spawn the equipped pet with the PET tag.
		Do("frames 2");
		Assert.Equal("Pet_Pugg03", csKey.GetSelectPet());
		Assert.Contains(GameObject.FindGameObjectsWithTag("PET"), p => p.name == "Pet_Pugg03");
		NoExceptions();
	}

	[Fact]
	public void PetMoneyStoreFillsCollectsAndUpgradesForGems()
	{
		ToLobby();
		csKey.SetPet(0);
		csKey.SetPet(1);
		PetMenu m = OpenPets();
		// An hour ago at 300 an hour gives 300 stored, below the 1000 cap.
		csKey.SetPetMoneyTime(csWeb.Instance.ConnectTime - 3600);   // last collected an hour ago
		Do("frames 1");
		Assert.Equal("시간당 획득량 : 300", m.Label_PetMoney.text);                              // with the new player's own pet
		Assert.Equal("저장량 : 300 / 1000", m.Label_PetMoneyAmount.text);
		Do("press PetMenu btn_GetPetMoney");
		Assert.Equal(300, csKey.GetMoney());
		Assert.Equal("+300", m.Label_AddMoney.text);
		// The store was just emptied, so a second collection adds nothing.
		Do("press PetMenu btn_GetPetMoney");
		Assert.Equal(300, csKey.GetMoney());
		OpenPets();   // the collection time comes from the server
		Assert.InRange(csKey.GetPetMoneyTime(), csWeb.Instance.ConnectTime - 5, csWeb.Instance.ConnectTime + 5);

		Do("press PetMenu win_Upgread");
		Assert.Equal("X 10", m.Label_UpgreadPrice.text);
		// The first storage level costs 10 gems: 120 becomes 110.
		Do("press PetMenu btn_UpgreadOk");
		Assert.Equal(1, csKey.GetPetMoneyStorageLv());
		Assert.Equal(110, csKey.GetCash());
		// That leaves 5 gems, below the 20 needed for the next level, so the level stays 1 and the
		// shortage message is shown.
		csKey.SubCash(105);
		Do("press PetMenu win_Upgread");
		Do("press PetMenu btn_UpgreadOk");   // 20 gems needed
		Assert.Equal("보석이 부족합니다.", m.Label_UpgreadMain.text);
		Assert.Equal(1, csKey.GetPetMoneyStorageLv());
		NoExceptions();
	}

	[Fact]
	public void RandomPetBoxForThreeGemsShowsThePetAndCloseReturnsToLobby()
	{
		ToLobby();
		PetMenu m = OpenPets();
		Do("press PetMenu win_RndOpen");
		// 120 minus 118 leaves 2 gems, one short of the box price. After AddCash(1), the 3 gems
		// are spent to 0.
		csKey.SubCash(118);
		Do("press PetMenu btn_PetRndOk");   // 2 gems: refused
		Assert.False(m.winBox.activeSelf);
		csKey.AddCash(1);
		Do("press PetMenu btn_PetRndOk");
		Assert.Equal(0, csKey.GetCash());
		Assert.Equal(Manager.GAMEMODE.RndPet, Manager.Instance.GameMode);
		// Collects the indices of every owned pet, using GetPet as the filter over the list's
		// child indices.
		int[] owned = Enumerable.Range(0, m.TM_PetList.childCount).Where(csKey.GetPet).ToArray();   // the won one and the new player's own
		Do("press PetMenu btn_BoxOpen");
		Do("wait 1.2");
		Assert.False(m.go_Box.activeSelf);
		Assert.False(m.winRnd.activeSelf);
		Assert.True(m.btnBoxClose.activeSelf);
		GameObject pet = GameObject.FindGameObjectsWithTag("PET").Single();
		// The shown pet is an instance of the first child model of one owned pet's list entry,
		// named with Instantiate's "(Clone)" suffix.
		Assert.Contains(owned, i => m.TM_PetList.Find("Pet_" + i).GetChild(0).name + "(Clone)" == pet.name);
		Assert.Equal(Pet.STATE.PetMenu, pet.GetComponent<Pet>().State);
		Do("press PetMenu btn_RndBoxClose");
		Assert.Equal(Manager.GAMEMODE.Lobby, Manager.Instance.GameMode);
		// Closing the box returns to the lobby, removes the shown pet and updates the count label
		// to the number of owned pets.
		Assert.StartsWith("펫 " + owned.Length + " /", m.PetTotalCount.text);
		Assert.False(m.winBox.activeSelf);
		Assert.Empty(GameObject.FindGameObjectsWithTag("PET"));
		NoExceptions();
	}

	[Fact]
	public void PetAwakeningRaisesLevelWithMoneyOrGems()
	{
		ToLobby();
		csKey.SetStory(1, true);
		PetMenu m = OpenPets();
		Do("press PetMenu SelectPet 0");
		// Pet 0 opens panel 0 of go_win_PetUp, which has no awakening. Pet 5 opens panel 1.
		Assert.True(m.go_win_PetUp[0].activeSelf);   // cannot awaken
		Do("press PetMenu SelectPet 5");   // Pet_Dolem03, +9 attack a level
		Assert.True(m.go_win_PetUp[1].activeSelf);
		Assert.Equal("0 / 20", m.Label_PetUp_Exp.text);
		// With 0 money the press is refused. With 20 money the pet reaches LV 2 and the money is
		// spent to 0.
		Do("press PetMenu btn_PetAngrtUpgerad_Money");   // no money
		Assert.Equal("LV 1", m.Label_PetUp_Lv.text);
		csKey.AddMoney(20);
		Do("press PetMenu btn_PetAngrtUpgerad_Money");
		Assert.Equal("LV 2", m.Label_PetUp_Lv.text);
		Assert.Equal(0, csKey.GetMoney());
		// A gem awakening costs 5 (120 becomes 115). At LV 3, 3 levels times 9 gives 27 attack.
		Do("press PetMenu btn_PetAngrtUpgerad_Cash");
		Assert.Equal("LV 3", m.Label_PetUp_Lv.text);
		Assert.Equal(115, csKey.GetCash());
		Assert.Equal("펫 공격력 : 27", m.Label_PetUp_Current_Power.text);
		NoExceptions();
	}

	[Fact]
	public void BossClearWinsItsPetAndTheBoxShowsIt()
	{
		ToLobby();
		csKey.SetCurrentStage(Ngui.Xml_GetStageNum(1) - 1);   // the first boss stage
		Do("press Ngui btn_start");
		// Allows up to 60 simulated seconds for the boss fight to end and the clear window to
		// open.
		for (int i = 0; i < 60 && !N.winClearWindow.activeSelf; i++) Do("wait 1");
		Assert.True(csKey.GetPet(0));   // Pet_Pugg01
		Assert.True(N.winClearWindow.transform.Find("btn_Open").gameObject.activeSelf);
		Do("press Manager btn_PetBoxOpen");
		Do("wait 1.5");
		Assert.False(Manager.Instance.go_PetBox.activeSelf);
		GameObject pet = GameObject.FindGameObjectsWithTag("PET").Single();
		Assert.Equal("Pet_Pugg01(Clone)", pet.name);
		Assert.Equal(Pet.STATE.PetMenu, pet.GetComponent<Pet>().State);
		Assert.True(N.winNextLevelAlram.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void KillsDuringPlayCountForMissionsWhenTheStageIsSaved()
	{
		ToLobby();
		string saved = csKey.GetString("PP_MISSION");
		Do("press Ngui btn_start");
		// Waits up to 20 simulated seconds for a kill to change the Manager's in-play mission
		// string. The saved PP_MISSION keeps its old value until opening the pause writes the new
		// one.
		for (int i = 0; i < 20 && Manager.Instance.StageMission == saved; i++) Do("wait 1");
		string progress = Manager.Instance.StageMission;
		Assert.NotEqual(saved, progress);
		Assert.Equal(saved, csKey.GetString("PP_MISSION"));
		Do("press Ngui win_PauseOpen");
		Assert.Equal(progress, csKey.GetString("PP_MISSION"));
		NoExceptions();
	}

	[Fact]
	public void DoneMissionIsListedAndPaysItsGemsOnce()
	{
		ToLobby();
		csKey.Set_MissionData("Ravival");   // one revival, as btn_RevivalOk counts it
		Do("press Ngui btn_lobby");
		Do("frames 2");
		// The new-mission badge's first child label counts done missions, which here is the one
		// revival.
		Assert.Equal("1", N.ui_NewMission.transform.GetChild(0).GetComponent<UILabel>().text);
		Do("press Ngui win_MissionOpen");
		Mission mission = N.winMenuWindow[2].GetComponent<Mission>();
		Transform list = mission.transform.GetChild(0);
		// Finds the bar whose MissionNum is n. Single throws if no bar or more than one bar
		// carries that number.
		MissionBar Bar(int n) { return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<MissionBar>()).Single(b => b.MissionNum == n); }
		Assert.Equal("20  개 미션 중    0 완료", mission.Label_MissionCount.text);
		Assert.Equal("1 / 1", Bar(4).Label_MissionPercent.text);
		Bar(3).ui_Btn.SendMessage("OnClick");   // not done
		Assert.Equal(120, csKey.GetCash());
		// Mission 4 at 1/1 pays 5 gems (120 becomes 125) and moves on to 1 / 5. Mission 3 and the
		// repeated press pay nothing because neither is done.
		Bar(4).ui_Btn.SendMessage("OnClick");
		Assert.Equal(125, csKey.GetCash());
		Assert.Equal("1 / 5", Bar(4).Label_MissionPercent.text);
		Bar(4).ui_Btn.SendMessage("OnClick");
		Assert.Equal(125, csKey.GetCash());
		NoExceptions();
	}

	[Fact]
	public void StageRewardsUnlockByHighLevelPageAndPayOnce()
	{
		ToLobby();
		csKey.SetHightLevel(9);   // three boss levels: the rewards of 1 and 3 STAGE
		Do("press Ngui win_Open winStageReaward");
		StageReward r = Find<StageReward>();
		StageRewardUnit U(int i) { return r.List.Find(i.ToString()).GetComponent<StageRewardUnit>(); }
		// With high level 9, reward 1 ("3 STAGE") can be claimed while reward 2 stays locked.
		Assert.True(U(1).go_Btn_Get.activeSelf);
		Assert.True(U(2).go_img_Lock.activeSelf);
		Assert.Equal("3 STAGE", U(1).label_stage.text);
		// Presses the unit object named 0. Its info shows artifact i0 at level 3, and claiming it
		// puts i0_3 in bag slot 0.
		Do("press 0 OnClick");
		Assert.Equal(Ngui.Xml_ArtifactCommentLoad("i0", 3), r.Label_Info.text);
		Do("press 0 btn_ItemGet");
		Assert.Equal("i0_3", csKey.GetBagItem(0));
		Assert.True(U(0).go_img_Get.activeSelf);
		Assert.False(U(0).go_Btn_Get.activeSelf);

		// Unit 5 sits at x 570 on the first page. The next page moves it to -380, a shift of 950.
		// A second press of back leaves it at 570, so paging back stops at the first page.
		Assert.Equal(570f, U(5).transform.localPosition.x);
		Do("press StageReward btn_ViewNext");
		Assert.Equal(-380f, U(5).transform.localPosition.x);
		Do("press StageReward btn_ViewBack");
		Do("press StageReward btn_ViewBack");
		Assert.Equal(570f, U(5).transform.localPosition.x);

		Do("press Ngui btn_lobby");   // claimed stays claimed
		Do("frames 2");
		Do("press Ngui win_Open winStageReaward");
		// The lobby reload makes a new StageReward, so it is looked up again. The claimed and
		// claimable states are read back from the save.
		r = Find<StageReward>();
		Assert.True(U(0).go_img_Get.activeSelf);
		Assert.True(U(1).go_Btn_Get.activeSelf);
		NoExceptions();
	}
}
