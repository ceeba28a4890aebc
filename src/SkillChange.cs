using UnityEngine;

// 두 손가락 스킬: 장착한 스킬 2개 (csKey.GetSelectSkill(0), (1)) 중 선택된 것, 사용 후 쿨타임.
public class SkillChange : MonoBehaviour {
	
	static SkillChange instance_;
	
	public static SkillChange Instance
	{
		get {
			if(instance_ == null) {
				instance_ = (SkillChange) FindObjectOfType(typeof(SkillChange));
				if(instance_ == null) {
					GameObject container = new GameObject("SkillChange");
					instance_ = (SkillChange) container.AddComponent(typeof(SkillChange));
				}
			}
			return instance_;
		}
	}
	
	public UISprite img_Skill;		// 선택된 스킬 아이콘
	public UISprite img_CoolTime;	// 쿨타임 (fillAmount)
	public float CoolTime = 10f;
	
	public int SelectSkillNum;
	int Slot;
	float fCoolTime;
	
	// 라운드 시작, 부활: 첫 번째 스킬, 쿨타임 없음
	public void Initialize() {
		Slot = 0;
		SelectSkillNum = csKey.GetSelectSkill(0);
		ui_Active();
	}
	
	public void ui_Active() {
		fCoolTime = 0;
		ui_Update();
	}
	
	// 지금 쓸 수 있으면 사용하고 true
	public bool OnSkill() {
		if(fCoolTime > 0 || csKey.GetSkillLv(SelectSkillNum) < 0) return false;
		fCoolTime = CoolTime;
		ui_Update();
		return true;
	}
	
	void Update() {
		if(fCoolTime <= 0) return;
		fCoolTime -= Time.deltaTime;
		// 자동 스킬 교체: 쿨타임이 끝나면 다른 스킬로
		if(fCoolTime <= 0 && csKey.GetInt("PP_OP_AUTOSKILLCHANGE") == 1) {
			Slot = 1 - Slot;
			SelectSkillNum = csKey.GetSelectSkill(Slot);
		}
		ui_Update();
	}
	
	void ui_Update() {
		img_Skill.spriteName = "skill_0" + (SelectSkillNum + 1);
		img_CoolTime.fillAmount = fCoolTime / CoolTime;
	}
}
