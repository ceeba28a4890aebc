using UnityEngine;
using System.Xml;

// 플레이어 능력치: 캐릭터, 무기/방어구 레벨, 코스튬, 슬롯 유물 3개, 유물 버프로 다시 계산한다.
public class PlayerState : MonoBehaviour {
	
	static PlayerState instance_;
	
	public static PlayerState Instance
	{
		get {
			if(instance_ == null) {
				instance_ = (PlayerState) FindObjectOfType(typeof(PlayerState));
				if(instance_ == null) {
					GameObject container = new GameObject("PlayerState");
					instance_ = (PlayerState) container.AddComponent(typeof(PlayerState));
				}
			}
			return instance_;
		}
	}
	
	// 유물 a~m 은 이 순서의 능력치, n 은 모든 스킬 위력 (XML/Artifact)
	public enum STATTYPE { hp, def, str, heal, area, doble, slow, SkillPower00, SkillPower01, SkillPower02, SkillPower03, SkillPower04, SkillPower05 }
	public enum SKILLVALUE { str, heal, area, magnet }
	
	// [캐릭터, 0 방어구(hp) | 1 무기(str)] 레벨당 증가량
	public static int[,] Upgread_Stat = { {12, 3}, {10, 2} };
	// 캐릭터 기본값: hp, def, str, heal, 인식 거리, 공격 거리
	static int[,] Chr_Stat = { {120, 0, 12, 2, 6, 5}, {100, 0, 10, 2, 5, 4} };
	// 코스튬별 hp, str 증가 %
	static int[] Costume_Per = { 0, 5, 10, 15, 20 };
	
	int[] Value = new int[13];
	bool bBuff;
	int ChrNum, CostumeNum;
	
	public static float GetChrTargetingArea(int _chr) { return Chr_Stat[_chr, 4]; }
	public static float GetChrAttackDist(int _chr) { return Chr_Stat[_chr, 5]; }
	
	public int GetPlayerValue(STATTYPE _type) { return Value[(int)_type]; }
	
	// 사용 중인 스킬의 값, 그 레벨의 XML/Skill 에서 (배우지 않은 스킬은 lv -1 이라 0)
	public int GetSkillValue(SKILLVALUE _type) {
		int num = SkillChange.Instance.SelectSkillNum;
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Skill" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNode node = xmlDoc.SelectSingleNode("//skill" + num + "_" + csKey.GetSkillLv(num) + "/" + _type);
		return node == null ? 0 : int.Parse(node.InnerText);
	}
	
	public void Initialize(int chrNum, int costumeNum) {
		ChrNum = chrNum;
		CostumeNum = costumeNum;
		int armor = csKey.GetArmor_Lv();
		int weapone = csKey.GetWeapone_Lv();
		
		Value = new int[13];
		for(int i = 0; i < 4; i++) Value[i] = Chr_Stat[chrNum, i];
		Value[0] += armor * Upgread_Stat[chrNum, 0];
		Value[1] += armor;	// 업그레이드 창 Stat_Label[2]
		Value[2] += weapone * Upgread_Stat[chrNum, 1];
		Value[0] += Value[0] * Costume_Per[costumeNum] / 100;
		Value[2] += Value[2] * Costume_Per[costumeNum] / 100;
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Artifact" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		for(int i = 0; i < 3; i++) AddArtifact(xmlDoc, csKey.GetSlotItem(i));
		if(bBuff) AddArtifact(xmlDoc, csKey.GetBuffCode() + "_6");	// 버프는 LV 6 (Ngui.win_ArtfactBuffOpen)
		
		Player.Instance.SetHp(Value[0], false);
	}
	
	// 유물 "코드_레벨": Label "text@N" / "text%N" 의 N * (lv+1) 만큼 더한다.
	void AddArtifact(XmlDocument xmlDoc, string _item) {
		if(_item[0] == '0') return;
		string code = _item.Split('_')[0];
		int lv = int.Parse(_item.Split('_')[1]);
		foreach(XmlNode label in xmlDoc.SelectNodes("//" + code + "/Label")) {
			int n = label.InnerText.IndexOfAny(new char[]{'@', '%'});
			if(n == -1) continue;
			int v = int.Parse(label.InnerText.Substring(n + 1)) * (lv + 1);
			int t = code[0] - 'a';
			if(t < Value.Length) Value[t] += v;
			else for(int i = (int)STATTYPE.SkillPower00; i < Value.Length; i++) Value[i] += v;
		}
	}
	
	public void SetBuffCount(bool _b) {
		bBuff = _b;
		Initialize(ChrNum, CostumeNum);
	}
	
	public void OffBuff() {
		SetBuffCount(false);
	}
}
