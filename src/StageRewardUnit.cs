/*
 * Represents one reward slot: StageReward sets Num, Reward and the sprite, then calls On, Off or
 * Lock to show one of three states.
 */
using UnityEngine;

public class StageRewardUnit : MonoBehaviour {
	public GameObject go_img_Get;
	public GameObject go_Btn_Get;
	public GameObject go_img_Lock;
	
	public UISprite img_Reward;
	public UILabel label_stage;
	
	public StageReward Reward;
	public int Num;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Index 5 grants a character, 9 and 12 add 50 and 100 cash, and other indices add their entry
	/// to the bag; the reward is then marked claimed.
	/// </summary>
	public void btn_ItemGet()
	{
		csSound.Instance.Play(csSound.TYPE.StageReward);
		
		if(Num == 5)
		{
			csKey.BuyChr(0);
		}
		else if(Num == 9)
		{
			csKey.AddCash(50);
			Ngui.Instance.ui_CashUpdate();
		}
		else if(Num == 12)
		{
			csKey.AddCash(100);
			Ngui.Instance.ui_CashUpdate();
		}
		else
		{
			csKey.AddBagItem(Reward.GetReward(Num),true);
		}
		
		csKey.SetStageReward(Num);
		
		Off ();
	}
	
	public void Off()
	{
		go_img_Get.SetActive(true);
		go_Btn_Get.SetActive(false);
		go_img_Lock.SetActive(false);
	}
	
	public void On()
	{
		go_img_Get.SetActive(false);
		go_Btn_Get.SetActive(true);
		go_img_Lock.SetActive(false);
	}
	
	public void Lock()
	{
		go_img_Get.SetActive(false);
		go_Btn_Get.SetActive(false);
		go_img_Lock.SetActive(true);
	}
}
