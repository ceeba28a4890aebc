/*
 * Runs the pet menu screen. It pages through a list of pet slots six at a time and tracks the
 * selected pet. It also shows and collects the hourly pet money held in a capped storage, sells
 * storage upgrades and random pet boxes for cash, and levels up the selected pet's awakening with
 * cash or money. Start caches the owned pet count in PetCount. Only Start and btn_RndBoxClose
 * refresh that cache, while the money, stat and count labels read it every frame.
 */
using UnityEngine;
using System.Collections;

public class PetMenu : MonoBehaviour 
{
	public Transform TM_Heard;
	public Transform TM_R_Hand;
	public int PetSelectNum = 0;
	public UILabel PetTotalCount;
	public Transform TM_PetList;
	public UILabel Label_PetStat;
	
	public UILabel Label_PetMoney;
	public UILabel Label_PetMoneyAmount;
	public UISprite bar_PetMoneyAmount;
	public GameObject NewMoney;
	public int AddStat = 0;

	public GameObject winRnd;
	public GameObject winBox;
	public GameObject  btnBoxClose;
	public GameObject go_Box;
	public Transform TM_FxPoint;
	GameObject rndPet;
	bool bBoxOpen = false;
		
	int OldGetPetMoneyTime = 0;
	int PetCount = 0;
	
	// Upgread Amount
	public GameObject go_btnPetMoney;
	public UILabel Label_AddMoney;
	public GameObject go_winUpgread;
	public UILabel[] Label_UpgreadAmount;
	public UILabel Label_UpgreadPrice;
	public UILabel Label_UpgreadMain;
	// Tuto
	public GameObject Tuto;
	// 펫 랜덤 획득 이름 
	public string PetName = string.Empty;
	string RndPetName = string.Empty;

	// 펫 알림
	bool bPetMoneyActive = true;
	
	// 펫 화남 오브젝트
	public Transform TM_PetView;
	public GameObject[] go_win_PetUp;
	public UILabel[] Label_PetUp_Price;
	public UILabel Label_PetUp_Lv;
	public UILabel Label_PetUp_Lv_Power;
	public UILabel Label_PetUp_Current_Power;
	public UILabel Label_PetUp_Exp;
	public UISprite img_PetUp_ExpBar;

	
	int showNum = 0;
	int PetNotificationId = 0;
	
	
	void Start()
	{
		// The tutorial branch also moves the first visible slot to index 43, so ShowPet opens on
		// the page that starts there.
		if(csKey.GetStory(1))
		{
			Tuto.SetActive(true);
			csKey.SetStory(1,true);
			showNum = 43;
		}

		csKey.SetInt("PP_NEWPET",0);

		PutPetCountText();
		
		OldGetPetMoneyTime = csKey.GetPetMoneyTime();
		// PetCount is cached here because Update and GetPetMoney read it every frame, and
		// recounting would query every slot each time.
		PetCount = GetPetTotalCount();	
		
		bPetMoneyActive = true;
		Label_AddMoney.gameObject.SetActive(false);
		// Resetting both tween factors to 0 puts the "+money" label back at its start, so it can
		// replay after a later collection.
		Label_AddMoney.GetComponent<TweenAlpha>().tweenFactor = 0;
		Label_AddMoney.GetComponent<TweenPosition>().tweenFactor = 0;
		
	    ShowPet();
	    PetAngryActiveUpdate();
}
	
	void Update()
	{
		PetMoneyLabelUpdate();
		PutPetCountText();

		// The player is forced to idle on every frame while this menu is active.
		Player.Instance.State = Player.STATE.idle;
		Player.Instance.AnimationUpdate();
	}

	public void SelectPet(GameObject _go)
	{
		// Button names hold the slot position on the current page, so showNum is added. For
		// example, button "2" with showNum 6 selects pet 8.
		PetSelectNum = int.Parse(_go.name) + showNum;
		ShowPet();
		PetAngryActiveUpdate();
	}
	
