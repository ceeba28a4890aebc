/*
 * Builds the stage-reward strip: one NGUI unit per reward entry, five to a page, each shown as
 * claimed, claimable or locked from the progress csKey reports. UnitCreate spawns and wires the
 * units once. UnitUpdate re-pages and refreshes them when the back and next buttons change
 * viewNum. btn_ShowInfo fills the info label for a clicked unit, and each StageRewardUnit keeps
 * its index and a link back here to look up its entry when claimed.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageReward : MonoBehaviour {
	public UILabel Label_Info;
	public Transform List;
	
	List<GameObject> RewardList = new List<GameObject> ();
	/// <summary>
	/// Reward entries by index: the part before '_' names the item and the number after it goes
	/// with it; indices 5, 9 and 12 are handled apart.
	/// </summary>
	string[] imgList = new string[]{"i0_3","k0_4","d0_3","c0_4","a0_5","player1_0","l0_6","m0_7","d0_7","itemCash0_0"
	,"l2_7","a2_7","itemCash1_0","i1_9","n1_9","e2_9"};
	
	// Use this for initialization
	void Start () {
		DelUnit ();
		UnitCreate ();
	}
	
	/// <summary>
	/// StageRewardUnit passes this entry to csKey.AddBagItem when its reward is claimed.
	/// </summary>
	public string GetReward(int _n)
	{
		return imgList[_n];
	}

	private void UnitCreate()
	{
		// Reward i unlocks once n reaches 2i + 1, e.g. a high level of 9 gives n = 3, enough for
		// rewards 0 and 1.
		int n = csKey.GetHightLevel () / 3;	
		int LevelGroup = System.Math.Min (csKey.GetCurrentLevelGroup () / 5, 3);
		viewNum = LevelGroup;
		
		for(int i = 0; i<imgList.Length; i++)
		{
			// Five units per 190-wide page: with LevelGroup 0, i = 0 sits at -380 and i = 2 at 0,
			// and each later group, up to the last page, shifts everything left by 950.
			int pageX = (i - (LevelGroup * 5)) * 190;
			
			GameObject go = Instantiate (Resources.Load("PREFAB/ngui_StageRewardUnit"),Vector3.zero,Quaternion.identity) as GameObject;
			
			go.transform.parent = List;
			// The name carries the index to btn_ShowInfo, which parses it back.
			go.name = i.ToString ();
			
			RewardList.Add (go);
			
			go.transform.localPosition = new Vector3(pageX - 380,12,0);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			
			go.GetComponent<StageRewardUnit>().Num = i;
			
			// 캐릭터
			if(i == 5)
			{
				go.GetComponent<StageRewardUnit>().img_Reward.spriteName = imgList[i].Split ('_')[0];
				
				go.GetComponent<StageRewardUnit>().img_Reward.SetDimensions(76,132);
			}
			else if(i == 9)
			{
				go.GetComponent<StageRewardUnit>().img_Reward.spriteName = "item_g";
				go.GetComponent<StageRewardUnit>().img_Reward.SetDimensions(100,98);
			}
			else if(i == 12)
			{
				go.GetComponent<StageRewardUnit>().img_Reward.spriteName = "item_g";
				go.GetComponent<StageRewardUnit>().img_Reward.SetDimensions(100,98);
			}
			else
			{
				// All other entries use "artifact_" plus the entry's first letter and "0".
				go.GetComponent<StageRewardUnit>().img_Reward.spriteName = "artifact_" + imgList[i][0] + "0";
			}
			
			// Labels run 1, 3, 5 up to 31 STAGE, the same odd numbers the unlock check uses.
			go.GetComponent<StageRewardUnit>().label_stage.text = (i * 2 + 1).ToString () + " STAGE";
			
			go.GetComponent<StageRewardUnit>().Reward = gameObject.GetComponent<StageReward>();
			// Clicking the unit calls btn_ShowInfo with this unit as the argument.
			EventDelegate _delegate = new EventDelegate(transform.GetComponent<StageReward> (), "btn_ShowInfo");
			_delegate.parameters[0] = MakeParameter(go,typeof(GameObject));
			EventDelegate.Add(go.GetComponent<UIButton>().onClick, _delegate);
				
			// Claimed is checked before unlocked, so a paid reward never shows its get button
			// again.
			if(csKey.GetStageReward(i) == true)
			{
				go.GetComponent<StageRewardUnit>().Off ();	
			}
			else if(n >= (i*2)+1)
			{
				go.GetComponent<StageRewardUnit>().On ();
			}
			else
			{
				go.GetComponent<StageRewardUnit>().Lock ();
			}
		}
	}
	private void DelUnit()
	{
		for(int i = 0; i<RewardList.Count; i++)
		{
			Destroy (RewardList[i]);
		}
		RewardList.Clear ();
	}
	
	/// <summary>
	/// Same layout and state check as UnitCreate, but paged by viewNum instead of the current level
	/// group.
	/// </summary>
	private void UnitUpdate()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		
		int n = csKey.GetHightLevel () / 3;	
		
		for(int i = 0; i<RewardList.Count; i++)
		{
			int pageX = (i - (viewNum * 5)) * 190;
			
			RewardList[i].transform.localPosition = new Vector3(pageX - 380,12,0);
				
			if(csKey.GetStageReward(i) == true)
			{
				RewardList[i].GetComponent<StageRewardUnit>().Off ();	
			}
			else if(n >= (i*2)+1)
			{
				RewardList[i].GetComponent<StageRewardUnit>().On ();
			}
			else
			{
				RewardList[i].GetComponent<StageRewardUnit>().Lock ();
			}
		}
	}
	
	/// <summary>
	/// Page index, kept between 0 and 3; page 3 holds only the last entry, index 15.
	/// </summary>
	private int viewNum = 0;
	
	public void btn_ViewBack()
	{
		viewNum--;
		
		if(viewNum < 0)
		{
			viewNum = 0;
		}
		
		UnitUpdate ();
	}
	
	public void btn_ViewNext()
	{
		viewNum++;
		
		if(viewNum > 3)
		{
			viewNum = 3;
		}
		
		UnitUpdate ();
	}
	
	public void btn_ShowInfo(GameObject _go)
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		int n = int.Parse(_go.name);
		// The entry's name part and its number after '_' select the comment text shown.
		Label_Info.text = Ngui.Xml_ArtifactCommentLoad (imgList[n].Split ('_')[0],int.Parse(imgList[n].Split ('_')[1]));
	}
	
	/// <summary>
	/// Wraps _value as an NGUI delegate argument typed so that btn_ShowInfo receives a GameObject.
	/// </summary>
	private EventDelegate.Parameter MakeParameter(Object _value, System.Type _type)
	{
		return new EventDelegate.Parameter{ obj = _value, expectedType = _type };
	}
}
