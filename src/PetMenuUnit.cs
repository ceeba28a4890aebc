/*
 * Drives one slot of the pet list, a transform named "Pet_N" whose first child is the pet model.
 * The slot's index comes from the number after the underscore, and csKey ownership of that index
 * decides whether the model is lit with a helmet or darkened. Each frame the slot either slides
 * during the random-reveal motion or grows the model's scale. When the slot is near the centre
 * point, it writes its index and model name back into PetMenu.
 */
using UnityEngine;

public class PetMenuUnit : MonoBehaviour 
{
	public PetMenu Menu;
	public Transform TM_Helmat;
	public Transform TM_PetPos;
	public Transform TM_Center;
	public Vector3 POS;
	public float Dist;
	float ScaleT = 0F;
	bool bScale = false;
	
	public bool UserRnd = false;
	float MoveSpeed = -10F;
	
	void Start()
	{	
		HelmetSeting();
	}
	
	void Update()
	{	
		if(UserRnd)
		{
			UserRnd_Move();
		}
		else
		{
			POS = transform.position;
			isScale();
		}
	}
	
	public void OnUserRnd()
	{
		transform.GetChild(0).localPosition = Vector3.zero;
		UserRnd = true;
	}
	
	void UserRnd_Move()
	{
		// Speed starts at -10 and rises by 3 per second, so the slot moves left while slowing
		// down. It stops after about 3.3 seconds, once the speed turns positive.
		MoveSpeed += Time.deltaTime*3;
		transform.Translate(MoveSpeed * Time.deltaTime,0,0);
			
		transform.GetChild(0).localPosition = Vector3.zero;
			
		// Past local x -5, the slot wraps around to x 10.
		if(transform.localPosition.x < -5)
		{transform.localPosition = new Vector3(10,-2,-1.2F);}	
		
		if(MoveSpeed>0)
		{
			UserRnd = false;
		}	
	}
	
	void PetColor(bool _b)
	{			
		if(_b)
		{
			// The renderer sits on a grandchild that has the same name as the model child.
			Transform PetObject = transform.GetChild(0).FindChild(transform.GetChild(0).name);
			PetObject.renderer.material.color = new Color(1,1,1);
		}
		else
		{
			Transform PetObject = transform.GetChild(0).FindChild(transform.GetChild(0).name);
			PetObject.renderer.material.color = new Color(0.05F,0.05F,0.05F);
			
			transform.GetChild(0).animation.Play("idle01");
		}
	}
	
	public void PetColorCheck()
	{
		if(!csKey.GetPet(int.Parse(this.gameObject.name.Split('_')[1])))
		{PetColor(false);}
		else
		{PetColor(true);}
	}
	
	public void HelmetSeting()
	{
		if(!csKey.GetPet(int.Parse(this.gameObject.name.Split('_')[1])))
		{
			PetColor(false);
			return;
		}
		else
		{
			PetColor(true);
		}
		
		// This point is reached only for owned pets. The helmet is attached at TM_Helmat with an
		// identity local transform.
		GameObject go_Proth = Instantiate(Resources.Load("PREFAB/Weapon/item_helmet" + Player.Instance.Costume_Num),TM_Helmat.position,Quaternion.identity) as GameObject;
		go_Proth.transform.parent = TM_Helmat;
		go_Proth.transform.localPosition = new Vector3(0f,0f,0f);
		go_Proth.transform.localRotation = new Quaternion(0,0,0,1);
		go_Proth.transform.localScale = new Vector3(1,1,1);

		go_Proth.renderer.material = Resources.Load("FBX/item/Materials/Costume_" + Player.Instance.Costume_Num + "_" + Player.Instance.Costume_Color_A) as Material;
	}
	
	void isScale()
	{
		ScaleT += Time.deltaTime * 5;
		// Lerp clamps its input, so the model grows from 0.1 to full size in 0.2 seconds and then
		// stays at 1.
		float tScale = Mathf.Lerp(0.1F ,1F ,ScaleT);
		transform.GetChild(0).localScale = new Vector3(tScale,tScale,tScale);
	}
	
	void OnScale()
	{
		if(bScale) return;
		bScale = true;
		ScaleT = 0F;
	}
	
	void isCenterCheck()
	{
		Dist = Vector3.Distance(TM_Center.position,transform.position);
		// A slot within 0.25 of the centre scales in once and moves its model to the preview
		// point. It also becomes the menu's selection.
		if(Dist < 0.25F)
		{
			OnScale();
			transform.GetChild(0).position = TM_PetPos.position;
			Menu.PetSelectNum = int.Parse(transform.name.Split('_')[1]);
			Menu.PetName = transform.GetChild(0).name;
		}
		else
		{
			if(bScale)
			{
				// Leaving the centre clears the flag so the scale-in can replay on the next
				// return.
				ScaleT = 0F;
				bScale = false;
			}
			transform.GetChild(0).localPosition = Vector3.zero;
		}
	}
}