	void ShowPet()
	{
		for(int i=0; i<TM_PetList.childCount; i++)
		{
			// Only the six slots from showNum to showNum+5 sit in the visible row, spaced 1.05
			// apart. Every other slot keeps the same x spacing but is dropped to y -10, out of
			// view.
			if(i >=showNum && i < 6+showNum)
			{
				// 인덱스 마다 도착할 목적지
				TM_PetList.FindChild("Pet_" + i.ToString()).transform.localPosition = new Vector3((i-showNum) * 1.05f, 0, 0);
			}
			else
			{
				TM_PetList.FindChild("Pet_" + i.ToString()).transform.localPosition = new Vector3((i-showNum) * 1.05f, -10, 0);
			}

			if(i==PetSelectNum)
			{
				// The selected pet's model is moved to the preview point, and its object name
				// becomes PetName. The awakening and select calls use that name.
				TM_PetList.FindChild("Pet_" + i.ToString()).transform.GetChild(0).position = TM_PetView.position;
				PetName = TM_PetList.FindChild("Pet_" + i.ToString()).transform.GetChild(0).name;
			}
			else
			{
				TM_PetList.FindChild("Pet_" + i.ToString()).transform.GetChild(0).localPosition = new Vector3(0, 0, 0);
			}
		}
	}
		
	public void ShowPetNext()
	{
		showNum += 6;
		// Paging stops on the last page. With 14 slots, showNum 12 becomes 18, which is out of
		// range, so it returns to 12.
		if(showNum >= TM_PetList.childCount)
		{
			showNum -= 6;
		}
		
		ShowPet();
	}
	
	public void ShowPetBack()
	{
		showNum -= 6;
		if(showNum < 0)
		{
			showNum = 0;
		}
		
		ShowPet();		
	}
		
	int GetPetMoney()
	{
		// Elapsed seconds are the connect time plus the seconds since startup, minus the stored
		// collection time. A zero or negative result yields no money.
		int OldPetMoneyTime = csWeb.Instance.ConnectTime + (int)Time.time - csKey.GetPetMoneyTime();
		if(OldPetMoneyTime <= 0) 
			return 0;

		// Each owned pet earns 100 per hour. With 3 pets over 7200 seconds, that gives 0.0833 ×
		// 7200 = 600. Storage level 0 caps the amount at 1000, so 600 is returned.
		float MoneyPerSec = (PetCount*100) / 3600f; 
		int PetMoneyStorageMax = (csKey.GetPetMoneyStorageLv()+1)*1000;
		
		if((int)(MoneyPerSec * OldPetMoneyTime) > PetMoneyStorageMax)
		{
			return PetMoneyStorageMax;
		}
		else
		{
			return (int)(MoneyPerSec * OldPetMoneyTime);
		}
	}
	
	int GetNotificationTime()
	{
		int nowTime = csWeb.Instance.ConnectTime + (int)Time.time - csKey.GetPetMoneyTime();
		if(nowTime <= 0)
			return 0;
		
		float MoneyPerSec = (PetCount * 100) / 3600f; 
		int PetMoneyStorageMax = (csKey.GetPetMoneyStorageLv() + 1) * 1000;
		
		// Returns the seconds needed to fill the whole storage from empty, not the remaining time.
		// With a 1000 cap and 3 pets, 1000 / 0.0833 gives about 12000.
		int getSecondTime = (int)(PetMoneyStorageMax / MoneyPerSec);
		return getSecondTime;
	}
	
	void PetMoneyLabelUpdate()
	{
		int PetMoneyStorageMax = (csKey.GetPetMoneyStorageLv() + 1) * 1000;
		
		if(bPetMoneyActive)
		{
			int PetMoney = GetPetMoney();
			Label_PetMoney.text = "시간당 획득량 : " + (PetCount*100).ToString();
			Label_PetMoneyAmount.text = "저장량 : " + PetMoney.ToString() + " / " + PetMoneyStorageMax;
			// Fill is the stored money divided by the cap. 600 of 1000 fills the bar to 0.6.
			bar_PetMoneyAmount.fillAmount = (1f/PetMoneyStorageMax) * PetMoney;
		}
		else
		{
			Label_PetMoneyAmount.text = "저장 공간 : " + 0 + " / " + PetMoneyStorageMax;
			bar_PetMoneyAmount.fillAmount = 0;
		}
	}

