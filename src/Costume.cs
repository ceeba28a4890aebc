/*
 * Runs a costume shop screen in which each button's GameObject name is parsed as a costume index.
 * Owned costumes (csKey.GetCostume >= 0) are selected and applied to the Player, while unowned
 * ones open a buy window that deducts cash. After a change, ui_CoustumeUpdate redraws every button
 * from csKey, chr_CoustumeUpdate shows the matching preview model, and Ngui_StatUpdate recomputes
 * the displayed stats. ShowNum picks which of two overlapping button pages is visible.
 */
using UnityEngine;

public class Costume : MonoBehaviour {
	
	public UISprite[] img_btn_Buy;
	public GameObject[] Preview;

	public GameObject[] go_ImgCash;
	public GameObject[] go_In;
	public GameObject[] go_Out;

	public GameObject go_winBuy;
	public GameObject go_winConstum;
	public UISprite img_BuyImage;
	public UILabel Label_BuyCash;
	
	public GameObject[] go_btnCostumeChange;
	/// <summary>
	/// Page index set by btn_Next and btn_Back: page 0 hides the last button, page 1 hides the
	/// first.
	/// </summary>
	int ShowNum;
	
	void Start()
	{
		ui_CoustumeUpdate();
	}
	
	/// <summary>
	/// Costume index waiting to be bought; btn_Selection sets it before opening the buy window and
	/// btn_Buy reads it. It is -1 until then, which matches no price case.
	/// </summary>
	int buy = -1;
	public void btn_Next(){
		ShowNum = 1;
		ui_CoustumeUpdate();
	}
	public void btn_Back(){
		ShowNum = 0;
		ui_CoustumeUpdate();
	}
	
	/// <summary>
	/// Rewinds both window scale tweens to their start and re-enables them, so the pop-in animation
	/// replays on the next SetActive.
	/// </summary>
	void TweenFactorReset() {
		go_winBuy.GetComponent<TweenScale>().tweenFactor = 0;
		go_winBuy.GetComponent<TweenScale>().enabled = true;
		go_winConstum.GetComponent<TweenScale>().tweenFactor = 0;
		go_winConstum.GetComponent<TweenScale>().enabled = true;
	}
	
	void OnDisable() {
		// Puts the stats back to the worn costume, undoing any stats shown by btn_Preview.
		TweenFactorReset();
		Ngui_StatUpdate(Player.Instance.Costume_Num);
	}
	void win_BuyOpen(){
		TweenFactorReset();
		go_winBuy.SetActive(true);
		go_winConstum.SetActive(false);
		switch(buy){
		// Costume 0 has no price, so the label keeps its previous text.
		case 0:
			break;
		case 1:
			Label_BuyCash.text = "x 200";
			break;
		case 2:
			Label_BuyCash.text = "x 500";
			break;
		case 3:
			Label_BuyCash.text = "x 800";
			break;
		}
	}
	public void win_BuyClose(){
		TweenFactorReset();
		go_winBuy.SetActive(false);
		go_winConstum.SetActive(true);
	}
	
	void Ngui_StatUpdate(int _CostumeNum){
		PlayerState.Instance.Initialize(Manager.Instance.PlayerNum,_CostumeNum);
		Ngui.Instance.win_Upgrade_StatLabel();
	}
	public void btn_Selection(GameObject _go){
		int _ChrNum = int.Parse(_go.name);
		if(csKey.GetCostume(_ChrNum)>=0){
			csKey.SetSelectCostume(_ChrNum);
			chr_CoustumeUpdate(_ChrNum);
			ui_CoustumeUpdate();
			Player.Instance.SetCostume();
			Ngui_StatUpdate(Player.Instance.Costume_Num);
		}else{
			buy = _ChrNum;
			win_BuyOpen();
		}
	}
	
