// Lobby menus (JOBS 11-15): upgrade window and PlayerState, artifacts and the stage buff, skills,
// costume shop and store, through the handlers that the scene's buttons call.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ST = PlayerState.STATTYPE;

public class MenuTests : GameTest
{
	/// <summary>
	/// StatSum adds up every STATTYPE value, so a buff on any one stat raises it.
	/// </summary>
	static int Stat(ST t) { return PlayerState.Instance.GetPlayerValue(t); }
	static int StatSum() { return Enum.GetValues(typeof(ST)).Cast<ST>().Sum(Stat); }

	void Upgrade(string what, string pay, int times = 1)
	{
		// The two button names are built from the arguments. For example, ("Str", "cash") presses
		// btn_Upgrade_Str with btn_Upgrade_cash, repeated times times.
		for (int i = 0; i < times; i++) Do("press Ngui btn_Upgrade_" + what + " btn_Upgrade_" + pay);
	}

	// A save whose bag lock is not yet bought (PP_PLAYERINFO field 3; a new save has it bought).
	static void LockBag()
	{
		// Assumes PP_PLAYERINFO has at least four '/'-separated fields. With fewer, f[3] throws.
		string[] f = csKey.GetString("PP_PLAYERINFO").Split('/');
		f[3] = "0";
		csKey.SetString("PP_PLAYERINFO", string.Join("/", f));
	}

	[Fact]
	public void UpgradeWithGemsRaisesWeaponLevelAndStatsRefusedWithoutMoney()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		int str = Stat(ST.str), hp = Stat(ST.hp);
		// A new save has no money, so the money upgrade is refused. The gem upgrade costs 5 (120
		// becomes 115) and raises str by Upgread_Stat[1, 1].
		Upgrade("Str", "money");   // a new save has no money
		Assert.Equal(0, csKey.GetWeapone_Lv());
		Upgrade("Str", "cash");
		Assert.Equal(1, csKey.GetWeapone_Lv());
		Assert.Equal(115, csKey.GetCash());
		Assert.Equal(str + PlayerState.Upgread_Stat[1, 1], Stat(ST.str));
		Assert.Equal(Stat(ST.str).ToString(), N.Chr_Stat[2].text);
		// Weapon level 1 is shown as LV 2, one above the saved level.
		Assert.Equal("LV 2", N.Stat_Lv[0].text);
		Assert.Equal(PlayerState.Upgread_Stat[1, 1].ToString(), N.Stat_Label[1].text);

		// 10 money buys armour level 1, spent to 0, and raises hp by Upgread_Stat[1, 0]. The
		// player's live HP follows the stat.
		csKey.AddMoney(10);
		Upgrade("Hp", "money");
		Assert.Equal(0, csKey.GetMoney());
		Assert.Equal(1, csKey.GetArmor_Lv());
		Assert.Equal(hp + PlayerState.Upgread_Stat[1, 0], Stat(ST.hp));
		Assert.Equal(Stat(ST.hp).ToString(), N.Chr_Stat[0].text);
		Assert.Equal("1", N.Chr_Stat[1].text);   // def
		Assert.Equal(Stat(ST.hp), Player.Instance.HP);