	public void btn_GetPetMoney()
	{
		// Collecting needs the server time. Without it, nothing happens.
		if(csWeb.Instance.ConnectTimeServer)
		{
			if(bPetMoneyActive)
			{
				csWeb.Instance.SetTime(csWeb.SERVERTIME.petmoney);

				// GetPetMoney runs after SetTime, so its result depends on whatever SetTime does
				// to the stored collection time.
				int PetMoney = GetPetMoney();
				if(PetMoney > 0)
				{
					csSound.Instance.Play(csSound.TYPE.PetMoney);

					csKey.AddMoney(PetMoney);
					Manager.Instance.TotalMoney = csKey.GetMoney();
					Ngui.Instance.ui_Money();

					csKey.SetInt("PP_THIEF",1);
					// After one collection, the button is hidden and the labels read zero until
					// Start runs again and sets bPetMoneyActive back to true.
					bPetMoneyActive = false;
					go_btnPetMoney.SetActive(false);
					Label_AddMoney.gameObject.SetActive(true);
					Label_AddMoney.text = "+" + PetMoney.ToString();

					PetMoneyLabelUpdate();
					// The notification is scheduled with the time it takes to refill the full
					// storage.
					Manager.Instance.LocalNotification(Manager.ALRAM.petmoney,GetNotificationTime());
				}
			}
		}
		else
		{ 
		}
	}

	public void win_Upgread()
	{
		go_winUpgread.SetActive(true);
		Label_UpgreadMain.text = "돈 저장 공간을 늘리 시겠습니까?";

		int Lv = csKey.GetPetMoneyStorageLv();
		for(int i=0; i<2; i++)
		{
			// Shows the current cap and the next cap. Level 2 shows 3000 and 4000, for a price of
			// 30.
			Label_UpgreadAmount[i].text = ((Lv+1+i)*1000).ToString();
		}
		Label_UpgreadPrice.text = "X " + ((Lv+1)*10).ToString();
	}
	
	public void btn_UpgreadOk()
	{
		int Lv = csKey.GetPetMoneyStorageLv();
		// The price grows by 10 per level, matching the figure shown in win_Upgread. If cash is
		// short, the window stays open and shows the shortage message.
		int CashPrice = (Lv+1)*10;

		if(CashPrice <= csKey.GetCash())
		{
			csKey.SubCash(CashPrice);
			csKey.SetPetMoneyStorageLv(Lv+1);
			Ngui.Instance.ui_CashUpdate();
			PetMoneyLabelUpdate();
			go_winUpgread.SetActive(false);
		}
		else
		{
			Label_UpgreadMain.text = "보석이 부족합니다.";
		}
	}
	
	public void btn_SelectPet()
	{		
		// Only owned pets can be chosen. Choosing one saves the pet by model name and goes to the
		// lobby.
		if(csKey.GetPet(PetSelectNum))
		{
			csKey.SetSelectPet(PetName);
			Ngui.Instance.btn_lobby();
		}
		else
		{
			return;
		}
	}
	
	int GetPetTotalCount()
	{
		int Count = TM_PetList.transform.childCount;
		int TotalCount = 0;
		
		for(int i=0; i<Count; i++)
		{
			// Counts owned slot indices across every child of the list, not only the visible page.
			TotalCount = csKey.GetPet(i) == true ? TotalCount + 1:TotalCount;
		}
		
		return TotalCount;
	}
	
	void PutPetCountText()
	{
		
		int Max = TM_PetList.transform.childCount;
		// The HP regen bonus is half the cached pet count, truncated. For example, 5 pets give 2,
		// so the label shows 12 HP every 30 seconds.
		AddStat = (int)(PetCount * 0.5F);
		
		Label_PetStat.text = "30초마다 HP  " + (10+AddStat).ToString() + "  회복";
		PetTotalCount.text = "펫 " + PetCount.ToString() + " / " + Max.ToString();
	}
	
	public void win_RndOpen()
	{
		winRnd.SetActive(true);
	}
	
