// The engine's part of the game's scenes, which are not written as files: builds the title scene
// ("Loading") and the stage scene ("stage"/"Stage") from the game's own components, gives every
// reference a scene would set a blank placeholder (one reflection pass plus the table below), and
// says what the prefabs loaded from Resources hold beyond their placeholder art.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;

public static class Scenes
{
	public const string Title = "Loading";

	// What reflection cannot know, by "Type.field" (or "Type.field[i]", or "Type" for the object itself):
	// [n] array length, - starts inactive, ! left empty (set at run time), +Comp a component on the
	// placeholder, new a placeholder for a game component field, ^Key under another placeholder,
	// =Key the component of that placeholder, @x,y,z local position, prefab=path a Resources prefab, on
	// starts active (objects named win... start inactive), any other word a child the code finds by name
	// or index (a/b:Comp+Comp, name- inactive, name:UILabel=text).
	static readonly string[] Table =
	{
		"csStart.Teaser [2]", "csStart.btnStart -", "csStart.winTestId -",
		"Manager.GroundMap [2]", "Manager.go_PetBox +Animation", "Manager.GameCamera !", "Manager.go_Player !", "Manager.go_DamageText !",
		"Manager.cPetMenu =Ngui.winPet",
		"Ngui.Boss_Hp [3] - +FollowText +BossHpBar", "Ngui.winMenu on +lobby", "Ngui.winMenuWindow [5] -", "Ngui.winMenuWindow[2] +Mission",
		"Ngui.winUpgradMenu [5] - ^Ngui.winMenuWindow[0]", "Ngui.winUpgradMenu[4] +Costume", "Ngui.cSkillInfo new ^Ngui.winUpgradMenu[2]",
		"Ngui.winUpgradMenu[3] btn_TapJoyVideo:btn_TapJoyVideo+BuyHide",   // the store's video ad button, gone once paid
		"Ngui.ui_SkillBtn [6] +UISprite Label_LV:UILabel ^Ngui.winUpgradMenu[2]", "Ngui.winRivival - Label_txt:UILabel",
		"Ngui.winClearWindow - ChrFBX:TimesScale btn_Open",
		"Ngui.winNextLevelAlram - Label_newPet AlramLabel/Label_Clear0 AlramLabel/Label_Clear1 AlramLabel/Label_Clear2",
		"Ngui.winItemCashRnd - Label_Main:UILabel", "Ngui.winInappAtfChose - +Inapp_Artfect", "Ngui.winStageReaward - +StageReward",
		"Ngui.ui_KillBar 0 1 Label_Stage:UILabel ^Ngui.ui_inGame", "Ngui.HP ^Ngui.ui_inGame", "Ngui.HP_Label ^Ngui.ui_inGame",
		"Ngui.inGame_Money ^Ngui.ui_inGame", "Ngui.ui_MoneyBouns ^Ngui.ui_inGame", "Ngui.Laber_ItemCashRndExp [4] ^Ngui.winItemCashRnd",
		"Ngui.ui_ItemCashRndExp [4] ^Ngui.winItemCashRnd", "Ngui.ui_ClearStage -", "Ngui.ui_Cash Label:UILabel",
		"Ngui.Sp_CashRndOK +UISprite +UIButton ^Ngui.winItemCashRnd", "Ngui.winBag [3]", "Ngui.Bag_Label [3] ^Ngui.winBag[2]",
		"Ngui.Chr_Stat [3] ^Ngui.winUpgradMenu[0]", "Ngui.Stat_Label [3] ^Ngui.winUpgradMenu[0]", "Ngui.Stat_Money_Label [2] ^Ngui.winUpgradMenu[0]",
		"Ngui.Stat_Cash_Label [2] ^Ngui.winUpgradMenu[0]", "Ngui.Stat_Lv [2] ^Ngui.winUpgradMenu[0]", "Ngui.Stat_Icon [2] ^Ngui.winUpgradMenu[0]",
		"Ngui.Stat_Main +TweenScale ^Ngui.winUpgradMenu[0]", "Ngui.Stat_TypeIcon ^Ngui.winUpgradMenu[0]",
		"Ngui.Stat_TypeLabel ^Ngui.winUpgradMenu[0]", "Ngui.Label_ClearBounsComment ^Ngui.winMenuWindow[0]", "Ngui.BagItem ^Ngui.winUpgradMenu[1]",
		"Ngui.BagItemSelect ^Ngui.winUpgradMenu[1]", "Ngui.ui_NewItem Label:UILabel", "Ngui.ui_NewMission Label:UILabel=0", "Ngui.ui_NewSkill [7]",
		"Ngui.ui_NewUpgread [2]", "Ngui.go_btnRevival - Cash:UISprite ^Ngui.winRivival", "Ngui.go_RevivalAdShow [2] - ^Ngui.winRivival",
		"Ngui.ui_KingSpeech -", "Ngui.KingSpeech_Label ^Ngui.ui_KingSpeech",
		"Ngui.SlotItem [3] +UISprite +UIButton Label:UILabel ^Ngui.winUpgradMenu[1]", "Ngui.Label_CrownCount [4] ^Ngui.winClearWindow",
		"Ngui.Label_CrownCount[1] ^Ngui.winRivival", "Ngui.Label_CrownCount[3] ^Ngui.winRivival", "Ngui.lable_ArtfactBuff ^Ngui.winArtfactBuff",
		"Ngui.img_ArtfactBuff ^Ngui.winArtfactBuff", "Ngui.SpawnCount_Lebel ^Ngui.winMenuWindow[3]", "Ngui.go_BuffTimer - Sprite:UISprite",
		"Ngui.winPet - +PetMenu", "Ngui.go_GameText [3] -", "Ngui.go_btnPresent - win_Present-", "Ngui.ui_CartIn new -", "Ngui.go_END -",
		"Ngui.go_btn_Sound [2] +UISprite +UIButton ^Ngui.winMenuWindow[3]", "Ngui.go_ChrLock [1]", "Ngui.ui_ChrFbx +PlayerEtcTm",
		"Ngui.ui_btnStart +UISprite 0:UISprite 1:UISprite", "Ngui.RevivalCashCount ^Ngui.go_btnRevival/Cash",
		"PetMenu.go_win_PetUp [3]", "PetMenu.Label_PetUp_Price [2]", "PetMenu.Label_AddMoney +TweenAlpha +TweenPosition",
		"PetMenu.Label_UpgreadAmount [2] ^PetMenu.go_winUpgread", "PetMenu.Label_UpgreadPrice ^PetMenu.go_winUpgread",
		"PetMenu.Label_UpgreadMain ^PetMenu.go_winUpgread", "PetMenu.Tuto -", "PetMenu.winRnd -", "PetMenu.winBox -", "PetMenu.btnBoxClose -",
		"PetMenu.go_Box +Animation ^PetMenu.winBox",
		"PetMenuUnit.Menu =Ngui.winPet",
		"Costume.img_btn_Buy [4] +UIButton", "Costume.Preview [4]", "Costume.go_ImgCash [4]", "Costume.go_In [4]", "Costume.go_Out [4]",
		"Costume.go_winBuy - +TweenScale", "Costume.go_winConstum on +TweenScale", "Costume.go_btnCostumeChange [2]",
		"Inapp_Artfect.go_winChoose -", "Mission List",
		"Player.Mtl_Player [3]", "Player.ChrList [2] +Animator +PlayerEtcTm", "Player.TM_Head [2]", "Player.TM_R_Hand [2]", "Player.Forward @0,0,1",
		"Player.TM_AttackPoint @0,0,1", "Player.TM_ThrowPoint @0,1,0", "Player.ui_ItemMode_Magnet -", "Player.TargetMob !", "Player.TargetMob_two !",
		"Player.go_Weapon !", "Player.ChangeBone !",
		"PlayerEtcTm.TM_Head [2]", "PlayerEtcTm.TM_R_Hand [2]", "PlayerEtcTm.Go_PlayerList [2]",
		"FollowText.gameCamera !", "FollowText.uiCamera !", "FollowText.Tm_Target !", "FollowObject.TM_FollowTarget !", "N_Multiplay.Dummy !",
		"Dummy.DummyAni !", "Billboard.Camera !",
		"Monster AniObj/AniObj:Renderer", "Monster.AniObj +Animation", "Monster.go_Shadow +Renderer", "Monster.tm_AttackPoint +BoxCollider @0,0,0.5",
		"Monster.Throw prefab=PREFAB/throw_mob", "Monster.TargetMob !", "Monster.Skill_SpawnMob !", "Monster.GuardianHelmetPoint @0,1.5,0",
		"Pet.AniObj +Animation", "Pet.Throw prefab=PREFAB/throw_pickax01",
		"Partner.AniObj +Animation", "Partner.Forward @0,0,1", "Partner.TargetMob !",
		"ThrowWeapon Point", "ThrowWeapon.Weapon +Renderer", "ThrowWeapon.Target !",
		"MissionBar.ui_star [3]", "MissionBar.ui_Btn +UISprite +UIButton +BoxCollider +UIButtonScale",
	};