		// 115 minus 112 leaves 3 gems, so the armour level stays 1.
		csKey.SubCash(112);
		Upgrade("Hp", "cash");   // 3 gems, 5 needed
		Assert.Equal(1, csKey.GetArmor_Lv());
		Assert.Equal(3, csKey.GetCash());
		NoExceptions();
	}

	[Fact]
	public void CharacterSwitchShowsOtherCharacterLockedUntilBought()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		Assert.Equal(1, csKey.GetPlayerChr());
		// Character 0 is previewed with 120 hp and a lock because it is not bought. Character 1,
		// the save's own, shows 100 hp and no lock.
		Do("press Ngui btn_ChrChangeNext chr@0");
		Assert.Equal("120", N.Chr_Stat[0].text);
		Assert.True(N.go_ChrLock[0].activeSelf);
		Assert.Equal(1, csKey.GetPlayerChr());   // not bought: the save keeps character 1
		Do("press Ngui btn_ChrChangeNext chr@1");
		Assert.Equal("100", N.Chr_Stat[0].text);
		Assert.False(N.go_ChrLock[0].activeSelf);

		csKey.BuyChr(0);
		Do("press Ngui btn_ChrChangeNext chr@0");
		Assert.False(N.go_ChrLock[0].activeSelf);
		// Once character 0 is bought, closing the window saves the character on show.
		Do("press Ngui win_UpgradeClose");
		Assert.Equal(0, csKey.GetPlayerChr());
		NoExceptions();
	}

	[Fact]
	public void EquippedArtifactAddsItsStatAndUnequipReturnsIt()
	{
		ToLobby();
		csKey.AddBagItem("c0_0");   // attack +3 at lv 1
		csKey.AddBagItem("c1_0");
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_Item");
		// Saved level index 0 is shown as lv 1.
		Assert.Equal("lv 1", N.BagItem.transform.Find("Bagitem_0").GetChild(0).GetComponent<UILabel>().text);
		int str = Stat(ST.str);
		// Equipping moves the artifact from bag slot 0 to slot 0, leaves "0" in the bag and adds
		// its 3 attack to str and to the label.
		Do("press Ngui btn_Upgread_item_bag0 Bagitem_0");
		Assert.Equal("공격력 + 3", N.Label_ClearBounsComment.text);
		Do("press Ngui btn_Upgread_item_bag_equip");
		Assert.Equal("c0_0", csKey.GetSlotItem(0));
		Assert.Equal("0", csKey.GetBagItem(0));
		Assert.True(N.SlotItem[0].activeSelf);
		Assert.Equal(str + 3, Stat(ST.str));
		Assert.Equal((str + 3).ToString(), N.Chr_Stat[2].text);

		// The refusal leaves the bag window open, c1_0 in bag slot 1 and slot 1 empty.
		Do("press Ngui btn_Upgread_item_bag0 Bagitem_1");   // a second attack artifact is refused
		Do("press Ngui btn_Upgread_item_bag_equip");
		Assert.True(N.winBag[0].activeSelf);
		Assert.Equal("c1_0", csKey.GetBagItem(1));
		Assert.Equal("0", csKey.GetSlotItem(1));

		// Unequipping puts c0_0 back in the empty bag slot 0 and takes the 3 attack away again.
		Do("press Ngui ui_Upgread_slotItemDel 0");
		Assert.Equal("0", csKey.GetSlotItem(0));
		Assert.Equal("c0_0", csKey.GetBagItem(0));
		Assert.Equal(str, Stat(ST.str));
		NoExceptions();
	}

	[Fact]
	public void ArtifactUpgradeNeedsMoneyAndDeleteSellsIt()
	{
		ToLobby();
		csKey.AddBagItem("c0_0");
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_Item");
		Do("press Ngui btn_Upgread_item_bag0 Bagitem_0");
		Do("press Ngui win_questionUpgread_open");
		Assert.Equal("100", N.Bag_Label[1].text);
		// With no money the 100 upgrade is refused and the item stays c0_0. After AddMoney(100) it
		// becomes c0_1, shown as lv 2, and the money is spent to 0.
		Do("press Ngui btn_upgread_item_bag_upgread");
		Assert.Equal("돈이 부족합니다.", N.Bag_Label[2].text);
		Assert.Equal("c0_0", csKey.GetBagItem(0));
		csKey.AddMoney(100);
		Do("press Ngui btn_upgread_item_bag_upgread");
		Assert.Equal("c0_1", csKey.GetBagItem(0));
		Assert.Equal(0, csKey.GetMoney());
		Assert.Equal("lv 2", N.BagItem.transform.Find("Bagitem_0").GetChild(0).GetComponent<UILabel>().text);

		int exp = csKey.GetArtifactRndExp();
		// Deleting sells the lv 2 artifact for 100 money and adds 1 to the draw experience.
		Do("press Ngui btn_Upgread_item_bag_del");
		Assert.Equal("0", csKey.GetBagItem(0));
		Assert.Equal(100, csKey.GetMoney());
		Assert.Equal(exp + 1, csKey.GetArtifactRndExp());
		NoExceptions();
	}

	[Fact]
	public void GemDrawGivesArtifactOfLevelThreeOrMoreForTenGems()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		int exp = csKey.GetArtifactRndExp();
		Do("press Ngui win_ItemCashRnd_Open");
		// A draw costs 10 gems (120 becomes 110). The item's level index is 2 to 7, and the draw
		// experience rises by 1.
		Do("press Ngui btn_itemCashRnd_Ok");
		string item = csKey.GetBagItem(0);
		Assert.InRange(int.Parse(item.Split('_')[1]), 2, 7);   // shown as lv 3 to 8
		Assert.Equal(110, csKey.GetCash());
		Assert.False(N.winItemCashRnd.activeSelf);
		Assert.Equal(exp + 1, csKey.GetArtifactRndExp());

		Do("press Ngui win_ItemCashRnd_Open");
		// Spending the gathered chance allows level index 8 as well and resets the experience to
		// 0.
		Do("press Ngui btn_ItemCashSelectItem");   // spend the gathered chance
		Assert.Equal("btn_check_green", N.Sp_CashRndOK.GetComponent<UISprite>().spriteName);
		Do("press Ngui btn_itemCashRnd_Ok");
		Assert.InRange(int.Parse(csKey.GetBagItem(1).Split('_')[1]), 2, 8);
		Assert.Equal(0, csKey.GetArtifactRndExp());

		// The second draw also cost 10 (110 becomes 100), so 95 more leaves 5, and the 10-gem draw
		// is refused.
		csKey.SubCash(95);
		Do("press Ngui win_ItemCashRnd_Open");
		Do("press Ngui btn_itemCashRnd_Ok");   // 5 gems: refused
		Assert.Equal("0", csKey.GetBagItem(2));
		Assert.Equal(5, csKey.GetCash());
		NoExceptions();
	}

	[Fact]
	public void StageBuffRaisesItsStatForThirtySeconds()
	{
		ToLobby();
		// The buff raises the stat sum while still active at 25 s. By 31 s it has ended, the sum
		// is back to the start value and the timer is hidden.
		int before = StatSum();
		Do("press Ngui btn_start");
		Assert.True(N.winArtfactBuff.activeSelf);
		string code = csKey.GetBuffCode();
		Assert.Equal(Ngui.Xml_ArtifactCommentLoad(code, 6), N.lable_ArtfactBuff.text);
		Assert.True(StatSum() > before);
		Assert.True(N.go_BuffTimer.activeSelf);
		Do("wait 25");
		Assert.True(StatSum() > before);
		Do("wait 6");
		Assert.Equal(before, StatSum());
		Assert.False(N.go_BuffTimer.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void SkillUnlocksAtItsWeaponAndArmourLevelsAndCanThenBeSelected()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_Skill");
		// Skill 2 is still locked at these levels, so the info reports low level and select slot 1
		// keeps skill 1.
		Do("press Ngui btn_SelectSkill 2");   // rest: weapon and armour lv 5 (XML/Skill)
		Assert.Contains("레벨이 낮아", N.cSkillInfo.Label_Info.text);
		Assert.Equal(1, csKey.GetSelectSkill(1));
		Do("press Ngui btn_Stat");
		// Five weapon and four armour upgrades keep skill 2 locked at -1. The fifth armour upgrade
		// unlocks it at level 0.
		Upgrade("Str", "cash", 5);
		Upgrade("Hp", "cash", 4);
		Assert.Equal(-1, csKey.GetSkillLv(2));
		Upgrade("Hp", "cash");
		Assert.Equal(0, csKey.GetSkillLv(2));
		Do("press Ngui btn_Skill");
		Do("press Ngui btn_SelectSkill 2");
		Assert.Equal("휴식하기   LV - 1", N.cSkillInfo.Label_Name.text);
		// Selecting the unlocked skill puts it in one of the two select slots. Its button shows
		// level 0 as LV 1.
		Assert.Contains(2, new[] { csKey.GetSelectSkill(0), csKey.GetSelectSkill(1) });
		Assert.Equal("LV 1", N.ui_SkillBtn[2].transform.Find("Label_LV").GetComponent<UILabel>().text);
		NoExceptions();
	}

	[Fact]
	public void CostumeBoughtWithGemsIsWornWithItsPreviewAndStats()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_CostumeShop");
		Costume c = Find<Costume>();
		Assert.True(c.Preview[0].activeSelf);
		// Costume 1 costs 200. With 120 gems the purchase is refused; after AddCash(100), 220 pays
		// for it and leaves 20.
		Do("press Costume btn_Selection 1");   // not owned: the buy window asks 200 gems
		Assert.True(c.go_winBuy.activeSelf);
		Assert.Equal("x 200", c.Label_BuyCash.text);
		Do("press Costume btn_Buy");
		Assert.True(csKey.GetCostume(1) < 0);
		Assert.Equal(120, csKey.GetCash());
		csKey.AddCash(100);
		int hp = Stat(ST.hp);
		Do("press Costume btn_Buy");
		Assert.Equal(20, csKey.GetCash());
		Assert.Equal(1, csKey.GetSelectCostume());
		Assert.False(c.go_winBuy.activeSelf);
		// Only preview 1 is shown, and the costume raises hp. Choosing the owned costume 0 shows
		// preview 0 and returns hp to its earlier value.
		Assert.Equal(new[] { false, true, false, false }, c.Preview.Select(p => p.activeSelf).ToArray());
		Assert.True(Stat(ST.hp) > hp);
		Assert.Equal(Stat(ST.hp).ToString(), N.Chr_Stat[0].text);
		Do("press Costume btn_Selection 0");
		Assert.Equal(0, csKey.GetSelectCostume());
		Assert.Equal(new[] { true, false, false, false }, c.Preview.Select(p => p.activeSelf).ToArray());
		Assert.Equal(hp, Stat(ST.hp));
		NoExceptions();
	}

	[Fact]
	public void CostumePagesAndPreviewShowStatsWithoutBuying()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_CostumeShop");
		Costume c = Find<Costume>();
		// The first page hides buy button 3 and the next page hides button 0. Back shows button 0
		// again.
		Assert.False(c.img_btn_Buy[3].gameObject.activeSelf);
		Do("press Costume btn_Next");
		Assert.True(c.img_btn_Buy[3].gameObject.activeSelf);
		Assert.False(c.img_btn_Buy[0].gameObject.activeSelf);
		Do("press Costume btn_Back");
		Assert.True(c.img_btn_Buy[0].gameObject.activeSelf);
		// Previewing costume 2 shows 110 hp without buying it. After closing, the hp stat is 100
		// again.
		Do("press Costume btn_Preview 2");
		Assert.Equal("110", N.Chr_Stat[0].text);
		Assert.True(csKey.GetCostume(2) < 0);
		Do("press Ngui win_UpgradeClose");
		Assert.Equal(100, Stat(ST.hp));
		NoExceptions();
	}

	[Fact]
	public void StorePurchasesAndOfferwallGrantNothing()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_Store");
		// In this build these purchase buttons and the free-gems button leave the gems at 120 and
		// set no artifact choice.
		Do("press Ngui btn_Inapp 0");
		Do("press Ngui btn_Inapp 2");
		Do("press Ngui btn_FreeCash");
		Assert.Equal(120, csKey.GetCash());
		Assert.False(csKey.GetInappAtfChose());
		NoExceptions();
	}

	[Fact]
	public void BagLockBoughtForFiveHundredGemsOpensTheThirdSlot()
	{
		ToLobby();
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_Store");
		GameObject offer = Find<BuyHide>().gameObject;   // the store's video ad, which a paying player no longer sees
		Assert.True(offer.activeSelf);   // a new save has not paid
		csKey.BuyBag(2);   // paid in the store: set here by the test alone
		// Pressing btn_Item and then btn_Store reopens the store, which now hides the video offer.
		Do("press Ngui btn_Item");
		Do("press Ngui btn_Store");
		Assert.False(offer.activeSelf);
		Do("press Ngui win_UpgradeClose");
		// Locks the bag again so the third slot needs buying.
		LockBag();

		foreach (string a in new[] { "a0_0", "b0_0", "c0_0" }) csKey.AddBagItem(a);
		Do("press Ngui win_UpgradeOpen");
		Do("press Ngui btn_Item");
		// The first two artifacts are equipped. The third is refused, so slot 2 stays empty and
		// c0_0 stays in bag slot 2.
		for (int i = 0; i < 3; i++)
		{
			Do("press Ngui btn_Upgread_item_bag0 Bagitem_" + i);
			Do("press Ngui btn_Upgread_item_bag_equip");
		}
		Assert.Equal("0", csKey.GetSlotItem(2));
		Assert.Equal("c0_0", csKey.GetBagItem(2));
		Do("press Ngui btn_Inapp 3");
		Assert.True(N.winInappLock.activeSelf);
		// With 120 gems the 500-gem lock is refused. After AddCash(400), 520 pays for it and
		// leaves 20, and the window closes.
		Do("press Ngui btn_Inapp_Lock");   // 120 gems
		Assert.Equal(0, csKey.GetBuyBag());
		csKey.AddCash(400);
		Do("press Ngui btn_Inapp_Lock");
		Assert.Equal(1, csKey.GetBuyBag());
		Assert.Equal(20, csKey.GetCash());
		Assert.False(N.winInappLock.activeSelf);
		Do("press Ngui btn_Upgread_item_bag0 Bagitem_2");
		Do("press Ngui btn_Upgread_item_bag_equip");
		Assert.Equal("c0_0", csKey.GetSlotItem(2));
		NoExceptions();
	}

	[Fact]
	public void PaidArtifactChooserPutsTheChosenArtifactInTheBag()
	{
		ToLobby();
		csKey.SetInappAtfChose(true);   // what a verified purchase of mobs_coin2 leaves (csWeb.Receipt)
		Do("press Ngui btn_lobby");
		Do("frames 2");
		Assert.True(N.go_btnPresent.activeSelf);
		Do("press Ngui win_InappAtfChose");
		Inapp_Artfect chooser = Find<Inapp_Artfect>();
		// With nothing chosen, OK keeps the paid choice and leaves the bag empty.
		Do("press Inapp_Artfect btn_ChooseOk");   // nothing chosen yet: the paid choice stays
		Assert.True(csKey.GetInappAtfChose());
		Assert.Equal("0", csKey.GetBagItem(0));
		Do("press c2_9 OnClick");   // the unit's button
		Assert.Equal("공격력 + 90", chooser.Label_info.text);
		// 24 artifacts in the empty bag fill it, so OK is refused. Deleting slot 5 frees the place
		// where the chosen c2_9 then goes, and the paid choice is cleared.
		for (int i = 0; i < 24; i++) csKey.AddBagItem("a0_0");
		Do("press Inapp_Artfect win_ChooseOpen");
		Do("press Inapp_Artfect btn_ChooseOk");   // full bag: refused
		Assert.True(csKey.GetInappAtfChose());
		csKey.DelBagItem(5);
		Do("press Inapp_Artfect btn_ChooseOk");
		Assert.Equal("c2_9", csKey.GetBagItem(5));
		Assert.False(csKey.GetInappAtfChose());
		Assert.False(N.winInappAtfChose.activeSelf);
		Assert.False(chooser.go_winChoose.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void FollowTextAtAFixedPointStartsWithoutTargetOrCamera()
	{
		ToLobby();
		GameObject text = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PREFAB/ui_damageText"), Vector3.zero, Quaternion.identity);
		FollowText f = text.GetComponent<FollowText>();
		f.Pos_Target = Player.Instance.transform.position;   // a fixed point, no camera yet
		Do("frames 1");
		// Without a camera the text is held at y 1000. Once gameCamera is set, the next frame
		// moves it from there.
		Assert.Equal(1000f, text.transform.localPosition.y);   // kept off screen until it has one
		f.gameCamera = M.GameCamera.camera;
		Do("frames 1");
		Assert.NotEqual(1000f, text.transform.localPosition.y);
		NoExceptions();
	}
}