	public void btn_PetRndOk()
	{
		int Cash = csKey.GetCash();
		// A box costs 3 cash. The cash display is refreshed whether or not the purchase went
		// through.
		if(Cash >= 3)
		{
			Manager.Instance.GameMode = Manager.GAMEMODE.RndPet;
			
			csKey.SubCash(3);
			// bBoxOpen is cleared so the next btn_BoxOpen press can start the opening.
			bBoxOpen = false;
			winBox.SetActive(true);
			go_Box.SetActive(true);
			go_Box.animation.Play("item_box_Pet");		
			
			// 펫 넘버 (DB에 저장된다.)
			int PetNum = UnityEngine.Random.Range(0,TM_PetList.childCount);			
			csKey.SetPet(PetNum);
			
			RndPetName = TM_PetList.FindChild("Pet_" + PetNum.ToString()).GetChild(0).name;

			// Refreshes the drawn slot so it shows the helmet and full color right away.
			TM_PetList.FindChild("Pet_" + PetNum.ToString()).GetComponent<PetMenuUnit>().HelmetSeting();
			TM_PetList.FindChild("Pet_" + PetNum.ToString()).GetComponent<PetMenuUnit>().PetColorCheck();
		}
		
		Ngui.Instance.ui_CashUpdate();
	}
	
	void RndMode()
	{
		winRnd.SetActive(false);
	}
	
	public void btn_BoxOpen()
	{
		// Repeated presses are ignored until btn_PetRndOk clears the flag for the next box.
		if(bBoxOpen) return;
		
		bBoxOpen = true;
		go_Box.animation.Play("item_box_PetOpen");
		StartCoroutine(IE_BoxOpen(1.1f));
	}
	
	IEnumerator IE_BoxOpen(float deley)
	{
		yield return new WaitForSeconds(deley);
		go_Box.SetActive(false);
		Instantiate(Resources.Load("FX/fx_PetBox"), TM_FxPoint.position, Quaternion.identity);
		// The reward model is loaded by the drawn slot's model name and placed where the box
		// stood, under the same parent.
		rndPet = Instantiate(Resources.Load("PREFAB/Pet/" + RndPetName), go_Box.transform.position, Quaternion.identity) as GameObject;
		rndPet.transform.parent = go_Box.transform.parent;
		rndPet.GetComponent<Pet>().State = Pet.STATE.PetMenu;
		csSound.Instance.Play(csSound.TYPE.Present);
		RndMode();
		btnBoxClose.SetActive(true);
	}
	
	public void btn_RndBoxClose()
	{
		Destroy(rndPet);
		winRnd.SetActive(false);
		winBox.SetActive(false);
		btnBoxClose.SetActive(false);
		// The pet count is recounted only here, after a box, so the stat and count labels pick up
		// the new pet.
		PetCount = GetPetTotalCount();
		PutPetCountText();	
		Manager.Instance.GameMode = Manager.GAMEMODE.Lobby;
	}	
	
	public void SetCostume()
	{
		// The helmet and weapon prefabs and their materials are picked by costume number. The
		// materials also use separate colour values for the helmet (A) and weapon (W). Each part
		// is attached to the head or right hand with a zero local position, identity rotation and
		// unit scale.
		GameObject go_Proth = Instantiate(Resources.Load("PREFAB/Weapon/item_helmet" + Player.Instance.Costume_Num),transform.position,Quaternion.identity) as GameObject;
		go_Proth.transform.parent = TM_Heard;
		go_Proth.transform.localPosition = new Vector3(0f,0f,0f);
		go_Proth.transform.localRotation = new Quaternion(0,0,0,1);
		go_Proth.transform.localScale = new Vector3(1,1,1);
		go_Proth.renderer.material = Resources.Load("FBX/item/Materials/Costume_" + Player.Instance.Costume_Num + "_" + Player.Instance.Costume_Color_A) as Material;


		GameObject go_Proth2 = Instantiate(Resources.Load("PREFAB/Weapon/item_weapon" + Player.Instance.Costume_Num),transform.position,Quaternion.identity) as GameObject;
		go_Proth2.transform.parent = TM_R_Hand;
		go_Proth2.transform.localPosition = new Vector3(0f,0f,0f);
		go_Proth2.transform.localRotation = new Quaternion(0,0,0,1);
		go_Proth2.transform.localScale = new Vector3(1,1,1);
		go_Proth2.renderer.material = Resources.Load("FBX/item/Materials/Costume_" + Player.Instance.Costume_Num + "_" + Player.Instance.Costume_Color_W) as Material;
	}
	
