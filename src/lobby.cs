/*
 * Sets up the lobby UI on start, opening the upgrade window when the saved PP_LOBBY flag is 1,
 * then reads the chosen character.
 */
using UnityEngine;

public class lobby : MonoBehaviour
{
    public int PlayerNum;
    void Start ()
    {

        Ngui.Instance.ui_StageChangeBtn();
        Ngui.Instance.win_OptionClose();
        Ngui.Instance.win_UpgradeClose();

        // Values 1 and 2 are reset to 0, so they apply to one visit only.
        if (csKey.GetInt("PP_LOBBY") == 1)
        {
            Ngui.Instance.win_UpgradeOpen();
            csKey.SetInt("PP_LOBBY", 0);
        }
        else if (csKey.GetInt("PP_LOBBY") == 2)
        {
            csKey.SetInt("PP_LOBBY", 0);
        }


       PlayerNum =  csKey.GetPlayerChr();

	}
	
	void Update ()
    {
    
	}
}
