/*
 * Drives the game's NGUI screens: the in-game HUD (HP, money, kill bar, buff timer, boss bars,
 * banners), the lobby menu, the upgrade window with its stat, item-bag, skill, store and costume
 * tabs, and the revival, death, pause, stage-jump and king-speech windows. Saved values are read
 * and written through csKey, and gameplay objects are reached through the Manager, Player,
 * PlayerState, csSound and csStart singletons. Button handlers usually change that state first and
 * then call the ui_ refresh methods to redraw labels and sprites. Static Xml_ helpers reload and
 * parse a TextAsset from Resources/XML on every call. Windows that pause play set Time.timeScale
 * to 0, and the matching close or continue handler sets it back to 1.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class Ngui : MonoBehaviour
{
	static Ngui instance_;

	/// <summary>
	/// Lazy accessor. It first looks for a component already in the scene, and only if none exists
	/// does it create a "0_Manager" object with a new component. A component made that way has none
	/// of the inspector-assigned widget references.
	/// </summary>
	public static Ngui Instance
	{
		get
		{
			if(instance_ == null)
			{
				instance_ = FindObjectOfType(typeof(Ngui)) as Ngui;
				if(instance_ == null)
				{
					GameObject obj = new GameObject("0_Manager");
					instance_ = obj.AddComponent(typeof(Ngui)) as Ngui;
				}
			}
			return instance_;
		}
	}

	public GameObject ui_Deley;
	/// <summary>
	/// Pool of boss HP bars. show_BossHp hands each new boss the first inactive entry.
	/// </summary>
	public GameObject[] Boss_Hp;
	
	/// <summary>
	/// These values are not in go_GameText index order: start uses element 0, boss uses 1 and
	/// gameover uses 2.
	/// </summary>
	public enum GAMETEXT
	{
		gameover,
		start,
		boss,
		
	}
	

	

	public UIScrollBar HP;
	public UILabel HP_Label;
	public UILabel	inGame_Money;
	


	public GameObject ui_ChrFbx;
	public GameObject ui_inGame;
	public GameObject ui_btnStart;

	/// <summary>
	/// Menu windows picked by index through win_MenuWindowOpen. The callers here use 0 for upgrade,
	/// 2 for mission, 3 for option and 4 for quit.
	/// </summary>
	public GameObject[] winMenuWindow;
	public GameObject  winMenu;
	public GameObject  winPause;
	/// <summary>
	/// Upgrade-window tabs shown by UpgreadMenuShow. From the callers: 0 stat, 1 item bag, 2 skill,
	/// 3 store, 4 costume.
	/// </summary>
	public GameObject[] winUpgradMenu;
	public GameObject[] ui_SkillBtn;
	public GameObject winRivival;
	public GameObject winDeath;
	
	public GameObject winItemInfo;

	public GameObject winClearWindow;
	public GameObject winNextLevelAlram;
	public GameObject winStageJump;
	public GameObject winStageLoad;
	
	public GameObject winItemCashRnd;
	public GameObject winItemDel;
	
	public GameObject winTutorial;
	public GameObject winInappAtfChose;

	public GameObject winVersion;

	public GameObject winStageReaward;
	
	public UISprite ui_KillBar;
	public UILabel 	Label_KillMobCount;
	
	/// <summary>
	/// Indexes 0 and 2 hold the percentage text and indexes 1 and 3 hold the "lv N" text. Each
	/// value is written twice, once for each of the two windows that show it.
	/// </summary>
	public UILabel[] Laber_ItemCashRndExp;
	public UISprite[] ui_ItemCashRndExp;
	/// <summary>
	/// Step of the artifact-experience curve. Level i costs i * 6 + 5 points, so the costs run 5,
	/// 11, 17, 23 and so on.
	/// </summary>
	int ArtfactExpLv = 6;
	
	public GameObject ui_ClearStage;
	public GameObject ui_Cash;
	public GameObject[] ui_Lock;
	public UISprite ui_MoneyBouns;
	public GameObject Sp_CashRndOK;
	
	public UISprite ui_ClearBounsImage;
	public UILabel	Label_ClearBounsComment;
	public UILabel	Label_ClearBounsLv;
	
	/// <summary>
	/// Bag popups. Index 0 is the equip error, 1 is the upgrade error and 2 is the upgrade
	/// confirmation showing the price.
	/// </summary>
	public GameObject[] winBag;	
	public UILabel[] Bag_Label;
	
	public GameObject ui_NextStage;
	public GameObject ui_BackStage;
	public UILabel	ui_Stage;
	public UISprite[] ui_StageLevel;

	public UILabel[] Chr_Stat;
	public GameObject Stat_Main;
	public UILabel[] Stat_Label;
	public UILabel[] Stat_Money_Label; 
	public UILabel[] Stat_Cash_Label; 
	public UILabel[] Stat_Lv; 
	public UISprite[] Stat_Icon;
	public UISprite Stat_TypeIcon;
	public UILabel Stat_TypeLabel;
	
	public GameObject ui_NewPet;
	public GameObject ui_NewItem;
	public GameObject ui_NewMission;
	public GameObject ui_NewOption;
	
	public GameObject[] ui_NewSkill;
	public GameObject[] ui_NewUpgread;
	
	public GameObject go_btnRevival; 
	public UILabel RevivalCashCount;
	/// <summary>
	/// Element 0 is the ad-revival button marker, whose active state picks the revive path in
	/// btn_RevivalOk. Element 1 is shown while the ad plays.
	/// </summary>
	public GameObject[] go_RevivalAdShow;
   
	public UILabel SpawnCount_Lebel;
	
	public GameObject ui_KingSpeech;
	public UILabel KingSpeech_Label;
	
	public GameObject[] SlotItem;
	public GameObject BagItem;
	public GameObject BagItemSelect;
	public int BagItemSelectionNum;
	
	public UILabel[] Label_CrownCount;
	
	public GameObject winArtfactBuff;
	public UISprite img_ArtfactBuff;
	public UILabel lable_ArtfactBuff;
	
	public GameObject go_BuffTimer;
	public GameObject winPet;
	public GameObject go_DamageBG;
	
	/// <summary>
	/// Banner objects indexed as described on GAMETEXT.
	/// </summary>
	public GameObject[] go_GameText;
	
	public GameObject go_btnPresent;
	public GameObject winInappLock;
	
	public FollowText ui_CartIn;

	public CSkillInfo cSkillInfo;

	public GameObject go_END;

	/// <summary>
	/// Page offset for the item bag: slot i reads bag entry i + BagNum * 24. It is read but never
	/// assigned in this class, so it keeps its default of 0.
	/// </summary>
	int BagNum;

	/// <summary>
	/// Character index 0 or 1 shown in the upgrade window. win_UpgradeOpen loads it from csKey and
	/// btn_ChrChangeNext cycles it.
	/// </summary>
	int SelectChrNum;
	
	void Start()
	{
	


	}



	/// <summary>
	/// Sets the stat-tab buttons from PP_UPGREADTYPE. Value 0 shows coin icons and offers a switch
	/// to gem upgrades; value 1 shows gem icons and offers a switch back to money. Any other stored
	/// value is reset to 0 and handed to btn_UpgreadType. That flips it to 1 and calls back here,
	/// so the screen ends in the case-1 layout.
	/// </summary>
	void ui_UpgreadTypeUpdate()
	{
		int point_Num = csKey.GetInt("PP_UPGREADTYPE");
		switch (point_Num) {
		case 0:
			Stat_TypeLabel.text = "보석으로\n업그레이드 하기" ;
			Stat_Icon[0].spriteName = "btn_icon_coin";
			Stat_Icon[1].spriteName = "btn_icon_coin";
			Stat_TypeIcon.spriteName = "item_g";
			break;
		case 1:
			Stat_TypeLabel.text = "돈으로\n업그레이드 하기" ;
			Stat_Icon[0].spriteName = "item_g";
			Stat_Icon[1].spriteName = "item_g";
			Stat_TypeIcon.spriteName = "btn_icon_coin";
			break;
		default:
			csKey.SetInt("PP_UPGREADTYPE",0);
			btn_UpgreadType();
			break;
		}
	}


	/// <summary>
	/// Binds the first inactive HP bar to the boss. The bar follows the Monster's
	/// GuardianHelmetPoint and reads its health through the Monster reference. If every bar is
	/// already active, the boss gets none. _tm must carry a Monster component.
	/// </summary>
	public void show_BossHp(Transform _tm)
	{
		for(int i=0;i<Boss_Hp.Length;i++)
		{
			if(Boss_Hp[i].activeSelf == false)
			{
				Boss_Hp[i].SetActive(true);
				Boss_Hp[i].GetComponent<FollowText>().Tm_Target = _tm.GetComponent<Monster>().GuardianHelmetPoint;
				BossHpBar BarScript = Boss_Hp[i].GetComponent<BossHpBar>();
				BarScript.Mob = _tm.GetComponent<Monster>();
				break;
			}
		}
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the object stays visible
	/// until time runs again.
	/// </summary>
	IEnumerator IE_Hide(float deley,GameObject _go)
	{

		yield return new WaitForSeconds(deley);
		_go.SetActive(false);
	}
	/// <summary>
	/// The object is activated only when the coroutine resumes, so even a delay of 0 defers it past
	/// the current call.
	/// </summary>
	IEnumerator IE_Show(float deley,GameObject _go)
	{
		
		yield return new WaitForSeconds(deley);
		_go.SetActive(true);
	}

	/// <summary>
	/// Shows a banner and schedules its hide. Start hides after 3 seconds, boss and game over after
	/// 2.5. Only the boss banner is moved, and only when a non-negative position number is given.
	/// </summary>
	public void ui_ShowGameText(GAMETEXT _txt, int _posNum = -1)
	{
		switch(_txt)
		{
			case GAMETEXT.start:
				go_GameText[0].SetActive(true);
				StartCoroutine(IE_Hide(3f,go_GameText[0]));
				break;
			case GAMETEXT.boss:
				go_GameText[1].SetActive(true);
				StartCoroutine(IE_Hide(2.5f,go_GameText[1]));
				if(_posNum >=0)
				{
					// Four positions share one corner. For example, _posNum 9 gives 9 * 0.25 =
					// 2.25, which truncates to 2 and places the banner at (292, -177). Values of
					// 16 or more fall to default and keep the previous position.
					int imgNum = (int)(_posNum * 0.25f);
					switch(imgNum)
					{
					case 0:
						go_GameText[1].transform.localPosition = new Vector3(-331f,138,0);
						break;
					case 1:
						go_GameText[1].transform.localPosition = new Vector3(282f,148,0);
						break;
					case 2:
						go_GameText[1].transform.localPosition = new Vector3(292,-177,0);
						break;
					case 3:
						go_GameText[1].transform.localPosition = new Vector3(-342f,-157,0);
						break;
					default:
						break;
					} 
				}
				break;
			case GAMETEXT.gameover:
				go_GameText[2].SetActive(true);
				StartCoroutine(IE_Hide(2.5f,go_GameText[2]));
				break;
			
		}
	}

	public void win_InappAtfChose()
	{
		winInappAtfChose.SetActive(true);
	}
	

	/// <summary>
	/// Flips PP_UPGREADTYPE between 0 and 1. Any other value becomes 0 and the method recurses
	/// once, so the stored value ends at 1. It then redraws the icons, replays Stat_Main's scale
	/// tween from its start, and rewrites the price labels.
	/// </summary>
	public void btn_UpgreadType()
	{
		int point_Num = csKey.GetInt("PP_UPGREADTYPE");
		switch (point_Num) {
		case 0:
			csKey.SetInt("PP_UPGREADTYPE",1);
			break;
		case 1:
			csKey.SetInt("PP_UPGREADTYPE",0);
			break;
		default:
			csKey.SetInt("PP_UPGREADTYPE",0);
			btn_UpgreadType();
			break;
		}
		ui_UpgreadTypeUpdate();

		Stat_Main.GetComponent<TweenScale>().tweenFactor = 0;
		Stat_Main.GetComponent<TweenScale>().enabled = true;
		win_Upgrade_StatLabel();
	}
	


	

	public void win_PresentOpen()
	{
		Instance.go_btnPresent.SetActive(true);
		csSound.Instance.Play(csSound.TYPE.Mail);
	}
	
	/// <summary>
	/// The label tracks _tm on screen through the game camera taken from Manager, so it must be set
	/// after each target change.
	/// </summary>
	public void ui_CartInShow(Transform _tm)
	{
		ui_CartIn.gameObject.SetActive(true);
		ui_CartIn.Tm_Target = _tm;
		ui_CartIn.gameCamera = Manager.Instance.GameCamera.camera;
	}
	public void ui_CartInHide()
	{
		ui_CartIn.gameObject.SetActive(false);
		
	}
	
	/// <summary>
	/// Fill is the fraction (_max - n) / _max. For example, _max 40 and n 10 give 30 * (1 / 40) =
	/// 0.75.
	/// </summary>
	public void ui_KillMobCount( int n, int _max)
	{
		float killAmount = 0;
		killAmount = ((_max - n) * (1f / _max));
		ui_KillBar.fillAmount = killAmount;
	}
	
	/// <summary>
	/// Places the two middle-boss markers on the kill bar. The group number is first reduced by one
	/// or two monster-up blocks so it is counted within its map theme. Multiplied by 3, it indexes
	/// cumulative mob counts from Xml_GetStageMobCount. The markers sit at each sub-stage's share
	/// of a 1200-unit bar. For example, cumulative counts of 100, 130, 170 and 220 give Stage_Max
	/// 120, so the markers land at 30 * 10 = 300 and 70 * 10 = 700.
	/// </summary>
	public void ui_KillMobMiddleBoss()
	{
		int _stageNum = csKey.GetCurrentLevelGroup();
		int _level = _stageNum / Manager.Instance.GetMonsterUpBlock();
		
		switch(_level)
		{
			case 1:
				_stageNum -= Manager.Instance.GetMonsterUpBlock();
				break;
			case 2:
				_stageNum -= Manager.Instance.GetMonsterUpBlock() * 2;
				break;
			default:
				break;
		}
		
		
		_stageNum *= 3;
		int Stage_1 = Xml_GetStageMobCount(_stageNum);
		int Stage_2 = Xml_GetStageMobCount(_stageNum + 1) - Stage_1;
		int Stage_3 = Xml_GetStageMobCount(_stageNum + 2) - Stage_1;
		int Stage_4 = Xml_GetStageMobCount(_stageNum + 3);
		int Stage_Max = Stage_4 - Stage_1;
		
		float imgPos_Stage_2 = (1200f / Stage_Max) * Stage_2;
		float imgPos_Stage_3 = (1200f / Stage_Max) * Stage_3;
		
		ui_KillBar.transform.FindChild("0").localPosition = new Vector3(imgPos_Stage_2,0,0);
		ui_KillBar.transform.FindChild("1").localPosition = new Vector3(imgPos_Stage_3,0,0);
		
		UILabel lb = ui_KillBar.transform.FindChild("Label_Stage").GetComponent<UILabel>();
		// This reads the unadjusted group again, so the label shows the absolute stage number
		// starting from 1.
		lb.text = "STAGE - " + (csKey.GetCurrentLevelGroup() + 1);
		
	}
	
	public void ui_DamageBG(bool _b)
	{
		go_DamageBG.SetActive(_b);
	}
	
	/// <summary>
	/// The pet window opens only while csWeb reports a time-server connection. Otherwise the object
	/// passed in by the button is activated instead.
	/// </summary>
	public void win_PetOpen(GameObject _go)
	{
		if(csWeb.Instance.ConnectTimeServer)
		{
			ui_NewPet.SetActive(false);
			winPet.SetActive(true);
			win_MenuClose();
		}
		else
		{
			_go.SetActive(true);
		}
	}

	public void Hide_Lock ()
	{
		for(int i =0;i<ui_Lock.Length;i++)
		{

			ui_Lock[i].SetActive(false);			
		}
	}

	public void btn_TestLevel()
	{
		csKey.SetTestHightLevel(41);
	}
	
	public void btn_TestShadow()
	{
		// Toggle: a stored 1 becomes 0, and anything else, including an unset key, becomes 1.
		if(csKey.GetInt("PP_SHADOW") == 1)
		{
			csKey.SetInt("PP_SHADOW",0);
		}
		else
		{
			csKey.SetInt("PP_SHADOW",1);
		}
	}
	
	public void ui_BuffTimerOpen()
	{
		go_BuffTimer.SetActive(true);
	}
	
	/// <summary>
	/// buffAmount is elapsed over total. The child sprite is filled with the remainder, so the ring
	/// drains. For example, _max 30 and _value 12 give 0.4 elapsed and a fill of 0.6. At 1.0 or
	/// more the timer object hides itself.
	/// </summary>
	public void ui_BuffTimer(int _max, float _value)
	{
		float buffAmount = 1.0f / _max * _value;
		
		go_BuffTimer.transform.GetChild(0).GetComponent<UISprite>().fillAmount = 1-buffAmount;
		if(buffAmount >= 1.0f)
		{
			go_BuffTimer.SetActive(false);

		}
	}
	
	/// <summary>
	/// Any non-zero n turns music on. BGM_MAIN is restarted in both branches so csSound applies the
	/// new flag at once.
	/// </summary>
	public void OnSoundBgm(int n)
	{
		if(n == 0)
		{
			csSound.Instance.OnSoundBGM = false;
			csSound.Instance.BGM(csSound.TYPE.BGM_MAIN);
		}
		else
		{
			csSound.Instance.OnSoundBGM = true;
			csSound.Instance.BGM(csSound.TYPE.BGM_MAIN);
		}

	}
	public void OnSoundEffect(int n)
	{
		if(n == 0)
		{
			csSound.Instance.OnSoundEffect = false;

		}
		else
		{
			csSound.Instance.OnSoundEffect = true;
		}

	}

	
	/// <summary>
	/// A stored 0 means music is off. Pressing the button then stores 1, shows the sound icon and
	/// turns music on; otherwise it shows the mute icon and turns music off. The same 0/1 meaning
	/// drives the icons in win_OptionOpen.
	/// </summary>
	public void btn_SoundBGM(GameObject _go)
	{
		if(csKey.GetInt("PP_SOUNDBGM") == 0)
		{
			csKey.SetInt("PP_SOUNDBGM",1);
			_go.GetComponent<UISprite>().spriteName = "btn_sound_gray";
			_go.GetComponent<UIButton>().normalSprite = "btn_sound_gray";
			OnSoundBgm(1);
		}
		else
		{
			_go.GetComponent<UISprite>().spriteName = "btn_mute_gray";
			_go.GetComponent<UIButton>().normalSprite = "btn_mute_gray";
			csKey.SetInt("PP_SOUNDBGM",0);
			OnSoundBgm(0);
		}
	}
	public void btn_SoundEffect(GameObject _go)
	{
		if(csKey.GetInt("PP_SOUNDEFFECT") == 0)
		{
			csKey.SetInt("PP_SOUNDEFFECT",1);
			OnSoundEffect(1);
			_go.GetComponent<UISprite>().spriteName = "btn_sound_gray";
			_go.GetComponent<UIButton>().normalSprite = "btn_sound_gray";
			
		}
		else
		{
			csKey.SetInt("PP_SOUNDEFFECT",0);
			OnSoundEffect(0);
			_go.GetComponent<UISprite>().spriteName = "btn_mute_gray";
			_go.GetComponent<UIButton>().normalSprite = "btn_mute_gray";
			
		}
	}
	
	public UILabel netSpeed;
	public UILabel FPS;
	
	public void SetFPS(int n)
	{
		this.FPS.text = n.ToString();
	}
	
	public void win_TutorialOpen()
	{
		winTutorial.SetActive(true);
	}
	
	public void win_TutorialClose()
	{
		winTutorial.SetActive(false);
	}
	/// <summary>
	/// The button's GameObject name must parse as an integer. Names 0 to 2 buy the matching coin
	/// product through N_BillingManager, 3 opens the bag-lock purchase window, and any other number
	/// does nothing.
	/// </summary>
	public void btn_Inapp(GameObject _go)
	{
		switch( int.Parse(_go.name))
		{
		case 0:
			N_BillingManager.purchase("mobs_coin0");
			break;
		case 1:
			N_BillingManager.purchase("mobs_coin1");
			break;
		case 2:
			N_BillingManager.purchase("mobs_coin2");
			break;
		case 3:
			winInappLock.SetActive(true);
			break;
		}
		
	}
	
	/// <summary>
	/// Costs 500 gems and calls csKey.BuyBag(1). With fewer gems the handler returns with no
	/// message and leaves the window open.
	/// </summary>
	public void btn_Inapp_Lock()
	{
		int n = csKey.GetCash();
		if(n >= 500)
		{
			csKey.SubCash(500);
			csKey.BuyBag(1);
			Instance.ui_CashUpdate();
			Hide_Lock();
			winInappLock.SetActive(false);
		}
	}

	
	/// <summary>
	/// Picks the stage-start artifact buff. The random code from csKey is cut at its first '_', its
	/// first character chooses the sprite "artifact_&lt;char&gt;0", and the description is built at
	/// level 6, so XML values are multiplied by 7. The trimmed code is stored with SetBuffCode
	/// before the buff count and the player buff are switched on.
	/// </summary>
	public string win_ArtfactBuffOpen()
	{
		ui_BuffTimerOpen();
		winArtfactBuff.SetActive(true);
		string code = csKey.GetBuffRandomCode().Split('_')[0];
		img_ArtfactBuff.spriteName = "artifact_" + code[0] + "0";
		lable_ArtfactBuff.text = Xml_ArtifactCommentLoad(code,6);
		csKey.SetBuffCode(code);
		
		PlayerState.Instance.SetBuffCount(true);
		Player.Instance.OnBuff();
		return code;
	}
	
	/// <summary>
	/// Turns stored artifact experience into a level and a progress fraction. Each level's cost is
	/// subtracted while affordable. At the first unaffordable level i, itemLv = i, capped at 7 with
	/// a full bar from i = 7 on. For example, 20 points pay 5 and 11, leave 4 against a cost of 17,
	/// and show "23%" and "lv 5". itemPerEX is the same fraction with one more point, previewing
	/// the next award.
	/// </summary>
	private void ui_ItemCashRndExp_Updata()
	{
		int artifactRndExp = csKey.GetArtifactRndExp();
		float itemPer = 0;
		float itemPerEX = 0;
		int itemLv = 0;
		for(int i =0 ;i < 10 ; i++)
		{
			int rndValue = i * ArtfactExpLv + 5;
			if(artifactRndExp >= rndValue)
			{
				artifactRndExp -= rndValue;
			}
			else
			{
				if(i >=7)
				{
					itemLv = 7;
					itemPer = 1;
					break;
				}
				else
				{
					itemLv = i;
				}
				itemPer = 1.0f / rndValue * artifactRndExp;		
				itemPerEX = 1.0f / rndValue * (artifactRndExp+1);
				break;
			}
			
		}
		if(itemPer < 0 )
		{
			itemPer =0;
		}
		
		
		
		Laber_ItemCashRndExp[0].text = ((int)(itemPer * 100)).ToString() + "%";
		Laber_ItemCashRndExp[2].text = ((int)(itemPer * 100)).ToString() + "%";
		
		Laber_ItemCashRndExp[1].text = "lv " + (3+itemLv).ToString();
		Laber_ItemCashRndExp[3].text = "lv " + (3+itemLv).ToString();
		
		ui_ItemCashRndExp[0].fillAmount = itemPer;
		ui_ItemCashRndExp[1].fillAmount = itemPer;
		
		ui_ItemCashRndExp[2].fillAmount = itemPerEX;
		ui_ItemCashRndExp[3].fillAmount = itemPerEX;
	}
	
	/// <summary>
	/// Two-step state of the gem draw window. False is the plain draw; true means the player has
	/// committed the stored experience to a boosted draw.
	/// </summary>
	bool bCashExpRun = false;
	/// <summary>
	/// The first press reads the level number out of the "lv N" label that ui_ItemCashRndExp_Updata
	/// wrote, so that label format must hold. It then turns the check green, zeroes the bars and
	/// states the minimum item level. A second press reopens the window in its plain state.
	/// </summary>
	public void btn_ItemCashSelectItem()
	{
		if(bCashExpRun == false)
		{
			bCashExpRun = true;
			string[] levelText = Laber_ItemCashRndExp[1].text.Split(' ');
			int itemNum = int.Parse(levelText[1]);
			
			Sp_CashRndOK.GetComponent<UISprite>().spriteName = "btn_check_green";
			Sp_CashRndOK.GetComponent<UIButton>().normalSprite = "btn_check_green";
			
			Laber_ItemCashRndExp[0].text = "0%";
			Laber_ItemCashRndExp[2].text = "0%";
			
			Laber_ItemCashRndExp[1].text = "lv 3";
			Laber_ItemCashRndExp[3].text = "lv 3";

			ui_ItemCashRndExp[0].fillAmount = 0;
			ui_ItemCashRndExp[1].fillAmount = 0;
			
			ui_ItemCashRndExp[2].fillAmount = 0;
			ui_ItemCashRndExp[3].fillAmount = 0;
			
			winItemCashRnd.transform.FindChild("Label_Main").GetComponent<UILabel>().text = "LV " + itemNum + "이상의 아이템이 나옵니다.";
			
		}
		else
		{
			win_ItemCashRnd_Open();
		}
		
		
	}
	
	public void win_ItemCashRnd_Open()
	{
		bCashExpRun = false;
		
		Sp_CashRndOK.GetComponent<UISprite>().spriteName = "btn_check_gray";
		Sp_CashRndOK.GetComponent<UIButton>().normalSprite = "btn_check_gray";
		winItemCashRnd.transform.FindChild("Label_Main").GetComponent<UILabel>().text = "LV3 이상 아이템이 랜덤으로 나옵니다.";
		
		winItemCashRnd.SetActive(true);
		
		
		
		ui_ItemCashRndExp_Updata();
	}
	/// <summary>
	/// Both draws cost 10 gems. buyBegData becomes 1 once the high level times 0.333 exceeds one
	/// monster-up block. Gems are taken only when AddBagItem returns true. When it returns false,
	/// gems and experience are untouched and the window stays open. The item tab and gem label are
	/// refreshed either way.
	/// </summary>
	public void btn_itemCashRnd_Ok()
	{
		int cashData = csKey.GetCash();
		int buyBegData = 0;
		if((csKey.GetHightLevel() * 0.333f) > Manager.Instance.GetMonsterUpBlock())
		{
			buyBegData = 1;
		}
		if(bCashExpRun)
		{
			// Repeats the experience walk from ui_ItemCashRndExp_Updata. Here the first
			// unaffordable level i maps to a minimum item level of i + 2, or 10 from i = 7 on. For
			// example, 20 points give i = 2 and a range of 4 to 8.
			int artifactRndExp = csKey.GetArtifactRndExp();
			int itemNum = 0;
			for(int i =0 ;i < 10 ; i++)
			{
				int rndValue = i * ArtfactExpLv + 5;
				if(artifactRndExp >= rndValue)
				{
					artifactRndExp -= rndValue;
				}
				else
				{
					if(i >= 7)
					{
						itemNum = 10;
						break;
					}
					itemNum = i+2;
					break;
				}
			}
			
			if(cashData >= 10)
			{
				int endItemNum = 8;
				// A minimum above 8 collapses the range to exactly 9 to 9.
				if(endItemNum < itemNum)
				{
					itemNum = 9;
					endItemNum = 9; 
				}

				if(csKey.AddBagItem(csKey.GetDropRareItemCode(itemNum,endItemNum,buyBegData)) == true)
				{
					csSound.Instance.Play(csSound.TYPE.Present);
					csKey.SubCash(10);
					winItemCashRnd.SetActive(false);
					csKey.ResetArtifactRndExp();
					csKey.SetInt("PP_NEWITEMCOUNT", 0);
					
				}
			}
		}
		else
		{
			if(cashData >= 10)
			{
				// The plain draw uses the fixed range 2 to 7 and earns one experience point
				// instead of spending it.
				if(csKey.AddBagItem(csKey.GetDropRareItemCode(2,7,buyBegData)) == true)
				{
					csKey.SubCash(10);
					winItemCashRnd.SetActive(false);
					csKey.AddArtifactRndExp();
				}
			}
	
		}

		btn_Item();
		ui_CashUpdate();
		
		
	}
	
	public void win_DeathMenuOpen()
	{
		// Stores Death mode so that win_UpgradeOpen hides, and win_UpgradeClose reopens, this
		// window rather than the revival one.
		csKey.SetInt("PP_GAMEMODE",(int)Manager.GAMEMODE.Death);
		winDeath.SetActive(true);
	}
	
	private void ui_CrownCountUpdata()
	{
		// Indexes 0 and 1 show gold crowns and 2 and 3 silver, each duplicated for two windows.
		Label_CrownCount[0].text = csKey.GetCrownCount("gold").ToString();
		Label_CrownCount[1].text = Label_CrownCount[0].text;
		Label_CrownCount[2].text = csKey.GetCrownCount("silver").ToString();
		Label_CrownCount[3].text = Label_CrownCount[2].text;
	}
	
	/// <summary>
	/// Opens the stage-clear window. With _b false the character model and open button are hidden
	/// and the next-level alarm opens without its pet label. The alarm shows _n clear labels when
	/// the stage level-up block is positive, otherwise all 3.
	/// </summary>
	public void win_ClearWinOpen(bool _b, int _n = 3)
	{
		ui_DamageBG(false);
		ui_CrownCountUpdata();
		ui_ClearStage.SetActive(false);
		winClearWindow.SetActive(true);
		if(_b == false)
		{
			winClearWindow.transform.FindChild("ChrFBX").gameObject.SetActive(false);
			winClearWindow.transform.FindChild("btn_Open").gameObject.SetActive(false);
			
			int stageNewLevelUp = csKey.GetStageLevelUpBlock();
			if(stageNewLevelUp >0)
			{
				win_NextLevelAlramOpen(_n,false);
			}
			else
			{
				win_NextLevelAlramOpen(3,false);
			}

		}
	}
	
	/// <summary>
	/// The badge stays up until PP_NEWOPTION reaches the app version, which win_OptionOpen stores
	/// when the options are opened.
	/// </summary>
	public void ui_NewOptionShow()
	{
		int n = csKey.GetInt("PP_NEWOPTION");
		if(n < csStart.Instance.GetVersion())
		{
			ui_NewOption.SetActive(true);
		}
		else
		{
			ui_NewOption.SetActive(false);
		}
	}
	public void ui_NewItemShow()
	{
		int n = csKey.GetInt("PP_NEWITEMCOUNT");
		if(n > 0)
		{
			ui_NewItem.SetActive(true);
			ui_NewItem.transform.GetChild(0).GetComponent<UILabel>().text = n.ToString();
		}
		else
		{
			ui_NewItem.SetActive(false);
		}
	}
	/// <summary>
	/// PP_NEWSKILL holds '/'-separated flags, and the piece after the last '/' is never read. For
	/// example, "1/0/1/" lights skill buttons 0 and 2 and hides 1. Each piece must be an integer.
	/// </summary>
	public void ui_NewSkillShow()
	{
		string[] n = csKey.GetString("PP_NEWSKILL").Split('/');
		
		for(int i = 0; i < n.Length-1; i++)
		{
			if(int.Parse(n[i]) == 1)
				ui_NewSkill[i].SetActive(true);
			else
				ui_NewSkill[i].SetActive(false);
		}
	}

	
	
	/// <summary>
	/// Builds and pauses on the revival window, saving data first. The gem price is RevivalCount *
	/// 5, raised to 1 for the first revival.
	/// </summary>
	public void win_RevivalOpen()
	{
		ui_CashUpdate();
		ui_DamageBG(false);
		go_btnRevival.SetActive(true);
		ui_CashActive(true);				
		ui_inGameUi(false);
		ui_CrownCountUpdata();
		Instance.ui_NewUpgrade();
		
		
		int costCash = Manager.Instance.RevivalCount * 5;
		if(costCash == 0)
		{
			costCash =1;
		}
		
		
		// Only the first revival can skip the gem price. GetBuyBag() == 2 hides the price
		// outright. Otherwise an available ad shows the ad button in place of the price.
		if(costCash == 1)
		{
			if(csKey.GetBuyBag() == 2)
			{
				//광고무료 구매
				RevivalCashCount.parent.gameObject.SetActive(false);
			}				
			else if(csStart.Instance.ReadAd(csStart.AD.uniy))
			{
				//광고 활성일시.
				RevivalCashCount.parent.gameObject.SetActive(false);
				go_RevivalAdShow[0].SetActive(true);
			}
			else
			{
				//광고없음 
				RevivalCashCount.parent.gameObject.SetActive(true);
				go_RevivalAdShow[0].SetActive(false);
				RevivalCashCount.text = " X  " + costCash;
			}
		}
		else
		{
			RevivalCashCount.parent.gameObject.SetActive(true);
			go_RevivalAdShow[0].SetActive(false);
			RevivalCashCount.text = " X  " + costCash;
		}
		
		
		
		winRivival.SetActive(true);		
		Time.timeScale = 0;
		Manager.Instance.SaveData(false);

	}
	
	public GameObject go_win_Deley;
	
	public void win_DeleyActive(bool b)
	{
		go_win_Deley.SetActive(b);
	}

	/// <summary>
	/// Revive path after an ad. It runs the same restore steps as a paid revival without charging
	/// gems, then hides both ad markers.
	/// </summary>
	public void btn_RevivalAdOk()
	{
		csKey.Set_MissionData("Ravival");
		ui_CashActive(false);
		PlayerState.Instance.Initialize(Manager.Instance.PlayerNum,Player.Instance.Costume_Num);
		FX.Instance.DelSkillFx();	
		FX.Instance.PutSkillFx();
		
		ui_inGameUi(true);
		winRivival.SetActive(false);
		Player.Instance.OnRevival();		
		Manager.Instance.RevivalCount++;
		Time.timeScale = 1;
		
		go_RevivalAdShow[0].SetActive(false);
		go_RevivalAdShow[1].SetActive(false);
		
		
	}


	/// <summary>
	/// When the ad marker is showing, this path only starts the ad and hides the pressed button;
	/// btn_RevivalAdOk holds the revive steps for that route. Otherwise gems are charged before
	/// reviving.
	/// </summary>
	public void btn_RevivalOk(GameObject _go)
	{
		if(go_RevivalAdShow[0].activeSelf)
		{
			StartCoroutine(IE_Show(0,go_RevivalAdShow[1]));
			_go.SetActive(false);
			csStart.Instance.ShowAd(csStart.AD.uniy);
		}
		else
		{
			int Revival = Manager.Instance.RevivalCount;
			if(Revival == 0)
			{
				// On the first revival, GetBuyBag() == 2 revives for free.
				if(csKey.GetBuyBag() == 2)
				{
				}
				else
				{
					// Cost is Revival * 5, with anything under 5 raised to 1. So the first paid
					// revival costs 1 gem, the second 5 and the third 10.
					int costCash = Revival * 5;
					if(costCash < 5)
					{
						costCash = 1;
					}
					// If gems are short, the window's text is switched to a shortage message and
					// the handler returns. The game stays paused and nothing is charged.
					if(csKey.GetCash() < costCash)
					{
						winRivival.transform.FindChild("Label_txt").GetComponent<UILabel>().text = "보석이 부족합니다. ";
						winRivival.transform.FindChild("Label_txt").GetComponent<UILabel>().color = new Color(1,1,1);
						return;
					}
					csKey.SubCash(costCash);
				}
			}
			else
			{
				int costCash = Revival * 5;
				if(costCash < 5)
				{
					costCash = 1;
				}
				if(csKey.GetCash() < costCash)
				{
					winRivival.transform.FindChild("Label_txt").GetComponent<UILabel>().text = "보석이 부족합니다. ";
					winRivival.transform.FindChild("Label_txt").GetComponent<UILabel>().color = new Color(1,1,1);
					return;
				}
				csKey.SubCash(costCash);
			}

		
			// Restore order: mission record, hide gems, rebuild stats for the current player and
			// costume, reset the skill effects, show the HUD and close the window. Only then is
			// the player revived, the counter raised for the next price, and time resumed.
			csKey.Set_MissionData("Ravival");
			ui_CashActive(false);
			PlayerState.Instance.Initialize(Manager.Instance.PlayerNum,Player.Instance.Costume_Num);
			FX.Instance.DelSkillFx();	
			FX.Instance.PutSkillFx();
			
			ui_inGameUi(true);
			winRivival.SetActive(false);
			Player.Instance.OnRevival();		
			Manager.Instance.RevivalCount++;
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// Subtracting the whole balance first makes the gem total exactly 1000, while money only rises
	/// by 10.
	/// </summary>
	public void btn_TestCash()
	{
		int n = csKey.GetCash();
		csKey.SubCash(n);
		csKey.AddCash(1000);
		csKey.AddMoney(10);
		ui_CashUpdate();
	}
	
	/// <summary>
	/// The Tapjoy balance is refreshed first. If offerwall content is ready it is shown through
	/// csStart. Otherwise the Tapjoy offers open directly and new placement content is requested
	/// for the next press.
	/// </summary>
	public void btn_FreeCash()
	{
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
		if(csStart.Instance.ReadAd(csStart.AD.tapjoyOfferwel))
		{
			csStart.Instance.ShowAd(csStart.AD.tapjoyOfferwel);
		}
		else
		{
			TapjoyUnity.Tapjoy.ShowOffers();
			csStart.Instance.offerwelPlacement.RequestContent();
		}
	}

	public void btn_TestLock()
	{
		csKey.BuyBag(1);
	}
	
	public void btn_TestSkill()
	{
	}
	
	
	
	/// <summary>
	/// Maps a boss-block number to a 1-based position in the Level list of Mob_Spawn_0. Each Level
	/// holding a BOSSCOUNT child closes a block, and the result is the position of the Level that
	/// closes block _Level. For example, with bosses at the 3rd and 7th Level, an input of 1
	/// returns 3 and 2 returns 7. Zero returns 0, and an input past the last boss returns the total
	/// Level count plus 1.
	/// </summary>
	public static int Xml_GetStageNum(int _Level)
	{
		if(_Level == 0)
		{
			return 0;
		}
		
		string Cxml = "Mob_Spawn_0";
		TextAsset textAsset = (TextAsset)Resources.Load("XML/" + Cxml , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//Level");
		
		int count = 0;
		int monsterCount = 0;
		foreach(XmlElement itemNode in itemNodes)
		{
			
			XmlNodeList itemList = itemNode.SelectNodes("BOSSCOUNT");
			if(itemList.Count != 0)
			{
				if(monsterCount == (_Level -1))
				{
					break;
				}
				monsterCount ++;
			}
			count++;	
		}

		return (count+1);
	}
	
	/// <summary>
	/// Walks the same list as Xml_GetStageNum but sums MOBCOUNT, adding the closing Level before
	/// the break test. So it returns the cumulative mob count through the end of block _Level.
	/// Every Level element needs a MOBCOUNT child.
	/// </summary>
	public static int Xml_GetStageMobCount(int _Level)
	{
		if(_Level == 0)
		{
			return 0;
		}
		
		string Cxml = "Mob_Spawn_0";
		TextAsset textAsset = (TextAsset)Resources.Load("XML/" + Cxml , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//Level");
		
		int count = 0;
		int monsterMobCount = 0;
		int monsterCount = 0;
		foreach(XmlElement itemNode in itemNodes)
		{
			monsterMobCount += int.Parse(itemNode.SelectSingleNode("MOBCOUNT").InnerText);
			
			XmlNodeList itemList = itemNode.SelectNodes("BOSSCOUNT");
			if(itemList.Count != 0)
			{
				if(monsterCount == (_Level -1))
				{
					break;
				}
				monsterCount ++;
			}
			count++;	
		}

		return monsterMobCount;
	}
	
	
	
	
	/// <summary>
	/// Builds an artifact description from every Label under elements named _code. Text after the
	/// first '%' or '@' must be an integer; it is multiplied by _lv + 1 and printed after the text
	/// before that mark, with a trailing " %" for the '%' form. For example, "Attack%3" at level 6
	/// becomes "Attack 21 %". Labels of one element are joined by newlines, and separate matching
	/// elements are appended with no separator.
	/// </summary>
	public static string  Xml_ArtifactCommentLoad(string _code , int _lv)
	{
		
		string Dialong = string.Empty;
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Artifact" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//" + _code);
		
		
		int count = 0;
		int monsterCount = 0;
		foreach(XmlElement itemNode in itemNodes)
		{	
			int labelCount = itemNode.SelectNodes("Label").Count;
			for(int n = 0; n < labelCount;n++)
			{
				string label_txt = itemNode.SelectNodes("Label")[n].InnerText;
				string print = string.Empty;
			
				if(label_txt.IndexOf('%') != -1)
				{
					string _str = itemNode.SelectNodes("Label")[n].InnerText;
					int _int = int.Parse(_str.Split('%')[1]);
					int _price = _int * (_lv+1);
					
					print = _str.Split('%')[0] + " " + _price.ToString() + " %";
				}
				else if(label_txt.IndexOf('@') != -1)
				{
					string _str = itemNode.SelectNodes("Label")[n].InnerText;
					int _int = int.Parse(_str.Split('@')[1]);
					
					int _price = (_lv+1) * _int;
					
					print = _str.Split('@')[0]  + " " + _price.ToString();
				}
				else
				{
					print =  itemNode.SelectNodes("Label")[n].InnerText;
				}
			
				if(n != labelCount-1)
				{
				 	print  += "\n";
				}

				Dialong += print;
			}
			
		}
		
		
		
		return Dialong;
	}
	
	public void win_ItemInfoOpen(string _code,int _lv)
	{
	
		Label_ClearBounsComment.text = Xml_ArtifactCommentLoad(_code,_lv);
	}
	
	/// <summary>
	/// Recomputes stored levels for skills 0 to 5 by checking skill&lt;i&gt;_0 to skill&lt;i&gt;_5
	/// in order. The first level whose W or A requirement is above the current weapon or armor
	/// level stores n - 1, and a missing element also stores n - 1. So a locked level 0 stores -1.
	/// For example, weapon 4 with skill0_2 requiring W 6 stores 1.
	/// </summary>
	private void SkillLv_Update()
	{
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Skill" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		for(int i = 0 ; i <6;i++)
		{
			int W = 0;
			int A = 0;
			for(int n = 0;n < 6;n++)
			{

				XmlNodeList itemNodes = xmlDoc.SelectNodes("//skill" + i + "_" + n);

				if(itemNodes.Count != 0)
				{

					foreach(XmlElement itemNode in itemNodes)
					{	
						W = int.Parse(itemNode.SelectSingleNode("W").InnerText);
						A = int.Parse(itemNode.SelectSingleNode("A").InnerText);
						
						
						if(W > csKey.GetWeapone_Lv() || A > csKey.GetArmor_Lv())
						{
							csKey.SetSkillLv(i,n-1);
							// Setting n to 10 ends the outer level loop once the break leaves the
							// foreach, so no later level overwrites the stored value.
							n = 10; 
							break;
						}
					}	
				}
				else
				{
					//스킬의 끝을 자유롭게 결정하기위해서...ㅎㅎ
					csKey.SetSkillLv(i,n-1);
					break;
				}

			}
		}
		
	}
	
	
	
	/// <summary>
	/// Fills the skill panel and returns whether the shown level's weapon and armor requirements
	/// are met; btn_SelectSkill uses that result to allow equipping. A stored level of -1 finds no
	/// skill&lt;num&gt;_-1 element, so it shows level 0's name with a locked message. The
	/// next-level lookup then becomes level 0, whose W and A decide the result.
	/// </summary>
	public  bool win_SkillInfo(int _num)
	{
		int lv = csKey.GetSkillLv(_num);
		string dialog = string.Empty;
		string print = string.Empty;
		int W = 0;
		int A = 0;
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Skill" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//skill" + _num.ToString() + "_" +lv.ToString());
		
		if(itemNodes.Count != 0)
		{
			foreach(XmlElement itemNode in itemNodes)
			{
				cSkillInfo.Label_Name.text = itemNode.SelectSingleNode("Name").InnerText +"   LV - " + (lv+1);

				W = int.Parse(itemNode.SelectSingleNode("W").InnerText);
				A = int.Parse(itemNode.SelectSingleNode("A").InnerText);
				
	
				
				int labelCount = itemNode.SelectNodes("Label").Count;
				for(int n = 0; n < labelCount;n++)
				{
					string label_txt = itemNode.SelectNodes("Label")[n].InnerText;
					print = string.Empty;
					
					print = itemNode.SelectNodes("Label")[n].InnerText + "\n";
					
					dialog += print;
				}
				cSkillInfo.Label_Info.text = dialog;
				dialog = string.Empty;
			}
		}
		else
		{
			itemNodes = xmlDoc.SelectNodes("//skill" + _num.ToString() + "_0");
			foreach(XmlElement itemNode in itemNodes)
			{
				cSkillInfo.Label_Name.text = itemNode.SelectSingleNode("Name").InnerText+string.Empty;
			}
			cSkillInfo.Label_Info.text = " 레벨이 낮아 아직 사용할수 없습니다. ";
		}
		
		itemNodes = xmlDoc.SelectNodes("//skill" + _num.ToString()+"_"+ (lv+1).ToString());
		if(itemNodes.Count != 0)
		{
			foreach(XmlElement itemNode in itemNodes)
			{
				if(lv < 0)
				{
					W = int.Parse(itemNode.SelectSingleNode("W").InnerText);
					A = int.Parse(itemNode.SelectSingleNode("A").InnerText);
					
				}
				
				// Requirements are stored 0-based and shown 1-based, as are skill levels: lv + 2
				// is the next level counted from 1.
				cSkillInfo.Label_NextLv_W.text = "LV - " + (int.Parse(itemNode.SelectSingleNode("W").InnerText ) + 1) ;
				cSkillInfo.Label_NextLv_A.text = "LV - " + (int.Parse(itemNode.SelectSingleNode("A").InnerText ) + 1) ;
				cSkillInfo.Label_NextLv.text = itemNode.SelectSingleNode("Name").InnerText + " 다음 LV - " + (lv + 2);
				
				
				int labelCount = itemNode.SelectNodes("Label").Count;
				for(int n = 0; n < labelCount;n++)
				{
					string label_txt = itemNode.SelectNodes("Label")[n].InnerText;
					
					print = string.Empty;
					
					print = itemNode.SelectNodes("Label")[n].InnerText + "\n";
					 
					dialog += print;
				}
				cSkillInfo.Label_NextInfo.text = dialog;
			}
		}
		else
		{
			cSkillInfo.Label_NextInfo.text = "           MAX 레벨입니다.";
		}
		
		
		cSkillInfo.img_Icon.spriteName = "skill_0" + (_num+1);
		
		if(W > csKey.GetWeapone_Lv() || A > csKey.GetArmor_Lv())
		{
			return false;
		}
	
		return true;
	}
	
	
	/// <summary>
	/// Hides the clear labels whose index is _n or higher. For example, _n 1 leaves only
	/// Label_Clear0, and _n of 3 or more hides none. Labels hidden here are not reactivated by this
	/// method. The PP_NEXTLEVELALRAM flag is cleared on every open.
	/// </summary>
	public void win_NextLevelAlramOpen(int _n , bool _label = true)
	{
		if(_label == false)
		{
			winNextLevelAlram.transform.FindChild("Label_newPet").gameObject.SetActive(false);
		}
		winNextLevelAlram.SetActive(true);
		for(int i =0 ;i< 3;i++)
		{
			if(i > _n-1)
			{
				winNextLevelAlram.transform.FindChild("AlramLabel").FindChild("Label_Clear"+i).gameObject.SetActive(false);
			}
		}
		csKey.SetInt("PP_NEXTLEVELALRAM",0);
	}
	
	/// <summary>
	/// Only resumes time; the alarm object itself is not deactivated here.
	/// </summary>
	public void win_NextLevelAlramClose()
	{
		Time.timeScale = 1;
	}
	
	
	/// <summary>
	/// The wait runs on scaled time, and time is frozen only after the object appears.
	/// </summary>
	IEnumerator IE_win_MessageOpen(float deley,GameObject go)
	{
		yield return new WaitForSeconds(deley);
		go.SetActive(true);
		Time.timeScale = 0;
	}
	

	/// <summary>
	/// Activates only tab _n. Tab 0 resets the costume preview and tab 3 hides the character model.
	/// Every other tab shows the model and turns on only the entry for SelectChrNum in its
	/// two-entry player list.
	/// </summary>
	private void UpgreadMenuShow(int _n)
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		for(int i=0;i<winUpgradMenu.Length;i++)
		{
			if(_n == i)
			{
				winUpgradMenu[i].SetActive(true);
			}
			else
			{
				winUpgradMenu[i].SetActive(false);
			}
		}

		if(_n==0)
		{
			Player.Instance.SetCostume(false,0);
		}
		
		if(_n == 3)
		{
			ui_ChrFbx.SetActive(false);
		}
		else
		{
			ui_ChrFbx.SetActive(true);
			for(int i=0 ; i<2 ; i++)
			{
				if(i == SelectChrNum)
				{
					ui_ChrFbx.GetComponent<PlayerEtcTm>().Go_PlayerList[i].SetActive(true);
				}
				else
				{
					ui_ChrFbx.GetComponent<PlayerEtcTm>().Go_PlayerList[i].SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// The button name is the skill index. The skill is equipped only when win_SkillInfo reports
	/// its requirements met, and the panel is updated either way.
	/// </summary>
	public void btn_SelectSkill(GameObject _go)
	{
		if(win_SkillInfo(int.Parse(_go.name)))
		{
			csKey.SetSelectSkill(int.Parse(_go.name));
			ui_SkillBtnChange();
		}
	}
	
	/// <summary>
	/// Skills equipped in selection slots 0 and 1 are drawn at full colour and the rest are dimmed
	/// to 0.3. A stored level of -1 gives an empty level label.
	/// </summary>
	private void ui_SkillBtnChange()
	{
		int slotA = csKey.GetSelectSkill(0);
		int slotW = csKey.GetSelectSkill(1);
		
		for(int i=0; i < ui_SkillBtn.Length;i++)
		{
			if(slotA == i ||slotW == i)
			{
				ui_SkillBtn[i].GetComponent<UISprite>().color = new Color(1,1,1);
			}
			else
			{
				ui_SkillBtn[i].GetComponent<UISprite>().color = new Color(0.3f,0.3f,0.3f);
			}
			
			int lv = csKey.GetSkillLv(i) + 1;
			if(lv >0)
			{
				ui_SkillBtn[i].transform.FindChild("Label_LV").GetComponent<UILabel>().text = "LV " + (lv);
			}
			else
			{
				ui_SkillBtn[i].transform.FindChild("Label_LV").GetComponent<UILabel>().text = string.Empty;
			}
		}
	}
	
	public void btn_Skill()
	{
		Label_ClearBounsComment.text = string.Empty;
		UpgreadMenuShow(2);
		win_SkillInfo(csKey.GetSelectSkill(0));
		ui_SkillBtnChange();
		
		
		// The new-skill badges are drawn before SetNewSkillReset so they appear once on this
		// visit.
		ui_NewSkillShow();
		
		csKey.SetNewSkillReset();
		
	}
	

	
	public void btn_Stat()
	{

		if(ui_NewItem.activeSelf)
		{

			ui_NewItem.SetActive(false);
		}
		
		Label_ClearBounsComment.text = string.Empty;
		UpgreadMenuShow(0);
	}
	
	public void btn_CostumeShop()
	{
		UpgreadMenuShow(4);
	}

	
	/// <summary>
	/// Opening the item tab clears the new-item counter and badge after the bag is redrawn.
	/// </summary>
	public void btn_Item()
	{
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
		UpgreadMenuShow(1);
		Label_ClearBounsComment.text = string.Empty;
		ui_Upgread_item_bagUpdate();

		csKey.SetInt("PP_NEWITEMCOUNT", 0);
		ui_NewItem.SetActive(false);
	}
	
	public void btn_Store()
	{
		UpgreadMenuShow(3);
	}

	private void win_MenuWindowOpen(int n)
	{
		for(int i =0 ; i < winMenuWindow.Length; i++)
		{
			if(i == n)
			{
				winMenuWindow[i].SetActive(true);
			}
			else
			{
				winMenuWindow[i].SetActive(false);
			}
		}
	}
	
	private bool win_MenuWindowActiveSelf()
	{
		for(int i =0 ; i < winMenuWindow.Length; i++)
		{
			if(winMenuWindow[i].activeSelf)
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Back-key handling, used only in Lobby mode. If a menu window, the stage-jump or stage-load
	/// window, or the present window is open, the Stage scene is reloaded. Otherwise the quit
	/// confirmation opens.
	/// </summary>
	public void ESC(Manager.GAMEMODE _mode)
	{
		
		switch(_mode)
		{
		case Manager.GAMEMODE.Lobby:
			if(win_MenuWindowActiveSelf())
			{
				Application.LoadLevel("Stage");
				break;
			}
			if(winStageJump.activeSelf || winStageLoad.activeSelf )
			{
				Application.LoadLevel("Stage");
				break;
			}
			if(go_btnPresent.transform.FindChild("win_Present").gameObject.activeSelf)
			{
				Application.LoadLevel("Stage");
				break;
			}
			win_QuitOpen();
			break;
		default:
			break;
		}

	}
	
	public void win_MenuWindowClose()
	{
		for(int i =0 ; i < winMenuWindow.Length; i++)
		{
			
			winMenuWindow[i].SetActive(false);
			
		}
	}
	
	
	public void btn_SpawnCountUP()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		// Spawn count moves in steps of 5. No bound is applied here, and the label shows whatever
		// csKey returns afterwards.
		csKey.SetSpawn(csKey.GetSpawn() +5);
		SpawnCount_Lebel.text = csKey.GetSpawn().ToString();
	}
	public void btn_SpawnCountDown()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		csKey.SetSpawn(csKey.GetSpawn() -5);
		SpawnCount_Lebel.text = csKey.GetSpawn().ToString(); 
	}
	
	public void ui_inGameUi(bool b)
	{
		ui_inGame.SetActive(b);
	}

	public void Edit_Save()
	{
		

	}
	
	
	public GameObject[] go_btn_Sound;

	
	public void btn_changeMobsDeath()
	{
		if(csKey.GetInt("PP_DEATHTYPE") == 1)
		{
			csKey.SetInt("PP_DEATHTYPE",0);
		}
		else
		{
			csKey.SetInt("PP_DEATHTYPE",1);
		}
	}

	/// <summary>
	/// Pause works only from Play mode. It closes the artifact buff popup, records stage info,
	/// switches to Pause, saves, and then freezes time.
	/// </summary>
	public void win_PauseOpen()
	{
		if(Manager.Instance.GameMode != Manager.GAMEMODE.Play)
		{
			return;
		}
		
		if(winArtfactBuff.activeSelf)
		{
			winArtfactBuff.SetActive(false);
		}

		Manager.Instance.AddKey_StageInfo();
		Manager.Instance.GameMode = Manager.GAMEMODE.Pause;

		Manager.Instance.SaveData(false);

		Time.timeScale = 0;

		winPause.SetActive(true);
	}

	public void win_PauseClose()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		Manager.Instance.GameMode = Manager.GAMEMODE.Play;
		Time.timeScale = 1;
		winPause.SetActive(false);
	}
	
	public void win_ItemDel()
	{

		winItemDel.SetActive(true);
		ui_ItemCashRndExp_Updata();
	}

	/// <summary>
	/// Hides the pause window and every menu window before the main menu appears, then refreshes
	/// the stage selector.
	/// </summary>
	public void win_MenuOpen()
	{
		winPause.SetActive(false);
		win_MenuWindowClose();
		winMenu.SetActive(true);
		
		ui_StageChangeBtn();
	}
	
	public void win_MissionOpen()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		Time.timeScale = 0;
		win_MenuWindowOpen(2);
	}
	
	public void win_MissionClose()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		Time.timeScale = 1;
		win_MenuWindowClose();
	}

	public void win_MenuClose()
	{
		winMenu.SetActive(false);
		// Closing the menu also restores the HP bar.
		HP.gameObject.SetActive(true);		
	}

	public void win_QuitOpen()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		ui_btnStart.SetActive(false);
		win_MenuWindowOpen(4);
	}

	public void win_QuitClose()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		ui_btnStart.SetActive(true);
		win_MenuWindowClose();
	}

	public void Quit()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Null-guarded SetActive for optional stage buttons.
	/// </summary>
	private void SetActive(GameObject go, bool b)
	{
		if(go != null)
		{
			go.SetActive(b);
		}
	}

	/// <summary>
	/// Redraws the lobby stage selector. _blockNum = high level / 3 is how many groups past the
	/// first are unlocked. Back hides at group 0, and Next shows while the group is below _blockNum
	/// and at most 30. With _blockNum under 1, both arrows hide and the stage label is left as it
	/// was. Groups 15 and 31 use boss sprites and ground map 0 or 1, spawning map objects only when
	/// none tagged MAPOBJ exist.
	/// </summary>
	public void ui_StageChangeBtn()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		int _hight = csKey.GetHightLevel();
		int _blockNum = _hight /3;
		int _currentGroup = csKey.GetCurrentLevelGroup();
		
		if(_currentGroup == 0 && ui_BackStage != null)
		{
			SetActive(ui_BackStage,false);
		}
		else
		{
			SetActive(ui_BackStage,true);
		}
		
		if(_blockNum > _currentGroup && _currentGroup <= 30)
		{
			SetActive(ui_NextStage,true);
		}
		else
		{
			SetActive(ui_NextStage,false);
		}
		
		if(_blockNum < 1)
		{
			ui_BackStage.SetActive(false);
			ui_NextStage.SetActive(false);
		}
		else
		{
			ui_Stage.text = "Stage - " + (1 + _currentGroup);
		}

		

		if(_currentGroup == 15 || _currentGroup == 31)
		{
			ui_btnStart.transform.FindChild("1").GetComponent<UISprite>().spriteName = "StartNum_Bossf" ;
			ui_btnStart.transform.FindChild("0").GetComponent<UISprite>().spriteName = "StartNum_Boss" ;
			
			ui_btnStart.GetComponent<UISprite>().spriteName = "btn_menu_start_Boss";
			
			if(_currentGroup == 15)
			{
				Manager.Instance.GroundMap[0].SetActive(true);
				Manager.Instance.GroundMap[1].SetActive(false);
				
				GameObject [] go_mapObj = GameObject.FindGameObjectsWithTag("MAPOBJ");
				
				if(go_mapObj.Length == 0)
				{
					Manager.Instance.MapObj(0);
				}
			}
			else
			{
				Manager.Instance.GroundMap[1].SetActive(true);
				Manager.Instance.GroundMap[0].SetActive(false);
				GameObject [] go_tree = GameObject.FindGameObjectsWithTag("MAPOBJ");
				
				if(go_tree.Length == 0)
				{
					Manager.Instance.MapObj(17);
				}
			}
		}
		else
		{
			// Other groups pick a theme by group / block size. Theme 0 uses plain sprites and
			// theme 1 uses snow sprites numbered within the block. Each switches the ground map
			// only if the wrong one is active. Theme 2 only adjusts the group number.
			int _level = _currentGroup / Manager.Instance.GetMonsterUpBlock();

			switch(_level)
			{
				case 0:
					ui_btnStart.transform.FindChild("1").GetComponent<UISprite>().spriteName = "StartNum" + _currentGroup+"f";
					ui_btnStart.transform.FindChild("0").GetComponent<UISprite>().spriteName = "StartNum" + _currentGroup;
					
					ui_btnStart.GetComponent<UISprite>().spriteName = "btn_circle";
					if(Manager.Instance.GroundMap[0].activeSelf == false)
					{
						Manager.Instance.GroundMap[0].SetActive(true);
						Manager.Instance.GroundMap[1].SetActive(false);

						Manager.Instance.MapObj(0);
					}
					
					break;
				case 1:
					_currentGroup -= Manager.Instance.GetMonsterUpBlock();
					
					ui_btnStart.transform.FindChild("1").GetComponent<UISprite>().spriteName = "StartNum_Snow"+_currentGroup+"f";
					ui_btnStart.transform.FindChild("0").GetComponent<UISprite>().spriteName = "StartNum_Snow"+_currentGroup;
					
					ui_btnStart.GetComponent<UISprite>().spriteName = "btn_circle_snow";
					
					if(Manager.Instance.GroundMap[1].activeSelf == false)
					{
						Manager.Instance.GroundMap[1].SetActive(true);
						Manager.Instance.GroundMap[0].SetActive(false);
						
						Manager.Instance.MapObj(17);
					}
					
					break;
				case 2:
					_currentGroup -= Manager.Instance.GetMonsterUpBlock() *2;
					break;
				default:
					break;
			}

		}
		
		
		
		// The start button's progress fill comes from levels cleared inside the current group:
		// high level minus group * 3. For example, high 7 in group 2 gives 1 and a fill of 0.33,
		// while group 1 gives 4 and falls to default at 1.0.
		switch(_hight - csKey.GetCurrentLevelGroup() * 3)
		{
			case 0:
				ui_btnStart.transform.FindChild("1").GetComponent<UISprite>().fillAmount = 0; 
				break;
			case 1:
				ui_btnStart.transform.FindChild("1").GetComponent<UISprite>().fillAmount = 0.33f; 
				break;
			case 2:
				ui_btnStart.transform.FindChild("1").GetComponent<UISprite>().fillAmount = 0.66f; 
				break;
			default:
				ui_btnStart.transform.FindChild("1").GetComponent<UISprite>().fillAmount = 1.0f; 
				break;
		}
	}
	
	/// <summary>
	/// Advances only while the current group is below high level / 3. It always stores and redraws,
	/// even when nothing changed.
	/// </summary>
	public void btn_NextPlayStage()
	{
		int _blockNum = csKey.GetHightLevel() / 3;
		int currentGroup = csKey.GetCurrentLevelGroup();
		
		if(_blockNum > currentGroup)
		{
			currentGroup ++;
		}
		
		csKey.SetCurrentLevelGroup(currentGroup);
		
		ui_StageChangeBtn();
	}
	
	public void btn_BackPlayStage()
	{
		int currentGroup = csKey.GetCurrentLevelGroup();
		
		if(0 < currentGroup)
		{
			currentGroup --;
		}
		
		csKey.SetCurrentLevelGroup(currentGroup);
		
		ui_StageChangeBtn();
	}
	
	/// <summary>
	/// Lights every upgrade badge when money covers the next armor price, or failing that the next
	/// weapon price. Both use Math_Mul(10, 0, lv), which is 10 + 5 * lv * (lv - 1), so level 3
	/// costs 40. Badges are not hidden here; win_UpgradeClose does that.
	/// </summary>
	public void ui_NewUpgrade()
	{
		int m = csKey.GetMoney();
		
		int A_lv = csKey.GetArmor_Lv();
		int A_num = Manager.Instance.CurrentArmorNum;
		
		int A_price = Math_Mul(10, 0, A_lv);
		if(m - A_price >= 0 )
		{
			foreach(GameObject go in ui_NewUpgread)
			{
				go.SetActive(true);	
			}			
			return;
		}
		
		
		int W_lv = csKey.GetWeapone_Lv();
		int W_num = Manager.Instance.CurrentWeaponNum;
		
		int W_price = Math_Mul(10, 0, W_lv);
		if(m - W_price >= 0 )
		{
			foreach(GameObject go in ui_NewUpgread)
			{
				go.SetActive(true);	
			}			
			return;
		}
	}

		
	/// <summary>
	/// The third '_'-separated part of the button name picks the currency, so the name needs at
	/// least three parts. Money uses the same price as ui_NewUpgrade. Gems cost (lv / 10 + 1) * 5,
	/// so levels 0 to 9 cost 5 and 10 to 19 cost 10. If either balance is short, the handler
	/// returns without upgrading.
	/// </summary>
	public void btn_Upgrade_Str(GameObject _go)
	{
		int w_lv = csKey.GetWeapone_Lv();
		
		if(_go.name.Split('_')[2] == "money" )
		{
			int m = csKey.GetMoney();
			
			int W_num = Manager.Instance.CurrentWeaponNum;

			int W_price = Math_Mul(10,0,w_lv );
			if(m - W_price < 0 )
			{
				return;
			}
			else 
			{
				csKey.SubMoney(W_price);
				
			}
		}
		else if(_go.name.Split('_')[2] == "cash" )
		{
			int c = csKey.GetCash();
			
			int cash = (w_lv/10 + 1 ) * 5;
			if(c - cash < 0 )
			{
				return;
			}
			else
			{
				csKey.SubCash(cash);
			}

		}
		csSound.Instance.Play(csSound.TYPE.sndMoney);
		csKey.Up_Weapone_Lv();		
		Player.Instance.SetCostume(false,0);
		ui_Upgrad_LabelUpdate();

	}
	
	/// <summary>
	/// The part after '@' in the button name picks the direction: "0" steps forward and "1" back,
	/// wrapping within 0 to 1. The choice is stored with ChangeChr whether or not the character is
	/// owned, and win_UpgradeClose falls back to character 1 when it is not.
	/// </summary>
	public void btn_ChrChangeNext(GameObject _go)
	{
		if( _go.name.Split('@')[1] == "0")
		{
			SelectChrNum++;
			if(SelectChrNum > 1)
			{
				SelectChrNum = 0;
			}
		}
		else if( _go.name.Split('@')[1] == "1")
		{
			SelectChrNum--;
			if(SelectChrNum < 0)
			{
				SelectChrNum = 1;
			}
		}
		
		csKey.ChangeChr(SelectChrNum);
		
		for(int i=0 ; i<2 ; i++)
		{
			if(i == SelectChrNum)
			{
				ui_ChrFbx.GetComponent<PlayerEtcTm>().Go_PlayerList[i].SetActive(true);
			}
			else
			{
				ui_ChrFbx.GetComponent<PlayerEtcTm>().Go_PlayerList[i].SetActive(false);
			}
		}

		ui_Upgrad_LabelUpdate();
	}
	
	public GameObject[] go_ChrLock;
	
	/// <summary>
	/// Armor counterpart of btn_Upgrade_Str, with the same money and gem price formulas.
	/// </summary>
	public void btn_Upgrade_Hp(GameObject _go)
	{
		int a_lv = csKey.GetArmor_Lv();

		
		if(_go.name.Split('_')[2] == "money" )
		{
			int m = csKey.GetMoney();
			
			int A_num = Manager.Instance.CurrentArmorNum;
			int A_price = Math_Mul(10,0,a_lv);
			if(m - A_price < 0 )
			{
				return;
			}
			else 
			{
				csKey.SubMoney(A_price);
				
			}
		}
		else if(_go.name.Split('_')[2] == "cash" )
		{
			int c = csKey.GetCash();
			
			int cash = (a_lv/10 + 1 ) * 5;
			if(c - cash < 0 )
			{
				return;
			}
			else
			{
				csKey.SubCash(cash);
				
			}

		}
		
		csSound.Instance.Play(csSound.TYPE.sndMoney);

		csKey.Up_Armor_Lv();
		Player.Instance.SetCostume(false,0);
		ui_Upgrad_LabelUpdate();
	}

	/// <summary>
	/// Resynchronizes the upgrade window. TotalMoney is reloaded from csKey, the money, gem,
	/// skill-level and badge displays are refreshed, and the lock overlay is shown only for an
	/// unbought character 0. PlayerState is rebuilt for SelectChrNum before win_Upgrade_StatLabel,
	/// because that method reads its stat values.
	/// </summary>
	public void ui_Upgrad_LabelUpdate()
	{
		Manager.Instance.TotalMoney = csKey.GetMoney();
		ui_Money();
		ui_CashUpdate();
		SkillLv_Update();

		ui_NewSkillShow();
		

		foreach(GameObject go in go_ChrLock)
		{
			go.SetActive(false);
		}
		
		if(csKey.GetBuyChr(SelectChrNum) == false)
		{
			switch(SelectChrNum)
			{
				case 0:
					go_ChrLock[0].SetActive(true);
					break;
				case 1:
					break;
			}
		}

		Manager.Instance.SetPlayerFbx(SelectChrNum);
		Player.Instance.SetCostume(false,0);
		PlayerState.Instance.Initialize(SelectChrNum,Player.Instance.Costume_Num);

		

		win_Upgrade_StatLabel();
		
	}

	/// <summary>
	/// Stat labels. Levels are shown 1-based. The bonus text is level times the per-character
	/// Upgread_Stat entry: column 0 for armor, column 1 for weapon. Index 0 of the money and gem
	/// labels is armor and index 1 is weapon, using the same price formulas as the upgrade buttons.
	/// </summary>
	public void win_Upgrade_StatLabel()
	{
		int chr_num = csKey.GetPlayerChr();
		int weapone_Lv = csKey.GetWeapone_Lv();
		int armor_Lv = csKey.GetArmor_Lv();
		
		csSound.Instance.Play(csSound.TYPE.Button);
		
	
		Chr_Stat[0].text = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.hp).ToString();
		Chr_Stat[1].text = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.def).ToString();
		Chr_Stat[2].text = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str).ToString();
		
		
		
		Stat_Lv[0].text = "LV " + ( weapone_Lv + 1) ;
		Stat_Lv[1].text = "LV " + ( armor_Lv + 1) ;
		
		int A_num = Manager.Instance.CurrentArmorNum;
		
		Stat_Label[0].text =  (armor_Lv * PlayerState.Upgread_Stat[chr_num,0]).ToString();
		Stat_Label[2].text = armor_Lv.ToString();
		
		 
		int W_num = Manager.Instance.CurrentWeaponNum;
		Stat_Label[1].text = (weapone_Lv * PlayerState.Upgread_Stat[chr_num,1]).ToString();
		
		Stat_Money_Label[0].text = Math_Mul(10, 0, armor_Lv).ToString();
		Stat_Money_Label[1].text = Math_Mul(10, 0, weapone_Lv).ToString();
		
		
		int w_cash = (weapone_Lv/10 + 1 ) * 5;
		int a_cash = (armor_Lv/10 + 1 ) * 5;
		Stat_Cash_Label[0].text = a_cash.ToString();
		Stat_Cash_Label[1].text = w_cash.ToString();
	}
	


	private void ui_ChrImage()
	{


	
	}

	/// <summary>
	/// Opens the upgrade window over whatever paused play. It loads SelectChrNum, shows the stat
	/// tab, and hides the revival or death window according to PP_GAMEMODE. It removes bag locks
	/// when GetBuyBag() is 1 or 2, freezes time, recomputes skill levels, and redraws every tab's
	/// data.
	/// </summary>
	public void win_UpgradeOpen()
	{
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
		ui_ChrFbx.SetActive(true);		
		SelectChrNum = csKey.GetPlayerChr();
		
		ui_CashActive(true);	
		Player.Instance.DamageColorReset();
		
		btn_Stat();
		if(csKey.GetInt("PP_GAMEMODE") == (int)Manager.GAMEMODE.win_Revival)
		{
			winRivival.SetActive(false);
		}
		else if(csKey.GetInt("PP_GAMEMODE") == (int)Manager.GAMEMODE.Death)
		{
			winDeath.SetActive(false);
		}
		
		int n = csKey.GetBuyBag();
		
		if(n == 1 || n == 2)
		{
			Hide_Lock();
		}
		
		Time.timeScale = 0;
		
		ui_UpgreadTypeUpdate();
		SkillLv_Update();
		
		ui_NewItemShow();
		ui_NewSkillShow();
		ui_ChrImage();
		win_MenuWindowOpen(0);
		winMenu.SetActive(false);
		
		win_error_questClose();
		ui_Upgrad_LabelUpdate();
		
		ui_Upgered_item_bag_slotUpdate();
		

	}

	/// <summary>
	/// An unbought current character is replaced by character 1 before the model is set. After
	/// stats are rebuilt, PP_GAMEMODE decides where to return: the revival window, the death
	/// window, or the running game with the main menu.
	/// </summary>
	public void win_UpgradeClose()
	{
		if(csKey.GetBuyChr(csKey.GetPlayerChr()) == false)
		{
			csKey.ChangeChr(1);
			Manager.Instance.SetPlayerFbx(1);
		}
		else
		{
			Manager.Instance.SetPlayerFbx(csKey.GetPlayerChr());
		}
		
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
		ui_ChrFbx.SetActive(false);		
		win_MenuWindowClose();
		
		ui_NewUpgread[0].SetActive(false);
		ui_NewUpgread[1].SetActive(false);
		
		PlayerState.Instance.Initialize(Manager.Instance.PlayerNum,csKey.GetSelectCostume());
		Player.Instance.SetCostume(false,0);
		
		
		if(csKey.GetInt("PP_GAMEMODE") == (int)Manager.GAMEMODE.win_Revival)
		{
			win_RevivalOpen();
		}
		else if(csKey.GetInt("PP_GAMEMODE") == (int)Manager.GAMEMODE.Death)
		{
			win_DeathMenuOpen();
		}
		else
		{
			Time.timeScale = 1;
			
			csSound.Instance.Play(csSound.TYPE.Button);
			winMenu.SetActive(true);
		}
	}
	
	
	public void ui_Money()
	{
		// Shows the saved total plus what this stage has earned so far.
		inGame_Money.text = (Manager.Instance.TotalMoney + Manager.Instance.StageMoney).ToString();
	}
	
	
	public void ui_MoneyBounsTiming(int _max , int _current)
	{
		float Amount = 1.0f / _max * _current;

		ui_MoneyBouns.fillAmount = Amount;
	}
	
	public void ui_CashUpdate()
	{
		ui_Cash.transform.GetChild(0).GetComponent<UILabel>().text = csKey.GetCash().ToString();
	}
	public void ui_CashActive(bool b)
	{
		ui_Cash.SetActive(b);
	}



	/// <summary>
	/// The bar ratio uses the raw current HP, and only the label is clamped at 0. For example, _Hp
	/// 200 and _currentHp 50 give a bar of 0.25.
	/// </summary>
	public void	ui_HP(int _Hp ,int _currentHp)
	{
		float Amount = 1.0f / _Hp * _currentHp;
		
		if(_currentHp < 0)
		{
			_currentHp = 0;
		}
		
		HP_Label.text = _currentHp.ToString();
		HP.barSize = Amount;
	}
	
	

	public void win_OptionClose()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		win_MenuWindowClose();
	}
	
	/// <summary>
	/// Opening options marks the current version as seen, which clears the badge set by
	/// ui_NewOptionShow. Each sound button gets the mute icon when its key is 0.
	/// </summary>
	public void win_OptionOpen()
	{
		SpawnCount_Lebel.text = csKey.GetSpawn().ToString();
		
		csKey.SetInt("PP_NEWOPTION",csStart.Instance.GetVersion());
		ui_NewOption.SetActive(false);
		
		if(csKey.GetInt("PP_SOUNDEFFECT") == 0)
		{
			go_btn_Sound[0].GetComponent<UISprite>().spriteName = "btn_mute_gray";
			go_btn_Sound[0].GetComponent<UIButton>().normalSprite = "btn_mute_gray";
			
		}
		else
		{
			go_btn_Sound[0].GetComponent<UISprite>().spriteName = "btn_sound_gray";
			go_btn_Sound[0].GetComponent<UIButton>().normalSprite = "btn_sound_gray";
			
			
		}
		
		if(csKey.GetInt("PP_SOUNDBGM") == 0)
		{
			go_btn_Sound[1].GetComponent<UISprite>().spriteName = "btn_mute_gray";
			go_btn_Sound[1].GetComponent<UIButton>().normalSprite = "btn_mute_gray";
		}
		else
		{
			go_btn_Sound[1].GetComponent<UISprite>().spriteName = "btn_sound_gray";
			go_btn_Sound[1].GetComponent<UIButton>().normalSprite = "btn_sound_gray";
		}
		

		win_MenuWindowOpen(3);
	}

	/// <summary>
	/// Ignored while the upgrade window (menu index 0) is open. Leaving from Death mode resets the
	/// current stage to 0. Pools are cleared and time resumed before Lobby is stored and the Stage
	/// scene reloads.
	/// </summary>
	public void btn_lobby()
	{

		if(winMenuWindow[0].activeSelf)
		{
			return;	
		}
		switch(Manager.Instance.GameMode)
		{
			case Manager.GAMEMODE.Death:
				csKey.SetCurrentStage(0);
				break;
		}
		Manager.Instance.ObjetcPool_Del();
		Time.timeScale = 1;
		csKey.SetInt("PP_GAMEMODE",(int)Manager.GAMEMODE.Lobby);
		Application.LoadLevel("Stage");
	}
	
	
	public void btn_lobbyAd()
	{
		// The ad is skipped when GetBuyBag() returns 2.
		if(csKey.GetBuyBag() != 2)
		{
			csStart.Instance.ShowAd(csStart.AD.tapjoyDisply);
		}
		btn_lobby();
	}

	public void btn_ReStart()
	{
		Manager.Instance.ObjetcPool_Del();
		Time.timeScale = 1;
		

		int stageNewLevelUp = csKey.GetStageLevelUpBlock();
		
		// The restart point is the first stage of the current group: group * 3 minus the stage
		// level-up block, turned into a stage number by Xml_GetStageNum.
		int _stage = Xml_GetStageNum((csKey.GetCurrentLevelGroup() * 3) - stageNewLevelUp);
		csKey.SetCurrentStage(_stage);
		
		csKey.SetInt("PP_GAMEMODE",(int)Manager.GAMEMODE.Retry);
		Application.LoadLevel("Stage");
	}

	public void btn_reset()
	{
		// Destroys the "0_StartInfo" object and deletes every saved key before returning to the
		// Loading scene in Lobby mode.
		Destroy(GameObject.Find("0_StartInfo"));
		csKey.DeleteAll();
		csKey.SetInt("PP_GAMEMODE",(int)Manager.GAMEMODE.Lobby);
		Application.LoadLevel("Loading");
	}
	
	/// <summary>
	/// Starts play from the lobby. When the stored PP_CURRENTLEVELGROUP differs from the selected
	/// group, the current stage is reset to that group's start. The artifact buff is offered at the
	/// group's first or second boss-block start while story 0 is unset. A group start that the
	/// player has already passed opens the jump window.
	/// </summary>
	public void btn_start()
	{
		int level = csKey.GetCurrentLevelGroup();
		int stageNewLevelUp = csKey.GetStageLevelUpBlock();
		
		if(csKey.GetInt("PP_CURRENTLEVELGROUP") != level)
		{
			int _stage = Xml_GetStageNum((level *3) - stageNewLevelUp);
			csKey.SetCurrentStage(_stage);
		}
		csKey.SetInt("PP_CURRENTLEVELGROUP",level);
		
		ui_CashActive(false);
		csSound.Instance.Play(csSound.TYPE.Button);
		go_btnPresent.SetActive(false);
		
		Time.timeScale = 1;
		
		csKey.SetInt("PP_GAMEMODE",(int)Manager.GAMEMODE.Play);

		win_MenuClose();
		int curretStageNum = csKey.GetCurrentStage();
		
		if((Xml_GetStageNum((level * 3) - stageNewLevelUp) == curretStageNum) || (Xml_GetStageNum((level * 3) + 1 - stageNewLevelUp) == curretStageNum))
		{
			if(csKey.GetStory(0) == false)
			{
				win_ArtfactBuffOpen();
			}
		}

		if((level * 3) < csKey.GetHightLevel() && Xml_GetStageNum((level * 3) - stageNewLevelUp) == curretStageNum)
		{
			//jump
			winStageJump.SetActive(true);
		}
		else
		{
			// Past the group start, save-data field 5 equal to 0 with field 0 above 0 opens the
			// continue window and pauses. Any other save starts play directly.
			if( Xml_GetStageNum((level * 3) - stageNewLevelUp) < curretStageNum)
			{
				string[] saveData = csKey.GetSaveData().Split('/');
				if(int.Parse(saveData[5]) == 0 && int.Parse(saveData[0]) > 0)
				{
					winStageLoad.SetActive(true);
					Time.timeScale = 0;
				}
				else
				{
					ui_PlayStart();
				}
			}
			else
			{
				ui_PlayStart();
			}
		}
		
		
	}

	// 스테이지 점프 창: 이 그룹에서 도달한 가장 높은 레벨부터 시작
	public void btn_StageJump()
	{
		int level = csKey.GetCurrentLevelGroup();
		// The target block is the high level, capped at this group's last block. For example,
		// group 1 with high level 10 uses min(10, 5) = 5.
		int _hight = System.Math.Min(csKey.GetHightLevel(), (level * 3) + 2);
		csKey.SetCurrentStage(Xml_GetStageNum(_hight - csKey.GetStageLevelUpBlock()));
		btn_StageJumpFirst();
	}

	// 스테이지 점프 창: 그룹의 처음부터 시작
	public void btn_StageJumpFirst()
	{
		winStageJump.SetActive(false);
		ui_PlayStart();
	}

	// 이어하기 창: 저장된 스테이지부터 (새로 시작하기는 btn_ReStart)
	public void btn_StageLoad()
	{
		winStageLoad.SetActive(false);
		Time.timeScale = 1;
		ui_PlayStart();
	}

	/// <summary>
	/// Play mode is set before Manager.Initialize runs.
	/// </summary>
	private void ui_PlayStart()
	{
		ui_ShowGameText(GAMETEXT.start);
		ui_inGameUi(true);
		Manager.Instance.GameMode = Manager.GAMEMODE.Play;
		Manager.Instance.Initialize();
		Player.Instance.b_damageScale = true;
	}

	/// <summary>
	/// Loads Speech_&lt;n&gt; from the KingSpeech XML. COUNT sizes the line array and is how many
	/// lines KingSpeech shows, so it must be at least the number of LINE elements. The first line
	/// is shown at once.
	/// </summary>
	public void KingSpeechLoad(int n)
	{
		SpeechLine = 0;
		TextAsset textAsset = (TextAsset)Resources.Load("XML/KingSpeech" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//Speech_" + n);
		
		if(itemNodes.Count != 0)
		{
			
			foreach(XmlElement itemNode in itemNodes)
			{	
				SpeechCount = int.Parse(itemNode.SelectSingleNode("COUNT").InnerText);
				
				sSpeech = null;
				sSpeech = new string[SpeechCount];
				
				int lineCount = itemNode.SelectNodes("LINE").Count;

				
				for(int m = 0; m < lineCount;m++)
				{
					sSpeech[m] = itemNode.SelectNodes("LINE")[m].InnerText;
				}
			}	
		}
		

		KingSpeech();
	}
	
	/// <summary>
	/// SpeechCount is the number of lines to show and SpeechLine is the index of the next one.
	/// </summary>
	int SpeechCount = 0 ;
	int SpeechLine = 0;
	string[] sSpeech;
	
	
	/// <summary>
	/// Replaces the queue with a single generated line naming the thief and the amount, then shows
	/// it.
	/// </summary>
	public void pillageMessage(string _name,int _money)
	{
		sSpeech = new string[1];
		SpeechCount = 1;
		SpeechLine = 0;
		sSpeech[0] = "그대의 집에서 " + _name + "  가 돈 " + _money + " 을 훔쳐 갔구나.... ";
		KingSpeech();
	}
	
	/// <summary>
	/// Shows the next queued line and advances, returning true. Once the queue is exhausted it
	/// hides the box, resumes time, returns to the menu in Lobby mode or the HUD in Play mode, and
	/// returns false.
	/// </summary>
	public bool KingSpeech()
	{
		
		if(SpeechCount > SpeechLine)
		{
			ui_KingSpeech.SetActive(true);
		}
		else
		{
			ui_KingSpeech.SetActive(false);
			Time.timeScale = 1;
			
			if(Manager.Instance.GameMode == Manager.GAMEMODE.Lobby)
			{
				win_MenuOpen();
			}
			else if(Manager.Instance.GameMode == Manager.GAMEMODE.Play)
			{
				ui_inGameUi(true);
			}
			
			return false;
		}
			KingSpeech_Label.text = sSpeech[SpeechLine]; 
			SpeechLine++;
						
			return true;
		
	}
	
	public void KingSpeechNext()
	{
		KingSpeech();
	}
	
	public void btn_Upgread_item_NextBagItem()
	{
		
	}
	
	
	
	public GameObject ui_SlotFbx;
	
	/// <summary>
	/// Redraws the 24 bag buttons named Bagitem_0 to Bagitem_23. An entry of "0" is empty. Any
	/// other entry has the form "&lt;code&gt;_&lt;level&gt;": the sprite is "artifact_" plus the
	/// code's first character plus "0", and the label shows the level plus 1.
	/// </summary>
	public void ui_Upgread_item_bagUpdate()
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		for(int i= 0 ; i < 24 ; i++)
		{
			string code = csKey.GetBagItem(i + BagNum * 24);
			
			if(code == "0")
			{
				BagItem.transform.FindChild("Bagitem_"+ i).GetComponent<UIButton>().normalSprite = "item_none";
				BagItem.transform.FindChild("Bagitem_"+ i).transform.GetChild(0).GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				BagItem.transform.FindChild("Bagitem_"+ i).gameObject.SetActive(true);
				int _lv = int.Parse(code.Split('_')[1]) + 1;
				
				BagItem.transform.FindChild("Bagitem_"+ i).GetComponent<UISprite>().spriteName = "artifact_" + code.Split('_')[0][0] + "0";
				BagItem.transform.FindChild("Bagitem_"+ i).GetComponent<UIButton>().normalSprite = "artifact_" + code.Split('_')[0][0] +"0";
				
				BagItem.transform.FindChild("Bagitem_"+ i).transform.GetChild(0).GetComponent<UILabel>().text = "lv " + _lv.ToString();
				
				csSound.Instance.Play(csSound.TYPE.Button);
			}

		}
	}
	
	public void ui_BagItemSelect(int n, Vector3 _pos)
	{
		
		BagItemSelectionNum = n;
	
		
		BagItemSelect.transform.position = _pos;

	}
	

	
	/// <summary>
	/// Empty slots are ignored. The slot number comes from the "Bagitem_N" name and becomes the
	/// selection that the delete, upgrade, equip and info handlers use.
	/// </summary>
	public void btn_Upgread_item_bag0(GameObject obj)
	{
		csSound.Instance.Play(csSound.TYPE.Button);
		if(obj.GetComponent<UIButton>().normalSprite != "item_none")
		{
			int n = int.Parse(obj.name.Split('_')[1]);
			
			ui_BagItemSelect(n,obj.transform.position);
			
			string code = csKey.GetBagItem(BagItemSelectionNum); 
			int lv = int.Parse(code.Split('_')[1]);
			win_ItemInfoOpen( code.Split('_')[0],lv);
		}
	}

	/// <summary>
	/// Selling an item gives 100 money and one artifact-experience point, then refreshes the bag
	/// and money.
	/// </summary>
	public void  btn_Upgread_item_bag_del()
	{
		if(csKey.GetBagItem(BagItemSelectionNum) != "0")
		{
			csKey.DelBagItem(BagItemSelectionNum);
			csKey.AddMoney(100);
			csKey.AddArtifactRndExp();
			ui_Upgread_item_bagUpdate();
			winItemDel.SetActive(false);
			Manager.Instance.TotalMoney = csKey.GetMoney();
			ui_Money();
		}
	}
	/// <summary>
	/// The price is for the next level: stored level + 1 goes to Xml_ArtifactUpgread_Money, which
	/// compounds lv - 1 times. So a stored 0 costs exactly StartMoney. A shortfall only writes a
	/// message into Bag_Label[2].
	/// </summary>
	public void btn_upgread_item_bag_upgread()
	{
		if(csKey.GetBagItem(BagItemSelectionNum) == "0")
		{
			return;
		}
		int m = csKey.GetMoney();
		int lv = int.Parse(csKey.GetBagItem(BagItemSelectionNum).Split('_')[1]) + 1;
		int price = Xml_ArtifactUpgread_Money(csKey.GetBagItem(BagItemSelectionNum).Split('_')[0],lv);
		
		if(m - price >= 0 )
		{
			csKey.SubMoney(price);
			csKey.BagItemUpgread(BagItemSelectionNum);
			ui_Upgread_item_bagUpdate();
			ui_Money();
			win_close( winBag[2] );
		}
		else
		{
			Bag_Label[2].text = "돈이 부족합니다.";
		}
		
		
	}

	/// <summary>
	/// The item is removed from the bag only after PutSlotItem accepts it. Otherwise the equip
	/// error popup opens.
	/// </summary>
	public void btn_Upgread_item_bag_equip()
	{
		if(csKey.PutSlotItem(BagItemSelectionNum))
		{
			csKey.DelBagItem(BagItemSelectionNum);
			ui_Upgrad_LabelUpdate();
			
			ui_Upgered_item_bag_slotUpdate();
			ui_Upgread_item_bagUpdate();
		}
		else
		{
			win_errorEquip_open();
		}
	}
	
	public void btn_Upgread_item_bagInfo()
	{

		string code = csKey.GetBagItem(BagItemSelectionNum); 
		if(code == "0")
		{
			return;
		}
		int lv = int.Parse(code.Split('_')[1]);
		win_ItemInfoOpen( code.Split('_')[0],lv);
	}
	
	/// <summary>
	/// The button name is the slot index. On the stat tab a press only shows the equipped item's
	/// info. Elsewhere it unequips back to the bag, and when DelSlotItem returns false a bag-full
	/// message is written.
	/// </summary>
	public void ui_Upgread_slotItemDel(GameObject _go)
	{
		int n = int.Parse(_go.name);
		
		if(winUpgradMenu[0].activeSelf)
		{
			//  슬롯 아이템  인포창
			
			
			string code = csKey.GetSlotItem(n); 
			int lv = int.Parse(code.Split('_')[1]);
			win_ItemInfoOpen( code.Split('_')[0],lv);
			return;
		}
		csSound.Instance.Play(csSound.TYPE.Button);
		if(csKey.DelSlotItem(n) == false)
		{
			Label_ClearBounsComment.text = "가방의 공간이 부족합니다.";
		}
		ui_Upgrad_LabelUpdate();
		
		ui_Upgered_item_bag_slotUpdate();
		ui_Upgread_item_bagUpdate();
	}
	
	/// <summary>
	/// Three equip slots. An empty one ("0") is hidden, and a filled one uses the same sprite and
	/// 1-based level rules as the bag.
	/// </summary>
	private void ui_Upgered_item_bag_slotUpdate()
	{
		for(int i = 0 ; i < 3 ; i++)
		{
			string code = csKey.GetSlotItem(i);
			
			
			if(code == "0" )
			{
				SlotItem[i].SetActive(false);
			}
			else
			{
				SlotItem[i].SetActive(true);
				SlotItem[i].GetComponent<UISprite>().spriteName = "artifact_" + code.Split('_')[0][0] + "0";
				SlotItem[i].GetComponent<UIButton>().normalSprite = "artifact_" + code.Split('_')[0][0] + "0";
				
				int _lv = int.Parse(code.Split('_')[1]) + 1;
				SlotItem[i].transform.GetChild(0).GetComponent<UILabel>().text = "LV " + _lv.ToString();
				
			}
		}
	}
	
	/// <summary>
	/// Hides every bag popup, skipping null entries.
	/// </summary>
	void win_error_questClose()
	{
		for(int i=0;i<winBag.Length;i++)
		{
			if(winBag[i] != null)
			{
			     winBag[i].SetActive(false);
			}
		}
	}
	
	void win_errorEquip_open()
	{
		win_error_questClose();
		winBag[0].SetActive(true);
	}
	void win_errorUpgread_open()
	{
		win_error_questClose();
		winBag[1].SetActive(true);
	}
	
	/// <summary>
	/// Shows the upgrade confirmation with the same next-level price that
	/// btn_upgread_item_bag_upgread charges.
	/// </summary>
	public void win_questionUpgread_open()
	{
		if(csKey.GetBagItem(BagItemSelectionNum) == "0")
		{
			return;
		}
		win_error_questClose();
		winBag[2].SetActive(true);
		
		//유물 업그레이드시 가격표시.....

		int lv = int.Parse(csKey.GetBagItem(BagItemSelectionNum).Split('_')[1]) + 1;
		int price = Xml_ArtifactUpgread_Money(csKey.GetBagItem(BagItemSelectionNum).Split('_')[0],lv);
		
		
		Bag_Label[1].text = price.ToString();
	}
	
	public void win_close(GameObject go)
	{
		
		csSound.Instance.Play(csSound.TYPE.Button);
		go.SetActive(false);
	}
	
	public void win_close_TapjoyUpdate(GameObject go)
	{
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
		csSound.Instance.Play(csSound.TYPE.Button);
		go.SetActive(false);
	}
	
	public void win_Open(GameObject _go)
	{
		_go.SetActive(true);
	}
	
	
	/// <summary>
	/// If several elements match, the last one's StartMoney and Mul win. No match leaves the price
	/// at 0, so the result is 0.
	/// </summary>
	private int  Xml_ArtifactUpgread_Money(string _code, int _lv )
	{
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Artifact" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//" + _code);
		
		int price = 0;
		float mul = 0;
		foreach(XmlElement itemNode in itemNodes)
		{	
			price = int.Parse(itemNode.SelectSingleNode("StartMoney").InnerText);
			mul= float.Parse(itemNode.SelectSingleNode("Mul").InnerText);
		}

		return Math_Mul(price,mul,_lv-1);
	}
	
	/// <summary>
	/// Looks up the element named _code followed by _itemNum in the Weapon XML and compounds its
	/// price _lv times, without the -1 the artifact version applies.
	/// </summary>
	public int  Xml_WA_Upgread_Money(string _code, int _itemNum , int _lv )
	{
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Weapon" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//" + _code + _itemNum.ToString() );
		
		int price = 0;
		float mul = 0;
		foreach(XmlElement itemNode in itemNodes)
		{
			
			price = int.Parse(itemNode.SelectSingleNode("StartMoney").InnerText);
			mul= float.Parse(itemNode.SelectSingleNode("Mul").InnerText);
		}
		
		return Math_Mul(price,mul,_lv);
	}
	
	private int Xml_WA_Buy_Money(string _code, int _itemNum )
	{
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Weapon" , typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.text);
		XmlNodeList itemNodes = xmlDoc.SelectNodes("//" + _code + _itemNum);
		
		int price = 0;
		foreach(XmlElement itemNode in itemNodes)
		{
			
			price = int.Parse(itemNode.SelectSingleNode("Price").InnerText);
		}
		
		return price;
	}

	
	
	
	/// <summary>
	/// With _mul 0 the growth is arithmetic: _value plus _value * (0 + 1 + ... + (_count - 1)).
	/// Otherwise each step adds the truncated _sum * _mul, so 100 at 0.5 for 3 steps goes 150, 225,
	/// 337. A _count of 0 or less returns _value.
	/// </summary>
	public static int Math_Mul(int _value,float _mul,int _count)
	{
		int _sum = _value;
		
		for(int i =0 ;i< _count; i++)
		{
			if(_mul == 0)
			{
				_sum += _value * i;
			}
			else
			{
				_sum  += (int)(_sum * _mul);	
			}
		
		}
		return _sum;
	}
}