	// 펫 각성
	void PetAngryActiveUpdate()
	{
		// The three windows are switched by whether the selected pet is awakened. Window 2 is
		// shown only for an awakened pet that is not owned.
		if(csKey.GetPetAngry(PetName))
		{
			go_win_PetUp[0].SetActive(false); //X
			go_win_PetUp[1].SetActive(true); // O
			if(csKey.GetPet(PetSelectNum))
			{
				go_win_PetUp[2].SetActive(false); // 선택X
			}
			else
			{
				go_win_PetUp[2].SetActive(true); // 선택O
			}

			PetAngryInfoUpdate(); 
		}
		else
		{
			go_win_PetUp[0].SetActive(true); //X
			go_win_PetUp[1].SetActive(false); // O
			go_win_PetUp[2].SetActive(false); // 선택X
		}
	}

	void PetAngryInfoUpdate()
	{
		if(csKey.GetPetAngry(PetName))
		{
			int Exp = csKey.GetPetExp(PetName);
			int PetLv = csKey.GetPetLv(PetName);
			// The level target is twice the Math_Mul result. The money price is the experience
			// still missing toward that target.
			int NextExp = Ngui.Math_Mul(10, 0, PetLv);				
			int PetUpPower = csKey.GetPetUpPower(PetName);

			Label_PetUp_Lv_Power.text = "업그레이드시 공격력 " + PetUpPower.ToString() + " 증가.";
			Label_PetUp_Lv.text = "LV " + (PetLv+1).ToString();
			// Attack shown is the per-level power times (level + 1). The level label is also shown
			// as PetLv+1.
			Label_PetUp_Current_Power.text = "펫 공격력 : " + (PetUpPower + (PetUpPower*PetLv)).ToString();
			Label_PetUp_Exp.text = Exp.ToString() + " / " + (NextExp*2).ToString();
			Label_PetUp_Price[0].text = (NextExp*2 - Exp ).ToString();
			// The cash price is 5 per block of 10 levels. Levels 0 to 9 cost 5, and levels 10 to
			// 19 cost 10.
			Label_PetUp_Price[1].text = (((PetLv/10) + 1)*5).ToString(); 
			img_PetUp_ExpBar.fillAmount = (1f / (NextExp*2)) * Exp;
		}

		// The money and cash displays are refreshed even when the pet is not awakened, because
		// both upgrade buttons end here.
		Manager.Instance.TotalMoney = csKey.GetMoney();
		Ngui.Instance.ui_Money();
		Ngui.Instance.ui_CashUpdate();
	}

	public void btn_PetAngrtUpgerad_Cash()
	{
		int PetLv = csKey.GetPetLv(PetName);
		int Cash = csKey.GetCash();
		int NeedPrice = ((PetLv/10)+1)*5;
		
		// Stops when cash would go negative. The price matches the one shown in
		// PetAngryInfoUpdate.
		if(Cash-NeedPrice < 0)
			return;
		
		csSound.Instance.Play(csSound.TYPE.sndMoney);

		csKey.SubCash(NeedPrice);
		csKey.SetPetLv(PetName,1);
		
		PetAngryInfoUpdate();
	}

	public void btn_PetAngrtUpgerad_Money()
	{
		int PetLv = csKey.GetPetLv(PetName);
		int Exp = csKey.GetPetExp(PetName);
		int Money = csKey.GetMoney();

		int ArmorLv = Manager.Instance.CurrentArmorNum;

		// The cost is the missing experience up to the target. That same amount is passed to
		// SetPetExp after it is deducted from money.
		int NextExp = Ngui.Math_Mul(10, 0, PetLv)*2 - Exp;

		if(Money-NextExp < 0)
			return;
		
		csSound.Instance.Play(csSound.TYPE.sndMoney);
		
		csKey.SubMoney(NextExp);
		csKey.SetPetExp(PetName,NextExp);
		
		PetAngryInfoUpdate();
	}
}
