/*
 * Keeps the player's save state in encrypted player prefs, mostly as strings of fields that each
 * end in '/', and offers one small read or write method per field. Every string write goes through
 * SetString, which scrambles the text with the character-table cipher in encrypt before handing it
 * to EncryptedPlayerPrefs. Every string read goes through GetString, which undoes that cipher.
 * Each setter reads the whole record, splits it, replaces one or a few fields by position,
 * rebuilds the string and writes it back, so a field's meaning is fixed by its index. Money, cash,
 * weapon level and armor level are stored two or three times with fixed offsets, and their getters
 * return 0 when the copies disagree. The drop and buff helpers build weighted tables and sample
 * them with UnityEngine.Random.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class csKey {
	
	public enum GAMEMODE { Normal }	// PP_GAMEMODE: Manager.Start 의 기본 진행(플레이)
	/// <summary>
	/// Character table used by encrypt and decrypt: a character's position in this string is its
	/// code, so text written through SetString can only hold characters found here, and changing or
	/// reordering the table changes how every saved string decodes.
	/// </summary>
	private static string EncryptCode = "0.qw1er2tyuiop[]5lkj3hgfd4sazx6c_vbnmQWERT7YUI-OP8ASD/FGH9JKLMNBVCXZ@";
	
	/// <summary>
	/// Parallel to PetAngry_UpPowerList_ and to the entries of the PP_PETEXP record: the pet found
	/// at index i here uses power i there and the "lv_exp" entry i in PP_PETEXP.
	/// </summary>
	private static string[] PetAngry_List = new string[8]{"Pet_GoblinW01","Pet_Dragon01","Pet_ArmorW02","Pet_DevilkinW01","Pet_Rhipobaby01","Pet_Dolem03","Pet_Spider03","Pet_Rhipo03"};
	private static int[]    PetAngry_UpPowerList_ = new int[8]{8,11,9,8,8,9,9,10};
	/// <summary>
	/// Builds a new table on every call, mapping item codes to drop weights; keys share a letter
	/// for three variants (digits 0–2), and the weights total 7015. GetDropRareItemCode keeps only
	/// the first letter of the chosen key, so a letter's real weight is the sum of its three
	/// entries, e.g. 'a' gets 500+25+25 = 550.
	/// </summary>
	public static Dictionary<string,int> GetRearItemList(){
		Dictionary<string,int> _rearItemCode = new Dictionary<string,int>(); 
		_rearItemCode.Add("a0_",500);
		_rearItemCode.Add("a1_",25);
		_rearItemCode.Add("a2_",25);
		_rearItemCode.Add("b0_",500);
		_rearItemCode.Add("b1_",10);
		_rearItemCode.Add("b2_",10);
		_rearItemCode.Add("c0_",500);
		_rearItemCode.Add("c1_",50);
		_rearItemCode.Add("c2_",50);
		_rearItemCode.Add("d0_",500);
		_rearItemCode.Add("d1_",100);
		_rearItemCode.Add("d2_",100);
		_rearItemCode.Add("e0_",100);
		_rearItemCode.Add("e1_",5);
		_rearItemCode.Add("e2_",5);
		_rearItemCode.Add("f0_",80);
		_rearItemCode.Add("f1_",20);
		_rearItemCode.Add("f2_",5);
		_rearItemCode.Add("g0_",300);
		_rearItemCode.Add("g1_",50);
		_rearItemCode.Add("g2_",50);
		_rearItemCode.Add("h0_",60);
		_rearItemCode.Add("h1_",15);
		_rearItemCode.Add("h2_",15);
		_rearItemCode.Add("i0_",500);
		_rearItemCode.Add("i1_",100);
		_rearItemCode.Add("i2_",100);
		_rearItemCode.Add("j0_",300);
		_rearItemCode.Add("j1_",70);
		_rearItemCode.Add("j2_",70);
		_rearItemCode.Add("k0_",500);
		_rearItemCode.Add("k1_",100);
		_rearItemCode.Add("k2_",100);
		_rearItemCode.Add("l0_",500);
		_rearItemCode.Add("l1_",100);
		_rearItemCode.Add("l2_",100);
		_rearItemCode.Add("m0_",500);
		_rearItemCode.Add("m1_",100);
		_rearItemCode.Add("m2_",100);
		_rearItemCode.Add("n0_",500);
		_rearItemCode.Add("n1_",100);
		_rearItemCode.Add("n2_",100);
		return _rearItemCode;
	}
	
	/// <summary>
	/// Weights for rare-item levels 0–9 that fall steeply (50000 down to 2); all ten add up to
	/// 93762, so level 9 is drawn about 2 times in 93762 when the full range is allowed.
	/// </summary>
	private static Dictionary<int,int> GetRearItemLvList(){
		Dictionary<int,int> _rearItemCode = new Dictionary<int,int>(); 
		_rearItemCode.Add(0,50000);
		_rearItemCode.Add(1,25000);
		_rearItemCode.Add(2,10000);
		_rearItemCode.Add(3,5000);
		_rearItemCode.Add(4,2500);
		_rearItemCode.Add(5,1000);
		_rearItemCode.Add(6,200);
		_rearItemCode.Add(7,50);
		_rearItemCode.Add(8,10);
		_rearItemCode.Add(9,2);
		return _rearItemCode;
	}
	
	/// <summary>
	/// Field 28 of PP_PLAYERINFO holds the buff code; the split leaves an empty last element
	/// because every field ends with '/'.
	/// </summary>
	public static string GetBuffCode(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return _data[28];
	}
	
	/// <summary>
	/// Shows the rewrite pattern most setters here use: loop to Length-1 to skip the empty element
	/// after the last '/', append each field plus '/', and swap in the new value at one index. Any
	/// index at or past Length-1 is never reached, so the write changes nothing.
	/// </summary>
	public static void SetBuffCode(string _code){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==28){
				_str += _code + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	/// <summary>
	/// Picks one of the 42 keys with equal chance, ignoring the weights, by walking the key
	/// collection to the random position; the full key, including its digit and trailing
	/// underscore, is returned.
	/// </summary>
	public static string GetBuffRandomCode(){
		Dictionary<string,int> _rearItemCode = GetRearItemList();
		
		int pick = UnityEngine.Random.Range(0 , _rearItemCode.Count);
		int index = 0;
		string _name = string.Empty;
		foreach(string key in _rearItemCode.Keys){
			if(index==pick){
				_name = key;
				break;
			}
			index ++;
		}
		return _name;
	}
	
	/// <summary>
	/// Draws a rare item as "&lt;letter&gt;&lt;grade&gt;_&lt;level&gt;" in two independent weighted
	/// draws: a level limited to _lvStartNum.._lvEndNum inclusive, and a letter taken from the item
	/// weights. A nonzero _grade adds a small chance of grade 1 or 2.
	/// </summary>
	public static string GetDropRareItemCode(int _lvStartNum, int _lvEndNum, int _grade = 0){
		Dictionary<string,int> _rearItemCode = GetRearItemList();
		Dictionary<int,int> _rearItemLv = GetRearItemLvList();
		
		int totalrate = 0;
		
		foreach(string key in _rearItemCode.Keys)
		{			
			totalrate += _rearItemCode[key];
		}
		
		// Only levels inside the requested range count; for 0..2 the total is 50000+25000+10000 =
		// 85000.
		int totalLv = 0;
		foreach(int rearLvCode in _rearItemLv.Keys)
		{			
			if(_lvStartNum <= rearLvCode && _lvEndNum >= rearLvCode)
				totalLv += _rearItemLv[rearLvCode];
		}
		
		int _lv = 0;
		// Random.Range with int bounds excludes the maximum, so rareLv falls in [0, totalLv). If
		// the range covers no level, totalLv is 0, Range returns 0, no band matches and _lv stays
		// 0.
		int rareLv = UnityEngine.Random.Range(0 , totalLv);
		int CurLvRate = 0;
		int CurLvRateMax = 0;
		
		foreach(int rearLvCode in _rearItemLv.Keys)
		{		
			if(_lvStartNum <= rearLvCode && _lvEndNum >= rearLvCode){
				CurLvRateMax += _rearItemLv[rearLvCode];
				// Each level in range owns the band [CurLvRate, CurLvRateMax) of the cumulative
				// sum. For range 0..2 and rareLv 60000, level 0 covers [0,50000) and level 1
				// covers [50000,75000), so _lv becomes 1.
				if(CurLvRate <= rareLv && CurLvRateMax > rareLv)
				{
					_lv = rearLvCode;	
				}
				
				CurLvRate = CurLvRateMax;
			}
			
		}		
		
		// The same cumulative-band walk over all item weights. rearnum is always below totalrate,
		// so some band always matches and this starting value is replaced.
		string _name = "b0_";
		int rearnum = UnityEngine.Random.Range(0 , totalrate);
		int CurrentRate = 0;
		int CurrentRateMax = 0;

		foreach(string rearCode in _rearItemCode.Keys)
		{			
			CurrentRateMax += _rearItemCode[rearCode];
			
			if(CurrentRate <= rearnum && CurrentRateMax > rearnum)
			{
				_name = rearCode;	
			}
			
			CurrentRate = CurrentRateMax;
		}
		
		// Range(0,31) yields 0–30, so grade 1 (roll 10) and grade 2 (roll 30) each come up once in
		// 31 tries when _grade is nonzero; otherwise the grade is always 0.
		int grade = 0;
		if(_grade != 0){
			int _gradeNum = UnityEngine.Random.Range(0 , 31);
			if(_gradeNum == 10){
				grade = 1;
			}
			else if(_gradeNum == 30){
				grade = 2;
			}
		}
		
		// Only the first character of the chosen key survives, e.g. key "d2_" with grade 0 and
		// level 3 gives "d0_3".
		return _name[0].ToString() + grade.ToString() + "_" + _lv;
	}
	
	/// <summary>
	/// Matches by substring: _name is searched inside each list entry, so a partial name such as
	/// "Dragon" matches "Pet_Dragon01". The first matching entry decides.
	/// </summary>
	public static bool GetPetAngry(string _name){
		for(int i=0;i<PetAngry_List.Length;i++){
			if(PetAngry_List[i].IndexOf (_name) != -1){
				return true;
			}
		}
		return false;	
	}
	
	public static int GetPetUpPower(string _name){
		for(int i=0;i<PetAngry_List.Length;i++){
			if(PetAngry_List[i].IndexOf (_name) != -1){
				return PetAngry_UpPowerList_[i];
			}
		}
		return -1;	
	}
	
	/// <summary>
	/// Reads the "lv_exp" entry of PP_PETEXP at the same index as the first list entry that
	/// matches, and returns the part after '_'; -1 when no entry matches.
	/// </summary>
	public static int GetPetExp(string _name){
		for(int i=0;i<PetAngry_List.Length;i++){
			if(PetAngry_List[i].IndexOf (_name) != -1){
				string[] _data = GetString("PP_PETEXP").Split (new char[]{'/'});
				return int.Parse(_data[i].Split(new char[]{'_'})[1]);
			}
		}
		return -1;	
	}
	
	/// <summary>
	/// Adds experience and converts overflow into levels. The loop does not stop at the first
	/// match, so every list entry that contains _name has its PP_PETEXP entry updated, each time
	/// from a fresh read of the record.
	/// </summary>
	public static void SetPetExp(string _name, int _addExp){
		for(int i=0;i<PetAngry_List.Length;i++){
			if(PetAngry_List[i].IndexOf (_name) != -1){
				string[] _data = GetString("PP_PETEXP").Split (new char[]{'/'});
				int petLv = int.Parse(_data[i].Split(new char[]{'_'})[0]);
				int petExp = int.Parse(_data[i].Split(new char[]{'_'})[1]) + _addExp;
				// The threshold depends on the current level, so it is recomputed after each level
				// gained.
				int lvMaxExp = Ngui.Math_Mul(10 , 0.0f,petLv) * 2;
				if(petExp >= lvMaxExp){
					// Spends one threshold per step and gains one level, stopping when the
					// remainder is below the next threshold or after 100 levels, whichever comes
					// first.
					for(int z=0;z<100;z++){
						if(petExp >= lvMaxExp){
							petExp -= lvMaxExp;
							petLv ++;
							lvMaxExp = Ngui.Math_Mul(10 , 0.0f,petLv) * 2;
						}else{
							break;
						}
					}
				}
				
				string _str = string.Empty;
				for(int a=0;a<_data.Length-1;a++){
					if(a==i){
						_str += petLv.ToString() + "_" + petExp.ToString() + "/";
					}else{
						_str += _data[a] + "/";
					}
				}
				SetString("PP_PETEXP", _str);
			}
		}
	}
	
	public static int GetPetLv(string _name){
		for(int i=0;i<PetAngry_List.Length;i++){
			if(PetAngry_List[i].IndexOf (_name) != -1){
				string[] _data = GetString("PP_PETEXP").Split (new char[]{'/'});
				return int.Parse(_data[i].Split(new char[]{'_'})[0]);
			}
		}
		return -1;	
	}
	
	/// <summary>
	/// Raises the level by _addLv and leaves experience unchanged; like SetPetExp it updates every
	/// matching entry.
	/// </summary>
	public static void SetPetLv(string _name, int _addLv){
		for(int i=0;i<PetAngry_List.Length;i++){
			if(PetAngry_List[i].IndexOf (_name) != -1){
				string[] _data = GetString("PP_PETEXP").Split (new char[]{'/'});
				int petLv = int.Parse(_data[i].Split(new char[]{'_'})[0]) + _addLv;
				int petExp = int.Parse(_data[i].Split(new char[]{'_'})[1]);				
				string _str = string.Empty;
				for(int a=0;a<_data.Length-1;a++){
					if(a==i){
						_str += petLv.ToString() + "_" + petExp.ToString() + "/";
					}else{
						_str += _data[a] + "/";
					}
				}
				SetString("PP_PETEXP", _str);
			}
		}
	}
	
	/// <summary>
	/// Sets entry _n of PP_PET to "1"; GetPet treats exactly "1" as owned and any other value as
	/// not owned.
	/// </summary>
	public static void SetPet(int _n){
		string[] _data = GetString("PP_PET").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==_n){
				_str += "1/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString("PP_PET", _str);	
	}
	
	public static bool GetPet(int _n){
		string[] _data = GetString("PP_PET").Split (new char[]{'/'});
		bool _buy = false;
		if(_data[_n] == "1"){
			_buy = true;
		}
		return _buy;	
	}
	
	/// <summary>
	/// Field 27 of PP_PLAYERINFO holds the selected pet name as given; GetSelectPet returns it
	/// without checking it against the pet list.
	/// </summary>
	public static void SetSelectPet(string _name){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==27){
				_str += _name + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString("PP_PLAYERINFO", _str);
	}
	
	public static string GetSelectPet(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return _data[27];
	}
	
	public static string GetLeaderBoardID(){
		return "YOUR_LEADERBOARD_ID";
	}
	
	/// <summary>
	/// Empties card n in PP_CARD and then clears any equipped slot that refers to it. Negative n
	/// returns before anything is written.
	/// </summary>
	public static void DelCard(int n){
		string[] _data = GetString("PP_CARD").Split (new char[]{'/'});
		string _str = string.Empty;
		if(n < 0){
			return;
		}
		for(int i=0;i<_data.Length-1;i++){
			if(i==n){
				_data[i] = "0";	// 자리는 남긴다: 뒤 카드와 슬롯의 번호가 그대로
			}
			_str += _data[i] + "/";			
		}
		SetString ("PP_CARD",_str);
		
		
		// Fields 38–43 of PP_PLAYERINFO are the six card slots, each "0" or "c<cardIndex>"; the
		// last slot that refers to card n is reset to "0".
		string[] _data_ = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str_ = string.Empty;
		int slot = -1;
		for(int i=0;i<6;i++){
			if(_data_[38+i] == "c"+n){
				slot = i;
			}
		}
		if(slot != -1){ 
			for(int i=0;i<_data_.Length-1;i++){
				if(i==38+slot){
					_str_ += "0/";
				}else{
					_str_ += _data_[i] + "/";			
				}
			}
			SetString ("PP_PLAYERINFO",_str_);
		}
	}
	
	
	/// <summary>
	/// Puts name into the first "0" entry of PP_CARD; returns false without writing when no entry
	/// is free.
	/// </summary>
	public static bool AddCard(string name){
		string[] _data = GetString("PP_CARD").Split (new char[]{'/'});
		string _str = string.Empty;
		int added = 0;
		for(int i=0;i<_data.Length-1;i++){
			if(_data[i] == "0" && added == 0){
				_str += name + "/";
				added = 1;
			}else{
				_str += _data[i] + "/";			
			}
		}
		if(added == 0){
			return false;
		}else{
			SetString ("PP_CARD",_str);
			return true;
		}
	}
	
	/// <summary>
	/// Returns "0" for an index past the last field, the same value used for an empty card. Only
	/// the trailing empty element from the split lies between the last card and that cutoff.
	/// </summary>
	public static string GetCard(int i){
		string[] _data = GetString("PP_CARD").Split (new char[]{'/'});
		if(_data.Length-1 < i){
			return "0";
		}
		return _data[i];
	}
	
	/// <summary>
	/// Finds another card with exactly the same "name_lv" string, meaning same card at the same
	/// level, and returns its index, or -1. An empty card n ("0") can match another empty entry.
	/// </summary>
	public static int GetCardUpgread(int n){
		string[] _data = GetString("PP_CARD").Split (new char[]{'/'});
		string _str = GetCard(n);
		for(int i=0;i<_data.Length-1;i++){
			if(_data[i] == _str && n != i){
				return i;			
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Merges card n2 into card n1: n2 is deleted, which also unequips it, and the number after '_'
	/// in card n1 goes up by one, e.g. "sword_2" becomes "sword_3". Always returns true.
	/// </summary>
	public static bool CardUpgread(int n1 , int n2){
		// DelCard runs first and writes PP_CARD itself. The record is read again below, so the
		// deletion survives; reading before this call would write the old n2 back.
		DelCard(n2);
		string _card = GetCard(n1);
		int lvNum = int.Parse(_card.Split('_')[1]) + 1;
		
		string[] _data = GetString("PP_CARD").Split (new char[]{'/'});
		string _str = string.Empty;
		
		for(int i=0;i<_data.Length-1;i++){
			if(i==n1){
				_str += _card.Split('_')[0]+"_"+lvNum.ToString()+"/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_CARD",_str);
		return true;
	}
	
	/// <summary>
	/// Empties card slot n (field 38+n) without touching the card list.
	/// </summary>
	public static void DelSlotCard(int n){
		
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		string _item = _data[38+n];
		for(int i=0;i<_data.Length-1;i++){
			if(i==38+n){
				_str += "0/";
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	/// <summary>
	/// Equips card n into the first empty slot of the six. Returns false if the card is already in
	/// any slot or if no slot is free.
	/// </summary>
	public static bool PutSlotCard(int n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int freeSlot = -1;
		for(int i=0;i<6;i++){
			if(_data[38+i] == "c"+n){
				return false;
			}
			if(_data[38+i] == "0" && freeSlot == -1){
				freeSlot = i;
			}
		}	
		if(freeSlot == -1){
			return false;
		}
		for(int i=0;i<_data.Length-1;i++){
			if(i==38+freeSlot){
				_str += "c"+n + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
		return true;
	}
	
	/// <summary>
	/// A one-character slot value such as "0" means empty and gives "0". Otherwise the digits after
	/// 'c' pick the card from PP_CARD.
	/// </summary>
	public static string GetSlotCard(int i){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		if(_data[38+i].Length == 1){
			return "0";
		}
		string _item = GetCard(int.Parse(_data[38+i].Substring(1)));
		
		return _item;
	}
	
	/// <summary>
	/// Same decoding as GetSlotCard, but returns the card's index in PP_CARD, or -1 for an empty
	/// slot.
	/// </summary>
	public static int GetSlotCard_ListNum(int i){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		if(_data[38+i].Length == 1){
			return -1;
		}
		return int.Parse(_data[38+i].Substring(1));
	}
	
	
	
	/// <summary>
	/// The bag always has 24 positions, so these loops run to 24 instead of Length-1. If n1 equals
	/// n2 the first branch writes the item back unchanged.
	/// </summary>
	public static void ChangeBagItem(int n1 , int n2){
		string[] _data = GetString("PP_BAG").Split (new char[]{'/'});
		string _str = string.Empty;
		string _item01 = _data[n1];
		string _item02 = _data[n2];
		for(int i=0;i<24;i++){
			if(i==n1){
				_str += _item02 + "/";
			}else if(i==n2){
				_str += _item01 + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_BAG",_str);
	}
	
	public static void DelBagItem(int n){
		string[] _data = GetString("PP_BAG").Split (new char[]{'/'});
		string _str = string.Empty;
		if(n < 0){
			return;
		}
		for(int i=0;i<24;i++){
			if(i==n){
				_str += "0/";
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_BAG",_str);
	}
	
	/// <summary>
	/// Stores name in the first "0" of the 24 bag positions. When _new is true, PP_NEWITEMCOUNT is
	/// increased before the space check, so it goes up even when the bag is full and false is
	/// returned.
	/// </summary>
	public static bool AddBagItem(string name, bool _new = true){
		if(_new){
			int _newItemNum = GetInt("PP_NEWITEMCOUNT");
			SetInt ("PP_NEWITEMCOUNT", _newItemNum + 1);
		}
		
		string[] _data = GetString("PP_BAG").Split (new char[]{'/'});
		string _str = string.Empty;
		int added = 0;
		for(int i=0;i<24;i++){
			if(_data[i] == "0" && added == 0){
				_str += name + "/";
				added = 1;
			}else{
				_str += _data[i] + "/";			
			}
		}
		if(added == 0){
			return false;
		}else{
			SetString ("PP_BAG",_str);
			return true;
		}
	}
	
	public static string GetBagItem(int i){
		string[] _data = GetString("PP_BAG").Split (new char[]{'/'});
		
		return _data[i];
	}
	
	
	/// <summary>
	/// Field 3 becomes "1" when _n is 1 and "2" for any other _n.
	/// </summary>
	public static void BuyBag(int _n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==3){
				_str += _n == 1 ? "1/" : "2/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	/// <summary>
	/// Any stored value other than 0, 1 or 2 is reported as 0. A non-numeric value throws in
	/// int.Parse.
	/// </summary>
	public static int GetBuyBag(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		int _num = int.Parse(_data[3]);
		if(_num == 0 || _num == 1 || _num == 2){
			return int.Parse(_data[3]);
		}else{
			return 0;
		}
	}
	
	/// <summary>
	/// Returns the index of another bag position holding the identical "name_lv" string, or -1 when
	/// item n is empty or has no twin.
	/// </summary>
	public static int GetBagItemUpgread(int n){
		string[] _data = GetString("PP_BAG").Split (new char[]{'/'});
		string _str = GetBagItem(n);
		if(_str == "0"){
			return -1;
		}
		for(int i=0;i<24;i++){
			if(_data[i] == _str && n != i){
				return i;			
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Raises the number after '_' in bag item n by one. The twin found by GetBagItemUpgread is
	/// left in place.
	/// </summary>
	public static bool BagItemUpgread(int n){
		string _card = GetBagItem(n);
		int lvNum = int.Parse(_card.Split('_')[1]) + 1;
		
		string[] _data = GetString("PP_BAG").Split (new char[]{'/'});
		string _str = string.Empty;
		
		for(int i=0;i<24;i++){
			if(i==n){
				_str += _card.Split('_')[0]+"_"+lvNum.ToString()+"/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_BAG",_str);
		return true;
	}
	
	/// <summary>
	/// Fields 0 and 1 of PP_SKILLINFO are two equipped skills and field 2 says which of them the
	/// next choice replaces. E.g. "4/7/0/..." with _n = 5 becomes "5/7/1/...", so two calls in a
	/// row fill both fields.
	/// </summary>
	public static void SetSelectSkill(int _n){
		string[] _data = GetString("PP_SKILLINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int select = int.Parse(_data[2]);
		_data[0] = select == 0 ? _n.ToString() : _data[0]; 
		_data[1] = select == 1 ? _n.ToString() : _data[1];
		
		// Picking the skill already held in the other field would leave both fields the same, so
		// nothing is saved and the pointer does not move.
		if(_data[0] == _data[1]){
			return;
		}
		
		_data[2] = (select == 0) ? "1" : "0";
		
		for(int i=0;i<_data.Length-1;i++){
			_str += _data[i] + "/";
		}
		
		SetString ("PP_SKILLINFO",_str);
	}
	
	/// <summary>
	/// Skill levels start at field 3 of PP_SKILLINFO, after the two selections and the pointer.
	/// </summary>
	public static int GetSkillLv(int _n){
		if(_n < 0){
			return -1;
		}
		string[] _data = GetString("PP_SKILLINFO").Split (new char[]{'/'});
		return int.Parse(_data[_n+3]);
	}
	
	/// <summary>
	/// Field 0 of PP_NEWSKILL is a shared flag and field _n+1 marks skill _n; both are set to "1".
	/// </summary>
	private static void SetNewSkillNum(int _n){
		string[] _data = GetString ("PP_NEWSKILL").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==0 || i==_n+1){
				_str += "1/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_NEWSKILL", _str);
	}
	
	/// <summary>
	/// Resets the flag and six skill marks; SetNewSkillNum only writes to fields that exist in the
	/// stored string.
	/// </summary>
	public static void SetNewSkillReset(){
		SetString ("PP_NEWSKILL", "0/0/0/0/0/0/0/");
	}
	
	/// <summary>
	/// Writes the level at field _n+3. The new-skill mark is raised only when the level goes up,
	/// not when it stays the same or goes down.
	/// </summary>
	public static void SetSkillLv(int _n , int _lv){
		
		string[] _data = GetString("PP_SKILLINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		
		for(int i=0;i<_data.Length-1;i++){
			if(i-3==_n){
				if(int.Parse(_data[i]) < _lv){
					SetNewSkillNum(_n);
				}
				_str += _lv.ToString()+"/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_SKILLINFO",_str);
	}
	
	public static int GetSelectSkill(int _n){
		string[] _data = GetString("PP_SKILLINFO").Split (new char[]{'/'});
		if(_n < 0){
			return -1;
		}
		return int.Parse(_data[_n]);
	}
	
	/// <summary>
	/// Moves equipped item n (field 4+n) back into the bag without counting it as new. The slot is
	/// cleared only if the bag accepted the item, so nothing is lost when the bag is full.
	/// </summary>
	public static bool DelSlotItem(int n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		string _item = _data[4+n];
		if(AddBagItem(_item, false)){
			for(int i=0;i<_data.Length-1;i++){
				if(i==4+n){
					_str += "0/";
				}else{
					_str += _data[i] + "/";			
				}
			}
			SetString ("PP_PLAYERINFO",_str);
			return true;
		}else{
			return false;
		}
	}
	
	/// <summary>
	/// Equips bag item n in the first empty of three item slots (fields 4–6). Slots are told apart
	/// by an item's first character, so a second item starting with the same letter is refused.
	/// </summary>
	public static bool PutSlotItem(int n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int freeSlot = -1;
		for(int i=0;i<3;i++){
			if(_data[4+i][0] == GetBagItem(n)[0]){
				return false;
			}
		}
		for(int i=0;i<3;i++){
			// The third slot can be used only when GetBuyBag reports a purchase, i.e. returns 1 or
			// 2.
			if(i==2 && GetBuyBag() == 0){
				break;
			}
			if(_data[4+i] == "0"){
				freeSlot = i;
				break;
			}
		}	
		if(freeSlot == -1){
			return false;
		}
		for(int i=0;i<_data.Length-1;i++){
			if(i==4+freeSlot){
				_str += GetBagItem(n) + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
		return true;
	}
	
	public static string GetSlotItem(int i){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return _data[4+i];
	}
	
	/// <summary>
	/// PP_LOGININFO holds login flag, email and name at fields 0–2. A stored "0" is read back as
	/// "-1".
	/// </summary>
	public static string GetEmail(){		
		string[] _data = GetString("PP_LOGININFO").Split (new char[]{'/'});
		if(_data[1] == "0"){
			return "-1";
		}
		return _data[1];
	}
	
	public static void SetEmail(string _email){		
		string[] _data = GetString("PP_LOGININFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==1){
				_str += _email + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_LOGININFO", _str);
	}
	
	public static string GetName(){		
		string[] _data = GetString("PP_LOGININFO").Split (new char[]{'/'});
		if(_data[2] == "0"){
			return "-1";
		}
		return _data[2];
	}
	
	public static void SetName(string _name){		
		string[] _data = GetString("PP_LOGININFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==2){
				_str += _name + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_LOGININFO", _str);
	}
	
	/// <summary>
	/// Any value of field 0 other than "0" counts as logged in; SetLogin writes "1".
	/// </summary>
	public static bool GetLogin(){
		string[] _data = GetString("PP_LOGININFO").Split (new char[]{'/'});
		if(_data[0] == "0"){
			return false;
		}else{
			return true;
		}
	}
	
	public static void SetLogin(){
		string[] _data = GetString("PP_LOGININFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==0){
				_str += "1/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_LOGININFO", _str);
	}
	
	
	public static void SetCurrentLevelGroup(int n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==32){
				_str += n.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	/// <summary>
	/// A negative stored group is read as 1; zero is returned as it is.
	/// </summary>
	public static int GetCurrentLevelGroup(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		int num = int.Parse(_data[32]);
		if(num < 0){
			num = 1;
		}
		return num;
	}
	
	public static int GetHightLevel(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		int num = int.Parse(_data[16]);
		if(num < 0){
			num = 1;
		}
		return num;
	}
	
	/// <summary>
	/// Only raises the highest level: any n at or below the stored value returns before Tapjoy is
	/// called or anything is written.
	/// </summary>
	public static void SetHightLevel(int n){
		if(GetHightLevel() >= n){
			return;
		}
		TapjoyUnity.Tapjoy.SetUserLevel (n);
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==16){
				_str += n.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	/// <summary>
	/// Writes field 16 with no check, so it can also lower the highest level, and it does not
	/// report to Tapjoy.
	/// </summary>
	public static void SetTestHightLevel(int n){
		
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==16){
				_str += n.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	/// <summary>
	/// Returns 0 until the level group reaches the monster block, then the block times 3. E.g.
	/// block 3 with group 2 gives 0, and with group 4 gives 9.
	/// </summary>
	public static int GetStageLevelUpBlock(){
		int up = 0;
		int lv = GetCurrentLevelGroup();
		if(lv >= Manager.Instance.GetMonsterUpBlock()){
			up = 1;
		}
		
		int _lv = Manager.Instance.GetMonsterUpBlock() * up * 3;
		return _lv;
	}
	
	public static int GetCurrentStage(){
		
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		int num = int.Parse(_data[18]);
		return num;
	}
	
	/// <summary>
	/// Clamps n to at least 0 and at least the stage number for the adjusted group. E.g. group 4
	/// and block 3 pass 4*3-9 = 3 to Xml_GetStageNum, so a smaller n is raised to that result.
	/// </summary>
	public static void SetCurrentStage(int n){
		if(n<0){
			n=0;
		}
		int _num = Ngui.Xml_GetStageNum(GetCurrentLevelGroup() * 3 - GetStageLevelUpBlock());
		if(n<_num){
			n=_num;
		}
		
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==18){
				_str += n.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	public static int GetCurrentLevel(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		int num = int.Parse(_data[17]);
		return num;
	}
	
	/// <summary>
	/// Refuses any level above the stored highest level, so SetHightLevel must run first for a new
	/// level to be accepted.
	/// </summary>
	public static void SetCurrentLevel(int n){
		if(GetHightLevel() < n){
			return;
		}
		
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==17){
				_str += n.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	/// <summary>
	/// Writes six run values into fields 19–24; the clear flag is stored as "1" or "0". GetSaveData
	/// returns the same six fields joined by '/'.
	/// </summary>
	public static void SetSaveData(int _hp, int _sp, float _time, int _bouns, int _revival, bool _clear){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==19){
				_str += _hp.ToString() + "/";
			}else if(i==20){
				_str += _sp.ToString() + "/";
			}else if(i==21){
				_str += _time.ToString() + "/";
			}else if(i==22){
				_str += _bouns.ToString() + "/";
			}else if(i==23){
				_str += _revival.ToString() + "/";
			}else if(i==24){
				_str += _clear ? "1/" : "0/";
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	public static string GetSaveData(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return _data[19] + "/" + _data[20] + "/" + _data[21] + "/" + _data[22] + "/" + _data[23] + "/" + _data[24];
	}
	
	/// <summary>
	/// Writes n and then raises it to 5 if it is lower, so the stored count is never below 5 after
	/// this call.
	/// </summary>
	public static void SetSpawn(int n){
		SetInt("PP_SPAWNCOUNT", n);
		if(GetInt("PP_SPAWNCOUNT") < 5){
			SetInt("PP_SPAWNCOUNT", 5);
		}		
	}
	
	public static int GetSpawn(){		
		return GetInt("PP_SPAWNCOUNT");
	}
	
	/// <summary>
	/// Returns false only when the story entry is 1; any other number, including 0, gives true.
	/// </summary>
	public static bool GetStory(int n){
		string[] _data = GetString("PP_STORYLIST").Split (new char[]{'/'});
		int num = int.Parse(_data[n]);
		if(num == 1){
			return false;
		}
		return true;
	}
	
	public static void SetStory(int n , bool _check){
		string[] _data = GetString("PP_STORYLIST").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==n){
				_str += _check ? "1/" : "0/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_STORYLIST", _str);
	}
	
	#region << MONEY >>
	/// <summary>
	/// The amount is kept three times: field 1 as m, field 14 as m-125486 and field 49 as m+8764.
	/// E.g. 1000 is stored as 1000, -124486 and 9764. Any disagreement is logged and read as 0.
	/// </summary>
	public static int GetMoney(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		int num = int.Parse(_data[1].ToString());
		int num02 = int.Parse(_data[14].ToString()) + 125486;
		int num03 = int.Parse(_data[49].ToString()) - 8764;
		if(num == num02 && num == num03){
			return num;
		}else{
			Debug.Log (num +" / "+ num02 +" / "+ num03);
			return 0;
		}
	}
	
	/// <summary>
	/// All three copies are rebuilt from GetMoney()+n. If the copies already disagree, the base is
	/// 0, so the new amount is just n.
	/// </summary>
	public static void AddMoney(int n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int m = GetMoney() + n;
		for(int i=0;i<_data.Length-1;i++){
			if(i==1){
				_str += m.ToString() + "/";
			}else if(i==14){		
				_str += (m-125486).ToString() + "/";	
			}else if(i==49){		
				_str += (m+8764).ToString() + "/";	
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	/// <summary>
	/// Same three-copy rewrite as AddMoney, from GetMoney()-n; nothing here stops the amount from
	/// going below zero.
	/// </summary>
	public static void SubMoney(int n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int m = GetMoney() - n;
		for(int i=0;i<_data.Length-1;i++){
			if(i==1){
				_str += m.ToString() + "/";
			}else if(i==14){		
				_str += (m-125486).ToString() + "/";	
			}else if(i==49){		
				_str += (m+8764).ToString() + "/";	
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	#endregion
	
	#region << CASH >>
	/// <summary>
	/// Cash uses the same three-copy check as money: field 2 as m, field 13 as m-163 and field 48
	/// as m+5741.
	/// </summary>
	public static int GetCash(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		int num = int.Parse(_data[2].ToString());
		int num02 = int.Parse(_data[13].ToString()) + 163;
		int num03 = int.Parse(_data[48].ToString()) - 5741;
		if(num == num02 && num == num03){
			return num;
		}else{
			Debug.Log (num +" / "+ num02 +" / "+ num03);
			return 0;
		}
	}
	
	//캐쉬 추가
	public static void AddCash(int n){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		//m => 보유금액 + 추가금액
		int m = GetCash() + n;
		for(int i=0;i<_data.Length-1;i++){
			if(i==2){
				_str += m.ToString() + "/";
			}else if(i==13){		
				_str += (m-163).ToString() + "/";	
			}else if(i==48){		
				_str += (m+5741).ToString() + "/";	
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	//캐쉬 사용 
	public static void SubCash(int n){
		Debug.Log ("SubMoney : "+n);
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		//m => 보유금액 - 사용금액
		int m = GetCash() - n;
		for(int i=0;i<_data.Length-1;i++){
			if(i==2){
				_str += m.ToString() + "/";
			}else if(i==13){		
				_str += (m-163).ToString() + "/";	
			}else if(i==48){		
				_str += (m+5741).ToString() + "/";	
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}	
	#endregion
	
	#region << Weapone >>
	
	/// <summary>
	/// Entries of PP_ITEM_W are "owned_x"; buying sets the part before '_' to 1 and keeps the part
	/// after it.
	/// </summary>
	public static void BuyWeapone(int _itemNum){		
		string[] _data = GetString("PP_ITEM_W").Split (new char[]{'/'});
		string _str = string.Empty;
		
		for(int i=0;i<_data.Length-1;i++){
			if(_itemNum == i){
				_str += "1_"+_data[i].Split (new char[]{'_'})[1] + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		
		SetString ("PP_ITEM_W", _str);
	}
	
	public static bool GetBuyWeapone(int _itemNum){
		string[] _data = GetString("PP_ITEM_W").Split (new char[]{'/'});
		
		int _num = int.Parse(_data[_itemNum].Split (new char[]{'_'})[0]);
		return (_num == 1 ? true : false);
	}
	
	/// <summary>
	/// Field 8 holds the weapon level and field 34 holds the level minus 887; if they disagree the
	/// level reads as 0.
	/// </summary>
	public static int GetWeapone_Lv(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		int _num = int.Parse(_data[8]);
		int _num02 = int.Parse(_data[34]) + 887;

		return (_num == _num02 ? _num : 0);
	}
	
	/// <summary>
	/// Field 8 is visited before field 34 in the same pass, so _t already holds the new level when
	/// the second copy is written as level-887.
	/// </summary>
	public static void Up_Weapone_Lv(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int _t = 0;
		for(int i=0;i<_data.Length-1;i++){
			if(i==8){
				_t = int.Parse(_data[i]) + 1;
				_str += _t.ToString() + "/";
			}else if(i==34){
				_t = _t - 887;
				_str += _t.ToString() + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		
		SetString ("PP_PLAYERINFO", _str);
	}
	#endregion
	
	#region << Armor >>
	
	public static void BuyArmor(int _itemNum){		
		string[] _data = GetString("PP_ITEM_A").Split (new char[]{'/'});
		string _str = string.Empty;
		
		for(int i=0;i<_data.Length-1;i++){
			if(_itemNum == i){
				_str += "1_"+_data[i].Split (new char[]{'_'})[1] + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		
		SetString ("PP_ITEM_A", _str);
	}
	
	public static bool GetBuyArmor(int _itemNum){
		string[] _data = GetString("PP_ITEM_A").Split (new char[]{'/'});
		
		int _num = int.Parse(_data[_itemNum].Split (new char[]{'_'})[0]);
		return(_num == 1 ? true : false);
	}
	
	/// <summary>
	/// Armor uses the same pairing, with fields 7 and 33 and an offset of 487.
	/// </summary>
	public static int GetArmor_Lv(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		int _num = int.Parse(_data[7]);
		int _num02 = int.Parse(_data[33]) + 487;
		return(_num == _num02 ? _num : 0);
	}
	
	public static void Up_Armor_Lv(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int _t = 0;
		for(int i=0;i<_data.Length-1;i++){
			if(i==7){
				_t = int.Parse(_data[i]) + 1;
				_str += _t.ToString() + "/";
			}else if(i==33){
				_t = _t - 487;
				_str += _t.ToString() + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		
		SetString ("PP_PLAYERINFO", _str);
	}
	
	/// <summary>
	/// Reads field 8 directly, without the cross-check in GetWeapone_Lv; GetArmorNum does the same
	/// for field 7.
	/// </summary>
	public static int GetWeaponNum(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		int _num = int.Parse(_data[8]);
		return _num;
	}
	
	public static int GetArmorNum(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		int _num = int.Parse(_data[7]);
		return _num;
	}
	#endregion
	
	#region << Character >>
	/// <summary>
	/// Switches the active character in field 0 only if GetBuyChr reports it owned; otherwise
	/// returns false and writes nothing.
	/// </summary>
	public static bool ChangeChr(int chrNum){
		if(GetBuyChr(chrNum)){		
			string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
			string _str = string.Empty;
			for(int i=0;i<_data.Length-1;i++){
				if(i==0){
					_str += chrNum.ToString() + "/";
				}else{
					_str += _data[i] + "/";
				}
			}
			SetString ("PP_PLAYERINFO", _str);	
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Character 0's owned flag is field 51; every other character number shares field 50.
	/// </summary>
	public static void BuyChr(int chrNum){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		int _num = chrNum == 0 ? 51 : 50;
		for(int i=0;i<_data.Length-1;i++){
			if(_num == i){
				_str += "1/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	public static bool GetBuyChr(int chrNum){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		int _num = chrNum == 0 ? 51 : 50;
		if(_data[_num] == "0"){
			return false;
		}else if(_data[_num] == "1"){
			return true;
		}
		return false;
	}
	
	public static int GetPlayerChr(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return int.Parse(_data[0]);
	}
	#endregion
	
	/// <summary>
	/// Ints and floats go to EncryptedPlayerPrefs as they are; only strings get this class's table
	/// cipher on top.
	/// </summary>
	public static void SetInt(string key , int value){
		EncryptedPlayerPrefs.SetInt(key, value);
	}
	
	/// <summary>
	/// PP_MISSION entries are "level_count"; this raises the part before '_' of entry _n.
	/// </summary>
	public static void Set_MissionLvUp(int _n){
		string[] _data = GetString("PP_MISSION").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(_n == i){
				int num = int.Parse(_data[i].Split('_')[0]) + 1;
				_str += num + "_" + _data[i].Split ('_')[1] + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_MISSION", _str);
	}
	
	/// <summary>
	/// Maps a name to a mission index by the first substring that matches, in this order, so a name
	/// containing both "gold" and "Dragon" gets 0. Returns -1 when nothing matches.
	/// </summary>
	public static int Get_MissionCodeNum(string _data){
		int num = -1;
		
		if(_data.IndexOf ("gold") != -1){
			num = 0;
		}
		else if(_data.IndexOf ("silver") != -1){
			num = 1;
		}
		else if(_data.IndexOf ("Money") != -1){
			num = 2;
		}
		else if(_data.IndexOf ("Death") != -1){
			num = 3;
		}
		else if(_data.IndexOf ("Ravival") != -1){
			num = 4;
		}
		
		else if(_data.IndexOf ("Pugg") != -1){
			num = 5;
		}
		else if(_data.IndexOf ("Ghost") != -1){
			num = 6;
		}
		else if(_data.IndexOf ("DevilkinW") != -1){
			num = 7;
		}
		else if(_data.IndexOf ("Thynnus") != -1){
			num = 8;
		}
		else if(_data.IndexOf ("Dolem") != -1){
			num = 9;
		}
		else if(_data.IndexOf ("Bomb") != -1){
			num = 10;
		}
		else if(_data.IndexOf ("Spider") != -1){
			num = 11;
		}
		else if(_data.IndexOf ("Rhipo0") != -1){
			num = 12;
		}
		else if(_data.IndexOf ("Suri") != -1){
			num = 13;
		}
		else if(_data.IndexOf ("GoblinW") != -1){
			num = 14;
		}
		else if(_data.IndexOf ("GoblinM") != -1){
			num = 15;
		}
		else if(_data.IndexOf ("ArmorW") != -1){
			num = 16;
		}
		else if(_data.IndexOf ("ArmorS") != -1){
			num = 17;
		}
		else if(_data.IndexOf ("Dragon") != -1){
			num = 18;
		}
		else if(_data.IndexOf ("Balrog") != -1){
			num = 19;
		}
		
		return num;
	}
	
	/// <summary>
	/// Adds one to the count after '_' of the matching mission. A -1 index matches no field, so the
	/// record is rewritten unchanged.
	/// </summary>
	public static void Set_MissionData(string _data){
		int num = Get_MissionCodeNum(_data);
		string[] _data_ = GetString("PP_MISSION").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data_.Length-1;i++){
			if(num == i){
				int num2 = int.Parse(_data_[i].Split('_')[1]) + 1;
				_str += _data_[i].Split ('_')[0] + "_" + num2.ToString() + "/";
			}else{
				_str += _data_[i] + "/";
			}
		}
		SetString ("PP_MISSION", _str);
	}
	
	/*	
	//     <<         UserPlayerData  INFO        >>          
	*/
	
	public static void Set_UserPlayerData(string _str){
		// Appends _str to whatever is already stored, with no separator added.
		string _data = GetString("PP_USERPLAYERDATA");
		SetString("PP_USERPLAYERDATA", _data + _str);	
	}
	
	// << CrownCount >>
	public static void AddCrownCount(string _color){		
		// "gold" uses field 11 and "silver" field 12. Any other color gives -1, which matches no
		// field, so the record is saved unchanged.
		int _n = _color == "gold" ? 11 : (_color == "silver" ? 12 : -1);
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==_n){
				_str += (int.Parse(_data[i]) + 1).ToString() + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	public static int GetCrownCount(string _color){		
		int _n = _color == "gold" ? 11 : (_color == "silver" ? 12 : -1);
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		return int.Parse(_data[_n]);
	}
	//---------->
	
	
	// << ArtifactRndExp >>
	public static void AddArtifactRndExp(){
		// Field 29 counts up by one per call until ResetArtifactRndExp sets it back to 0.
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==29){
				_str += (int.Parse(_data[i]) + 1).ToString() + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	public static void ResetArtifactRndExp(){		
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==29){
				_str += "0/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	public static int GetArtifactRndExp(){		
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		return int.Parse(_data[29]);
	}
	//---------->
	
	
	// << ArtifactRndTotalCount >>
	public static void AddArtifactRndTotalCount(){
		// Field 30 only counts up; nothing here resets it.
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==30){
				_str += (int.Parse(_data[i]) + 1).ToString() + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	
	public static int GetArtifactRndTotalCount(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		return int.Parse(_data[30]);
	}
	//---------->
	
	// << GetMonsterLevel >>
	public static int GetMonsterLevel(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return int.Parse(_data[31]);
	}
	
	/// <summary>
	/// Field 31 rises by one per call, with no upper limit checked here.
	/// </summary>
	public static void UpMonsterLevel(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(i==31){
				_str += (int.Parse(_data[i]) + 1).ToString()+"/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_PLAYERINFO", _str);
	}
	//---------->
	
	// << KillCount >>	
	public static int GetKillCount(){		
		return GetInt("PP_KILLCOUNT");
	}
	
	/// <summary>
	/// Returns the new total so the caller does not need a second read.
	/// </summary>
	public static int AddKillCount(int _n){
		int _get_num = GetKillCount() + _n;
		SetInt("PP_KILLCOUNT", _get_num);
		return _get_num;
	}
	//---------->
	
	// << PetMoneyTime >>
	
	public static int GetPetMoneyTime(){
		// Fields 26 (pet money time) and 35 (present time) are plain integers read and written
		// without any check.
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		return int.Parse(_data[26]);
	}
	
	public static void SetPetMoneyTime(int _t){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==26){
				_str += _t.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	public static int GetPresentTime(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		return int.Parse(_data[35]);
	}
	
	public static void SetPresentTime(int _t){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==35){
				_str += _t.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	//---------->
	
	// << PetMoneyStorageLv >>
	public static int GetPetMoneyStorageLv(){
		// Field 25 holds the pet money storage level, written as given.
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return int.Parse(_data[25]);
	}
	
	public static void SetPetMoneyStorageLv(int _t){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==25){
				_str += _t.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	//---------->
	
	
	public static int GetNotificationId(int _n){
		// Entry _n of PP_NOTIFICATION holds a stored id; SetNotificationId replaces one entry and
		// keeps the others.
		string[] _data = GetString("PP_NOTIFICATION").Split (new char[]{'/'});		
		return int.Parse(_data[_n]);
	}
	
	public static void SetNotificationId(int _n, int _id){
		string[] _data = GetString("PP_NOTIFICATION").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){
			if(_n == i){
				_str += _id.ToString() + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_NOTIFICATION", _str);
	}
	
	
	// << COSTUME >>
	public static int GetCostume(int _num){
		// PP_COSTUME stores two fields per costume: 2k is the bought flag and 2k+1 the level,
		// which is the one read here.
		string[] _data = GetString("PP_COSTUME").Split (new char[]{'/'});		
		int num = _num * 2 + 1;
		return int.Parse(_data[num]);
	}
	
	/// <summary>
	/// Marks costume _num as bought and records a level from the higher of the armor and weapon
	/// levels, taken after their cross-checks.
	/// </summary>
	public static void SetCostumeBuy(int _num){
		string[] _data = GetString("PP_COSTUME").Split (new char[]{'/'});
		string _str = string.Empty;
		
		int armor = GetArmor_Lv();
		int weapone = GetWeapone_Lv();
		int highLv = armor >= weapone ? armor : weapone;
		
		// Rounds up to the next multiple of 5 above the level. E.g. 23 gives 20+5 = 25, 27 gives
		// 20+10 = 30, and 25 or 20 move a full step, to 30 and 25.
		int lastDigit = highLv % 10;
		int roundUp = lastDigit >= 5 ? 10 : 5;
		
		int lv = highLv - lastDigit + roundUp;
		
		int num = _num * 2;
		for(int i=0;i<_data.Length-1;i++){	
			if(num == i){
				_str += "1/";
			}else if(num+1 == i){
				_str += lv.ToString() + "/";
			}else{
				_str += _data[i] + "/";
			}
		}
		SetString ("PP_COSTUME", _str);
	}
	//---------->
	
	// << SELECT COSTUME >>
	public static int GetSelectCostume(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		
		return int.Parse(_data[36]);
	}
	
	public static void SetSelectCostume(int _t){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==36){
				_str += _t.ToString() + "/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	//---------->
	
	
	// << INAPP MARKET ON/OFF >>
	public static void SetInappAtfChose(bool _b){
		// True is stored as "137" and false as "0"; GetInappAtfChose accepts only the exact string
		// "137".
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(i==37){
				_str += _b ? "137/" : "0/";
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_PLAYERINFO",_str);
	}
	
	public static bool GetInappAtfChose(){
		string[] _data = GetString("PP_PLAYERINFO").Split (new char[]{'/'});
		return _data[37] == "137" ? true : false;
	}
	//---------->
	
	// << Stege Reward - LevelUP >>	
	public static void SetStageReward(int _n){
		// Sets reward entry _n of PP_STAGEREWARD to "1".
		string[] _data = GetString("PP_STAGEREWARD").Split (new char[]{'/'});
		string _str = string.Empty;
		for(int i=0;i<_data.Length-1;i++){			
			if(_n == i){
				_str += "1/";			
			}else{
				_str += _data[i] + "/";			
			}
		}
		SetString ("PP_STAGEREWARD",_str);
	}
	
	public static bool GetStageRewardActive(int _n){
		string[] _data = GetString("PP_STAGEREWARD").Split (new char[]{'/'});
		string _str = string.Empty;
		
		// Integer division: _n = 5 gives 3, so entries 0–2 are checked, and any "0" among them
		// returns true.
		int num = (_n + 1) / 2;
		for(int i=0;i<_data.Length-1;i++){	
			if(i < num && _data[i] == "0"){
				return true;
			}
		}
		return false;
	}
	
	public static bool GetStageReward(int _n){
		string[] _data = GetString("PP_STAGEREWARD").Split (new char[]{'/'});
		return _data[_n] == "1" ? true : false;
	}
	//---------->
	
	
	//ENCRYPT--------->	
	
	private static int GetEncryptCode(string _s){
		// Linear search of the table for a one-character string; returns its position, or -1 if it
		// is not in the table.
		for(int i=0;i<EncryptCode.Length;i++){
			if(_s == EncryptCode[i].ToString()){
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// The output starts with one key character followed by one character per input character.
	/// </summary>
	private static string encrypt(string _value){		
		string _code = string.Empty;
		
		
		int codeLength = EncryptCode.Length;
		// The key is a char code drawn from [35, 35 + table length); decrypt reads it back from
		// the first character.
		int randomCode = UnityEngine.Random.Range(35 , 35 + codeLength);
		_code += Convert.ToChar(randomCode).ToString();
		
		for(int i=0;i<_value.Length;i++){
			int s = GetEncryptCode(_value[i].ToString()); //문자 코드
				
			// The character at position i is moved forward by (i+1) times the key, wrapping at the
			// table length. E.g. table index 3 at position 0 with key 40 is stored as (3+40) mod
			// length.
			int sc = ((s+(i+1)*randomCode) % codeLength);
			
			string st = EncryptCode[sc].ToString();
			
			_code += st;
		}
		return _code;
	}	
	
	/// <summary>
	/// Reverses encrypt: the first character gives the key and each later character is moved back
	/// again.
	/// </summary>
	private static string decrypt(string _value){
		
		string _code = string.Empty;
		
		int charcode = Convert.ToInt32(_value[0]);
		
		int codeLength = EncryptCode.Length;		
		
		for(int i=1;i<_value.Length;i++){
			
			int s = GetEncryptCode(_value[i].ToString()); //문자 코드			
			// The % binds before the subtraction, so (key*i) mod length is taken off, with i
			// starting at 1 to match encrypt's i+1. In the example, 43 minus 40 gives 3; a
			// negative result is wrapped by adding the length.
			int sc = s - charcode*i % codeLength;
			
			
			int scd = sc < 0 ? codeLength + sc : sc;
			
			string st = EncryptCode[scd].ToString();
			_code += st;
		}
		return _code;
	}
	//------------>
	
	public static void SetFloat(string key , float value){
		EncryptedPlayerPrefs.SetFloat(key, value);
	}
	
	/// <summary>
	/// Every string record passes through encrypt before EncryptedPlayerPrefs stores it, so it must
	/// be read back through GetString.
	/// </summary>
	public static void SetString(string key , string value){		
		string _str = encrypt(value);
		EncryptedPlayerPrefs.SetString(key, _str);
	}
	
	/// <summary>
	/// Gets the int value of the pref with the specified key.
	/// </summary>
	public static int GetInt(string key)
	{
		return EncryptedPlayerPrefs.GetInt(key);
	}
	

	public static float GetFloat(string key)
	{
		return EncryptedPlayerPrefs.GetFloat(key);
	}

	/// <summary>
	/// Runs decrypt on whatever EncryptedPlayerPrefs returns, so the getters above see the
	/// '/'-delimited text.
	/// </summary>
	public static string GetString(string key)
	{
		string _str = decrypt(EncryptedPlayerPrefs.GetString(key));
		return _str;
	}

	public static bool HasKey(string key)
	{
		return EncryptedPlayerPrefs.HasKey(key);
	}

	/// <summary>
	/// Calls PlayerPrefs directly rather than the encrypted wrapper, so every stored pref is
	/// removed.
	/// </summary>
	public static void DeleteAll(){
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Also deletes the two companion entries stored under the key plus "_encryption_check" and
	/// "_used_key".
	/// </summary>
	public static void DeleteKey(string key)
	{
		EncryptedPlayerPrefs.DeleteKey(key);
		EncryptedPlayerPrefs.DeleteKey(key + "_encryption_check");
		EncryptedPlayerPrefs.DeleteKey(key + "_used_key");
	}
	
}
