/*
 * Shows one mission's progress and pays out its reward. Initialize parses this bar's
 * "level_progress" segment from the saved mission string. A level above 2 shows the mission as
 * completed; otherwise the target and reward for that level drive the label, fill bar, stars and
 * claim button. Claiming adds the reward, raises the saved level and calls Initialize again to
 * redraw the bar.
 */
using UnityEngine;

public class MissionBar : MonoBehaviour {

    public UISprite ui_Image;
    public UISprite[] ui_star;
    public UILabel Label_MissionTxt;
    public UILabel Label_MissionPercent;
    public UISprite ui_MissionPercent;
    public UILabel Label_CashCount;

    public GameObject ui_Btn;

    public int MissionNum;
    public string Text;

    public int Level;

    public int[] MissionCash = new int[3];
    public int[] MissionValue = new int[3];

    public void Initialize()
    {
        string[] missions = csKey.GetString("PP_MISSION").Split('/');

        // Levels 0 to 2 index the reward and target arrays; any higher level takes the completed
        // branch.
        Level = int.Parse(missions[MissionNum].Split('_')[0]);
        int value = int.Parse(missions[MissionNum].Split('_')[1]);

        //max
        if (Level > 2)
        {
            Label_MissionTxt.text = "완료";
            ui_Btn.SetActive(false);
            Label_MissionPercent.text = string.Empty;
            ui_MissionPercent.fillAmount = 1f;

            for (int i = 0; i < 3; i++)
            {
                ui_star[i].color = new Color(1f, 1f, 1f);
            }
        }

        else
        {
            // Progress is capped at the level's target, so a progress of 7 against a target of 5
            // shows 5 / 5.
            value = value > MissionValue[Level] ? MissionValue[Level] : value;

            // This gives the fill fraction: progress 3 with a target of 5 gives (1/5)*3 = 0.6.
            float percent = (1f / MissionValue[Level]) * value;

            Label_MissionTxt.text = MissionValue[Level].ToString() + Text;
            Label_MissionPercent.text = value.ToString() + " / " + MissionValue[Level].ToString();
            Label_CashCount.text = "x " + MissionCash[Level].ToString();
            ui_MissionPercent.fillAmount = percent;

            for (int i = 0; i < 3; i++)
            {
                if (i < Level)
                {
                    ui_star[i].color = new Color(1f, 1f, 1f);
                }

                else
                {
                    ui_star[i].color = new Color(0.4f, 0.4f, 0.4f);
                }
            }

            // Below the target, the button is dimmed and its collider is disabled, so it cannot be
            // clicked.
            if (value < MissionValue[Level])
            {
                ui_Btn.GetComponent<UIButton>().normalSprite = "btn_mission_default";
                ui_Btn.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.6f);
                ui_Btn.GetComponent<UIButton>().defaultColor = new Color(1f, 1f, 1f, 0.6f);
                ui_Btn.GetComponent<UIButton>().enabled = false;
                ui_Btn.GetComponent<BoxCollider>().enabled = false;
                ui_Btn.GetComponent<UIButtonScale>().enabled = false;
            }

            else
            {
                ui_Btn.GetComponent<UIButton>().normalSprite = "btn_buy";
                // A claimable mission shows the new-mission badge and adds one to the count parsed
                // from the label on the badge's first child.
                Ngui.Instance.ui_NewMission.SetActive(true);
                int count = int.Parse(Ngui.Instance.ui_NewMission.transform.GetChild(0).GetComponent<UILabel>().text);
                Ngui.Instance.ui_NewMission.transform.GetChild(0).GetComponent<UILabel>().text = (count + 1).ToString();
            }

            // Binds the click to btn_GetMissionCash by name and passes this bar's GameObject as
            // the parameter.
            EventDelegate del = new EventDelegate(transform.GetComponent<MissionBar>(), "btn_GetMissionCash");
            del.parameters[0] = MakeParameter(gameObject, typeof(GameObject));
            EventDelegate.Add(ui_Btn.GetComponent<UIButton>().onClick, del);
        }
    }

    private EventDelegate.Parameter MakeParameter(Object _value, System.Type _type)
    {
        EventDelegate.Parameter p = new EventDelegate.Parameter();
        p.obj = _value;
        p.expectedType = _type;
        return p;
    }

    public void btn_GetMissionCash(GameObject _go)
    {
        // The reward is taken at the current Level before Set_MissionLvUp changes the saved level.
        // Initialize then re-reads the saved string to show the next stage.
        csKey.AddCash(MissionCash[Level]);
        csKey.Set_MissionLvUp(MissionNum);

        Initialize();
        Ngui.Instance.ui_CashUpdate();

        csSound.Instance.Play(csSound.TYPE.Present);
    }
}
