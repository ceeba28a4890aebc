/*
 * Only holds NGUI sprite and label references assigned in the inspector, with no behaviour of its
 * own.
 */
using UnityEngine;

public class CSkillInfo : MonoBehaviour 
{

	public UISprite img_Icon;
	
    public UILabel Label_Name;
    
	public UILabel Label_Info;
    public UILabel Label_NextLv;
   
	public UILabel Label_NextInfo;

    public UILabel Label_NextLv_A;
    public UILabel Label_NextLv_W;
     
}
