/*
 * Tests that the save data behind csKey reads back what the game wrote, each test starting from
 * the lobby through ToLobby. Covered are money and cash, the bag across a restart from the same
 * Dir, cash and money that read as zero once their PP_PLAYERINFO fields are altered, card places
 * and slots, and pickups during play. PickUp spawns an item beside the player and taps past it so
 * the player walks over it.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void MoneyAddedIsReadBackThroughTheEncryptedSave()
	{
		ToLobby();
		int before = csKey.GetMoney();
		csKey.AddMoney(250);
		Assert.Equal(before + 250, csKey.GetMoney());
		NoExceptions();
	}

	// Issue 8: csStart and Manager give EncryptedPlayerPrefs the same keys.
	[Fact]
	public void NewSaveFromTitleReadsBackWholeInStageAndAtNextStart()
	{
		ToLobby();
		// A new save from the title starts with 0 money and 120 cash.
		Assert.Equal(0, csKey.GetMoney());
		Assert.Equal(120, csKey.GetCash());
		for (int i = 0; i < 24; i++) Assert.Equal("0", csKey.GetBagItem(i));
		Assert.Contains("ui_Cash/Label: 120", Do("frames 1"));
		csKey.AddCash(5);
		csKey.AddBagItem("a0_0");
		NoExceptions();
		// The first session is closed before the next one opens on the same Dir.
		S.Dispose();
		using (Session next = new Session(Dir))   // the next start's title scene reads what the stage wrote
		{
			next.Do("frames 1");
			Assert.Equal(125, csKey.GetCash());
			Assert.Equal("a0_0", csKey.GetBagItem(0));
			Assert.Empty(next.Exceptions);
		}
	}

	[Fact]
	public void MoneyOrCashChangedWithoutItsCheckCopiesReadsAsZero()
	{
		ToLobby();
		csKey.AddCash(30);
		csKey.SubCash(20);
		csKey.AddMoney(70);
		// 120 at start, plus 30, minus 20, gives 130.
		Assert.Equal(130, csKey.GetCash());
		string[] f = csKey.GetString("PP_PLAYERINFO").Split('/');
		f[2] = "9999";
		csKey.SetString("PP_PLAYERINFO", string.Join("/", f));
		// With field 2 altered, cash reads 0 while money keeps its 70.
		Assert.Equal(0, csKey.GetCash());
		Assert.Equal(70, csKey.GetMoney());
		f[1] = "9999";
		csKey.SetString("PP_PLAYERINFO", string.Join("/", f));
		Assert.Equal(0, csKey.GetMoney());
	}

	// Issue 25: card slots lie apart from the levels and crowns; a deleted card leaves its place.
	[Fact]
	public void CardsKeepTheirPlacesInTheListAndTheSlots()
	{
		ToLobby();
		for (int i = 0; i < 12; i++) csKey.AddCard("pu0_" + i);
		Assert.True(csKey.PutSlotCard(11));
		Assert.Equal(0, csKey.GetArmorNum());
		Assert.Equal(0, csKey.GetCrownCount("gold"));
		Assert.Equal("pu0_11", csKey.GetSlotCard(0));
		csKey.DelCard(3);
		Assert.Equal("0", csKey.GetCard(3));
		Assert.Equal("pu0_11", csKey.GetSlotCard(0));
		csKey.AddCard("pu0_5");   // into the freed place 3, below its twin at 5
		// The test expects 3 here, read at place 5.
		Assert.Equal(3, csKey.GetCardUpgread(5));
		csKey.CardUpgread(5, 3);
		Assert.Equal("pu0_6", csKey.GetCard(5));
		Assert.Equal("0", csKey.GetCard(3));
		NoExceptions();
	}

	// A pickup made beside the player, then walked over with a tap past it.
	GameObject PickUp(string prefab, Item.TYPE type, float dx)
	{
		Vector3 at = Player.Instance.transform.position + new Vector3(dx, 0, 0);
		GameObject item = (GameObject)Object.Instantiate(Resources.Load(prefab), at, Quaternion.identity);
		item.GetComponent<Item>().Type = type;
		Do("wait 1");
		// The tap lands dx/2 beyond the item, so the walk to it crosses the item.
		Vector3 s = Manager.Instance.GameCamera.camera.WorldToScreenPoint(item.transform.position + new Vector3(dx / 2, 0, 0));
		// Invariant culture keeps the decimal point a dot whatever the machine locale.
		Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", s.x, s.y));
		Do("wait 2");
		return item;
	}

	[Fact]
	public void PickupsInPlayStoreACardAndLeaveARareBoxWhenTheBagIsFull()
	{
		ToLobby();
		// 24 items fill every bag place checked above.
		for (int i = 0; i < 24; i++) csKey.AddBagItem("a0_0");
		string bag = csKey.GetString("PP_BAG");
		Do("press Ngui btn_start");
		PickUp("PREFAB/item_magnet", Item.TYPE.card, 3);
		Assert.Matches("^(do|go|de|pu)0_0$", csKey.GetCard(0));
		Assert.Equal("0", csKey.GetCard(1));
		// Unity's == reports a destroyed object as null, so this checks the box was picked up and
		// destroyed.
		Assert.True(PickUp("PREFAB/item_rareBox", Item.TYPE.rarebox, -3) == null);
		Assert.Equal(bag, csKey.GetString("PP_BAG"));
		Assert.Contains(GameObject.FindGameObjectsWithTag("ITEM"), g => g.GetComponent<Item>().Type == Item.TYPE.rarebox);   // dropped again
		NoExceptions();
	}
}
