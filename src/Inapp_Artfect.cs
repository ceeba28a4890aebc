/*
 * Builds a grid of artifact buttons from the rare item list that csKey returns. Clicking a button
 * previews that artifact's sprite and description, and confirming adds it to the bag. Start clears
 * the container before filling it. Each button's click calls btn_SelectAtf with the button itself,
 * which stores the button's name for btn_ChooseOk to use.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inapp_Artfect : MonoBehaviour
{
	public UILabel Label_info;
	public UISprite img_SelectAtf;
	public Transform TM_list;

	public GameObject go_winChoose;
	public UILabel Label_winMain;
	/// <summary>
	/// Stays empty until a button is clicked, and btn_ChooseOk does nothing while it is empty.
	/// </summary>
	string SelectAtfName = string.Empty;

	List<GameObject> AtfList = new List<GameObject>();



	void Start ()
	{
		AtfList.Clear();

		// Destroy is deferred to the end of the frame, so childCount stays constant during this
		// loop and every old child is removed.
		for(int i=0; i<TM_list.childCount; i++)
			Destroy(TM_list.transform.GetChild(i).gameObject);
	
		ArtifactListSetting();
	}
	
	public void ArtifactListSetting()
	{
		Dictionary<string, int> atfList = csKey.GetRearItemList();

		int i = 0;
		foreach(string _atf in atfList.Keys)
		{
			// Ten columns 100 apart and rows 150 apart going down; for i = 13 the unit lands at
			// local (-180, -18).
			int _x = ((i%10) * 100);
			int _y = ((i/10) * -150);

			// The button name is the key plus "9", and btn_SelectAtf later uses this name as the
			// item code.
			string _name = _atf + "9";

			GameObject atfUnit = Instantiate(Resources.Load("PREFAB/ui_ArtfactUnit"), Vector3.zero, Quaternion.identity) as GameObject;
			atfUnit.name = _name;
			atfUnit.transform.parent = TM_list;
			atfUnit.transform.localPosition = new Vector3(_x - 480, _y + 132, 0);
			atfUnit.transform.localRotation = Quaternion.identity;
			atfUnit.transform.localScale = Vector3.one;

			AtfList.Add(atfUnit);

			atfUnit.transform.FindChild("img").GetComponent<UISprite>().spriteName = "artifact_" + _atf[0] + "0";
			
			// The second character of the key picks the grade label; values other than 0–2 leave
			// the prefab's text, and a non-digit throws FormatException.
			int starCount = int.Parse(_atf[1].ToString());
			
			switch(starCount)
			{
			case 0:
				atfUnit.transform.FindChild("Label").GetComponent<UILabel>().text = "하급";
				break;

			case 1:
				atfUnit.transform.FindChild("Label").GetComponent<UILabel>().text = "[FFE400]중급";
				break;
				
			case 2:
				atfUnit.transform.FindChild("Label").GetComponent<UILabel>().text = "[FFE400]상급";
				break;
			}

			// All units start dimmed, and btn_SelectAtf brightens only the clicked one.
			atfUnit.GetComponent<UISprite>().color = new Color(0.4f, 0.4f, 0.4f);
			atfUnit.GetComponent<UIButton>().defaultColor = new Color(0.4f, 0.4f, 0.4f);
			
			EventDelegate pEve_Sound = new EventDelegate(transform.GetComponent<Inapp_Artfect>(), "btn_SelectAtf");
			// Passes the unit itself so the handler knows which button was pressed.
			pEve_Sound.parameters[0] = MakeParameter(atfUnit, typeof(GameObject));
			EventDelegate.Add(atfUnit.GetComponent<UIButton>().onClick, pEve_Sound);

			i++;
		}
	}

	public void win_ChooseOpen()
	{
		go_winChoose.SetActive(true);
		Label_winMain.text = "선택하신 반지를 가져 가시겠습니까?";
	}

	public void btn_ChooseOk()
	{
		if(SelectAtfName == string.Empty)
		{
			return;
		}
		// On success, csKey's choice flag is cleared and both the panel and the confirmation
		// window close; on failure the window stays open with a message.
		if(csKey.AddBagItem(SelectAtfName, true)) 
		{
			csKey.SetInappAtfChose(false);
			gameObject.SetActive(false);
			Ngui.Instance.ui_NewItemShow();
			go_winChoose.SetActive(false);
		}
		else
		{
			Label_winMain.text = "가방에 공간이 부족합니다. 가방을 비우고 다시 시도해 주세요.";
		}
	}

	public void btn_Close() 
	{
		gameObject.SetActive(false);
		Ngui.Instance.go_btnPresent.SetActive(true);
	}

	public void btn_SelectAtf(GameObject _go)
	{
		string _info = Ngui.Xml_ArtifactCommentLoad(_go.name.Split('_')[0], 9);

		SelectAtfName = _go.name;
		img_SelectAtf.spriteName = "artifact_" + _go.name.Split('_')[0][0] + "0";
		Label_info.text = _info;

		for(int i=0 ; i <AtfList.Count; i++)
		{
			if(AtfList[i] == _go)
			{
				AtfList[i].GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f);
				AtfList[i].GetComponent<UIButton>().defaultColor = new Color(1.0f, 1.0f, 1.0f);
			}
			else
			{
				AtfList[i].GetComponent<UISprite>().color = new Color(0.4f, 0.4f, 0.4f);
				AtfList[i].GetComponent<UIButton>().defaultColor = new Color(0.4f, 0.4f, 0.4f);
			}
		}
	}

	EventDelegate.Parameter MakeParameter(Object _value, System.Type _type)
	{
		return new EventDelegate.Parameter
		{
			obj = _value,
			expectedType = _type
		};
	}
}