	public void btn_Buy(){
		// A costume that is already owned is not charged again.
		if(csKey.GetCostume(buy)>=0){return;}
		bool isBuy = false;
		int _cash = csKey.GetCash();
		switch(buy){
		case 0 : break;
		case 1 : 	
			// Cash is taken only when it covers the full price; 450 cash can buy costume 1 (200)
			// but not costume 2 (500).
			if(_cash>=200){
				csKey.SubCash(200);
				csStart.Instance.TapJoyTrackEvent("Costume",1);
				isBuy = true;
			}break;
		case 2 : 	
			if(_cash>=500){
				csKey.SubCash(500);
				csStart.Instance.TapJoyTrackEvent("Costume",2);
				isBuy = true;
			}break;
		case 3 : 		
			if(_cash>=800){
				csKey.SubCash(800);
				csStart.Instance.TapJoyTrackEvent("Costume",3);
				isBuy = true;
			}break;
		}
		
		if(isBuy){
			csSound.Instance.Play(csSound.TYPE.Present);
			// Ownership and selection are stored before ui_CoustumeUpdate, so the new button
			// redraws as owned and selected.
			csKey.SetCostumeBuy(buy);
			csKey.SetSelectCostume(buy);
			chr_CoustumeUpdate(buy);
			ui_CoustumeUpdate();
			Player.Instance.SetCostume();
			win_BuyClose();
			Ngui_StatUpdate(buy);
			Ngui.Instance.ui_CashUpdate();
		}
	}
	
	public void btn_Preview(GameObject _go){
		int _costume = int.Parse(_go.name);
		Player.Instance.SetCostume(true,_costume);
		Ngui_StatUpdate(_costume);
	}
	
	public void chr_CoustumeUpdate(int costumeNum){
		// Shows only the preview whose index equals costumeNum; an out-of-range index hides them
		// all.
		for(int i=0;i<Preview.Length;i++)
			Preview[i].SetActive(i == costumeNum);
	}
	
	public void ui_CoustumeUpdate(){

		int _CoustumeNum = csKey.GetSelectCostume();

		// go_ImgCash, go_In and go_Out are indexed alongside img_btn_Buy, so each needs at least
		// as many entries.
		for(int i=0;i<img_btn_Buy.Length;i++){
			// Buttons sit 230 apart, and each page shifts the row left by 230: on page 0 button 0
			// is at x -230 and button 1 at 0; on page 1 button 1 moves to -230.
			img_btn_Buy[i].transform.localPosition = new Vector3(-230*(ShowNum+1) + 230*i  ,-169,0);
			if(csKey.GetCostume(i)>=0){
				img_btn_Buy[i].spriteName = "btn_mission_default";
				img_btn_Buy[i].GetComponent<UIButton>().normalSprite = "btn_mission_default";
				go_ImgCash[i].SetActive(false);
				if(i==_CoustumeNum){
					go_In[i].SetActive(true);
					go_Out[i].SetActive(false);
					chr_CoustumeUpdate(_CoustumeNum);
				}else{
					go_In[i].SetActive(false);
					go_Out[i].SetActive(true);
				}
			}else{
				go_In[i].SetActive(false);
				go_Out[i].SetActive(false);
				img_btn_Buy[i].spriteName = "btn_buy";
			}
			
			// go_btnCostumeChange[1] shows on page 0 and go_btnCostumeChange[0] on page 1.
			if(ShowNum == 0){
				go_btnCostumeChange[0].SetActive(false);
				go_btnCostumeChange[1].SetActive(true);
				if(i == img_btn_Buy.Length-1){
					img_btn_Buy[i].gameObject.SetActive(false);
				}else{
					img_btn_Buy[i].gameObject.SetActive(true);
				}
			}else if(ShowNum == 1){
				go_btnCostumeChange[0].SetActive(true);
				go_btnCostumeChange[1].SetActive(false);
				
				if(i == 0){
					img_btn_Buy[i].gameObject.SetActive(false);
				}else{
					img_btn_Buy[i].gameObject.SetActive(true);
				}
			}
			
			
		}
	}
}