	static Dictionary<string, string[]> spec;
	// Placeholders of the scene being built, by "Type.field[i]", so that other fields can refer to them.
	static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
	static readonly List<(GameObject, string)> later = new List<(GameObject, string)>();
	static readonly Assembly game = typeof(Manager).Assembly;

	public static void Install()
	{
		EngineHost.SceneLoader = Load;
		Prefabs();
	}

	public static void Load(string name)
	{
		made.Clear();
		later.Clear();
		if (name == Title) BuildTitle();
		else if (name == "stage" || name == "Stage") BuildStage();
		else Debug.Log("no scene named " + name);
		foreach ((GameObject go, string parent) in later) go.transform.SetParent(Placeholder(parent), false);
	}

	static void BuildTitle()
	{
		GameObject info = new GameObject("0_StartInfo");
		Add(Child(info, "KEY"), typeof(csStart));
		Child(info, "0_KEY").AddComponent<AudioSource>();
		MakeCamera();
	}

	static void BuildStage()
	{
		GameObject manager = new GameObject("0_Manager");
		GameObject cam = MakeCamera();
		cam.transform.SetParent(manager.transform, true);
		GameObject ground = new GameObject("Ground") { tag = "GROUND" };
		ground.transform.position = new Vector3(9f, -0.5f, 5.5f);
		ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

		Add(new GameObject("Ngui"), typeof(Ngui), typeof(SkillChange));
		GameObject player = new GameObject("1_Player") { tag = "USER" };
		player.transform.position = new Vector3(9f, 0f, 5.5f);
		player.AddComponent<BoxCollider>().isTrigger = true;
		Add(player, typeof(Player), typeof(ANI), typeof(AI_Rule));

		manager.AddComponent<AudioSource>();
		Manager m = (Manager)Add(manager, typeof(Manager), typeof(FX), typeof(csSound));
		m.GameCamera = cam;
		m.go_Player = player;
		for (int i = 0; i < 16; i++)   // four corners of the ground, four points each
		{
			Transform p = new GameObject("SpawnPoint_" + i).transform;
			p.SetParent(m.SpawnPoint, false);
			p.localPosition = new Vector3(i / 4 % 3 == 0 ? 2.5f + i % 4 : 15.5f - i % 4, 0f, i / 4 < 2 ? 10f : 1f);
		}
		Add(new GameObject("csWeb"), typeof(csWeb));
		Add(new GameObject("N_Multiplay"), typeof(N_Multiplay));
		Add(new GameObject("PlayerState"), typeof(PlayerState));
		Add(new GameObject("2_Map"), typeof(Map), typeof(Ground), typeof(Stage), typeof(Navigation));
		new GameObject("3_Editbox");
		new GameObject("4_ObjectPool");

		// The pet window's list: one unit per entry of the save's PP_PET, the bosses' pets of the spawn data
		// first, then blank placeholder pets.
		PetMenu menu = made["Ngui.winPet"].GetComponent<PetMenu>();
		List<string> pets = PetNames();
		int count = csKey.GetString("PP_PET").Split('/').Length - 1;
		for (int n = 0; n < count; n++)
		{
			string pet = n < pets.Count ? pets[n] : "Pet_Blank" + n;
			GameObject unit = Child(menu.TM_PetList.gameObject, "Pet_" + n);
			GameObject model = Child(unit, pet);
			model.AddComponent<Animation>();
			Child(model, pet).AddComponent<Renderer>();
			Add(unit, typeof(PetMenuUnit));
		}
		// The bag window's 24 slots.
		GameObject bag = made["Ngui.BagItem"];
		for (int i = 0; i < 24; i++)
		{
			GameObject slot = Child(bag, "Bagitem_" + i);
			slot.AddComponent<UISprite>(); slot.AddComponent<UIButton>();
			Child(slot, "Label").AddComponent<UILabel>();
		}
	}

	static List<string> PetNames()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(((TextAsset)Resources.Load("XML/Mob_Spawn_0", typeof(TextAsset))).text);
		List<string> names = new List<string>();
		foreach (XmlNode boss in doc.SelectNodes("//BOSS"))
		{
			string pet = "Pet_" + boss.InnerText.Split('@')[0].Split('_')[1];
			if (!names.Contains(pet)) names.Add(pet);
		}
		return names;
	}

	static GameObject MakeCamera()
	{
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(9f, 10f, 5.5f);
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		return cam;
	}

	// What the prefabs hold beyond their placeholder art (a Renderer), by path prefix.
	static void Prefabs()
	{
		var p = Resources.Prefabs;
		p.Clear();
		p["PREFAB/mob_"] = go =>
		{
			go.tag = "MOB";
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<NetObjectNumber>();
			BoxCollider hit = ((Monster)Add(go, typeof(Monster))).tm_AttackPoint.GetComponent<BoxCollider>();   // a spear's thrust
			hit.tag = "ATTACKPOINT"; hit.isTrigger = true; hit.enabled = false;
			if (go.name.Contains("_big")) go.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		};
		p["PREFAB/throw_"] = go => Throw(go, ThrowWeapon.TARGETTYPE.mob);
		p["PREFAB/throw_mob"] = go => Throw(go, ThrowWeapon.TARGETTYPE.player);
		p["PREFAB/item_"] = go => MakeItem(go, Array.IndexOf(new[] { "", "item_money", "item_magnet", "item_potion01", "", "item_rareBox", "item_cart01", "", "", "", "item_Cash", "item_puggBox" }, go.name));
		p["PREFAB/item_bounsBox"] = go => Box(go, BonusItem.TYPE.Bouns);
		p["PREFAB/item_ClearBox"] = go => Box(go, BonusItem.TYPE.Clear);
		p["PREFAB/item_crown"] = go => { };
		p["PREFAB/Partner_"] = go =>
		{
			MakeItem(go, (int)global::Item.TYPE.partner);
			((Partner)Add(go, typeof(Partner))).HP = 2;   // a prefab sets its hp; 0 would leave it unhurtable
		};
		p["PREFAB/Pet/"] = go =>
		{
			go.tag = "PET";
			Pet pet = (Pet)Add(go, typeof(Pet));
			pet.RunSpeed = 3.5f;         // the player's pace
			pet.AttackRunSpeed = 5f;     // faster at a monster
		};
		p["PREFAB/Dummy_Player"] = go => { go.AddComponent<Animator>(); Add(go, typeof(Dummy), typeof(ANI)); };
		p["PREFAB/Weapon/item_weapon"] = go => Child(go, "Point");
		p["PREFAB/ui_damageText"] = DamageText;
		p["PREFAB/ui_PlayerdamageText"] = go => { DamageText(go); go.AddComponent<DestroyTime>().LifeTime = 1f; };
		p["PREFAB/ngui_MissionBar"] = go => Add(go, typeof(MissionBar));
		p["PREFAB/ngui_StageRewardUnit"] = go => { go.AddComponent<UIButton>(); Add(go, typeof(StageRewardUnit)); };
		p["PREFAB/ui_ArtfactUnit"] = go =>
		{
			go.AddComponent<UISprite>(); go.AddComponent<UIButton>();
			Child(go, "img").AddComponent<UISprite>();
			Child(go, "Label").AddComponent<UILabel>();
		};
		p["PREFAB/ui_footPrint"] = go => go.tag = "FOOTPRINT";
		p["PREFAB/bg_obj_"] = go => go.tag = "MAPOBJ";
		p["PREFAB/ui_NaviBox"] = go => { go.tag = "NAVIBOX"; Child(go, "Box"); };
		p["PREFAB/ui_NaviFindBox"] = go => go.tag = "NAVIFINDBOX";
		p["FX/"] = go =>
		{
			go.tag = "FX";
			go.AddComponent<ParticleSystem>();
			// Pooled effects (FX.Initialize) hide themselves for reuse; the others go away.
			if (go.name.StartsWith("fx_HitMonster") || go.name == "fx_potion01" || go.name == "fx_GroundIce") go.AddComponent<Hide_Time>();
			else go.AddComponent<DestroyTime>().LifeTime = 1f;
		};
	}

	static void Throw(GameObject go, ThrowWeapon.TARGETTYPE target)
	{
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<NetObjectNumber>();
		((ThrowWeapon)Add(go, typeof(ThrowWeapon))).TargetType = target;
	}

	static void MakeItem(GameObject go, int type)
	{
		go.tag = type == (int)global::Item.TYPE.cart ? "CART" : "ITEM";
		go.AddComponent<BoxCollider>().isTrigger = true;
		DestroyTime life = go.AddComponent<DestroyTime>();
		life.LifeTime = 10f;
		life.enabled = type != (int)global::Item.TYPE.money;   // money goes back to its pool instead
		((global::Item)Add(go, typeof(global::Item))).Type = (global::Item.TYPE)Math.Max(type, 0);
	}

	static void Box(GameObject go, BonusItem.TYPE type)
	{
		go.tag = "BONUSBOX";
		go.AddComponent<BoxCollider>().isTrigger = true;
		((BonusItem)Add(go, typeof(BonusItem))).Type = type;
	}

	static void DamageText(GameObject go)
	{
		GameObject label = Child(go, "Label");
		label.AddComponent<UILabel>(); label.AddComponent<TweenAlpha>(); label.AddComponent<TweenScale>();
		Add(go, typeof(FollowText));
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// Adds the components and fills what a scene would have set on them; returns the first.
	static Component Add(GameObject go, params Type[] types)
	{
		Component first = null;
		foreach (Type t in types)
		{
			Component c = go.AddComponent(t);
			first = first ?? c;
			Fill(c);
		}
		return first;
	}

	static string[] Spec(string key)
	{
		if (spec == null)
		{
			spec = new Dictionary<string, string[]>();
			foreach (string line in Table)
			{
				string[] w = line.Split(' ');
				spec[w[0]] = w[1..];
			}
		}
		return spec.TryGetValue(key, out string[] s) ? s : new string[0];
	}

	// Unity's deserialisation: strings, arrays and lists are never null; references the scene sets get
	// a blank placeholder (engine, NGUI and GameObject types; game components only where the table says).
	static void Fill(Component owner)
	{
		Type type = owner.GetType();
		for (Type t = type; t.Assembly == game; t = t.BaseType)
			foreach (string w in Spec(t.Name)) Children(owner.gameObject, w);
		foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.DeclaringType.Assembly != game || f.IsInitOnly || f.GetValue(owner) != null) continue;
			string key = f.DeclaringType.Name + "." + f.Name;
			string[] s = Spec(key);
			if (Array.IndexOf(s, "!") >= 0) continue;
			Type ft = f.FieldType;
			if (ft == typeof(string)) f.SetValue(owner, "");
			else if (ft.IsArray)
			{
				string len = Array.Find(s, w => w.StartsWith("["));
				Array a = Array.CreateInstance(ft.GetElementType(), len == null ? 0 : int.Parse(len.Trim('[', ']')));
				for (int i = 0; i < a.Length; i++) a.SetValue(Make(owner, f.Name + "[" + i + "]", ft.GetElementType(), key + "[" + i + "]", s), i);
				f.SetValue(owner, a);
			}
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(owner, Activator.CreateInstance(ft));
			else f.SetValue(owner, Make(owner, f.Name, ft, key, new string[0]));
		}
	}

	static object Make(Component owner, string name, Type type, string key, string[] s)
	{
		if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
		if (type == typeof(Material)) return new Material();
		List<string> words = new List<string>(Spec(key));
		words.AddRange(s);
		string share = words.Find(w => w.StartsWith("=")), prefab = words.Find(w => w.StartsWith("prefab="));
		if (share != null) return made[share.Substring(1)].GetComponent(type);
		if (prefab != null) return Resources.Load(prefab.Substring(7));
		bool gameType = type.Assembly == game;
		if (!(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && (!gameType || words.Contains("new")))) return null;

		string parent = words.Find(w => w.StartsWith("^"));
		Transform at = parent == null ? owner.transform : Placeholder(parent.Substring(1));
		GameObject go = (at ?? owner.transform).Find(name)?.gameObject ?? Child((at ?? owner.transform).gameObject, name);
		if (at == null) later.Add((go, parent.Substring(1)));   // its parent comes later in the owner's fields
		made[key] = go;
		if (words.Contains("-") || type == typeof(GameObject) && !words.Contains("on") && name.IndexOf("win", StringComparison.OrdinalIgnoreCase) >= 0) go.SetActive(false);
		foreach (string w in words)
		{
			if (w == "-" || w == "on") continue;
			if (w.StartsWith("@")) { string[] v = w.Substring(1).Split(','); go.transform.localPosition = new Vector3(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2])); }
			else if (w.StartsWith("+")) Add(go, Find(w.Substring(1)));
			else if (!w.StartsWith("[") && !w.StartsWith("^") && w != "new") Children(go, w);
		}
		if (type == typeof(GameObject)) return go;
		if (type == typeof(Transform)) return go.transform;
		return go.GetComponent(type) ?? Add(go, type);
	}

	// A child the code looks up: "a/b:UILabel+TweenAlpha", "name-" (inactive), "Label:UILabel=0" (text).
	static void Children(GameObject go, string w)
	{
		string text = null, comps = null;
		int eq = w.IndexOf('='); if (eq > 0) { text = w.Substring(eq + 1); w = w.Substring(0, eq); }
		int colon = w.IndexOf(':'); if (colon > 0) { comps = w.Substring(colon + 1); w = w.Substring(0, colon); }
		bool inactive = w.EndsWith("-");
		Transform at = go.transform;
		foreach (string part in w.TrimEnd('-').Split('/'))
			at = at.Find(part) ?? Child(at.gameObject, part).transform;
		if (inactive) at.gameObject.SetActive(false);
		if (comps != null) foreach (string c in comps.Split('+')) Add(at.gameObject, Find(c));
		if (text != null) at.GetComponent<UILabel>().text = text;
	}

	static Transform Placeholder(string path)
	{
		string[] p = path.Split('/', 2);
		if (!made.TryGetValue(p[0], out GameObject go)) return null;
		return p.Length > 1 ? go.transform.Find(p[1]) : go.transform;
	}

	static Type Find(string name)
	{
		return game.GetType(name) ?? typeof(UILabel).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name)
			?? throw new ArgumentException("no component type " + name);
	}
}
