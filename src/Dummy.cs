/*
 * A Player-derived character whose moves, dodges, throws and finishing strikes come from outside
 * calls rather than local input. Its gear is built from explicit costume and color numbers in
 * SetDummy. Update runs the inherited per-frame routines, and AnimationUpdate maps the inherited
 * State onto its own ANI component. SetDummy stores the spawned weapon in go_Weapon, which
 * IE_AttackThrowFinish later re-skins, so SetDummy has to run before a finishing throw.
 */
using UnityEngine;
using System.Collections;

public class Dummy : Player {
	public ANI DummyAni;
	void Start () {
		DummyAni = gameObject.GetComponent<ANI>();	
	}
	/// <summary>
	/// Left empty so the dummy keeps the gear built by SetDummy instead of the local costume
	/// selection.
	/// </summary>
	public override void SetCostume(bool _preview = false, int _num = 0)
	{
	
	}    
	protected virtual void Update () {
		
		isFinish();
		CartChange();
		DodgePlay(true);
		CrazyPlay();
		isMove();
		ItemMode_Magnet();
		ItemMode_Cart();
	}
	
	void isFinish(){ }
	
	public void AttackThrow(int _NetNum , int _TargetNetNum){
		// Prefab and material names are built from Costume_Num and Costume_Color_W; costume 2 with
		// color 1 loads Costume_2_1. The network number is written onto the projectile's
		// NetObjectNumber.
		GameObject ThrowWeapon_ = Instantiate(Resources.Load("PREFAB/throw_pickax" + Costume_Num), TM_ThrowPoint.position,Quaternion.identity) as GameObject;
		ThrowWeapon tw = ThrowWeapon_.GetComponent<ThrowWeapon>();
		tw.bFinish = true;
		tw.Weapon.renderer.material = Resources.Load("FBX/item/Materials/Costume_"+Costume_Num+"_"+Costume_Color_W) as Material;
		ThrowWeapon_.GetComponent<NetObjectNumber>().Num = _NetNum;
	}
	protected override void OnTeleport(){
		transform.position = vTeleportPos;
		SetTargetPos(vTeleportPos);
		
		Instantiate(Resources.Load("FX/fx_Teleport01"),transform.position,Quaternion.identity);
		Manager.Instance.OnCameraShake(0.3f,0.6f);
		// Moves attackT two seconds past the current time.
		attackT = Time.time+2;
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("MOB")){
			float distance = Vector3.Distance(go.transform.position , transform.position);
			if(distance<12){
			}
		}
	}
	
	public void SetDummy(int _chrNum,int _costume,int aColor,int wColor){
		GameObject helmet_ =  Instantiate(Resources.Load("PREFAB/Weapon/item_helmet"+_costume),transform.position, Quaternion.identity) as GameObject; helmet_.transform.parent = TM_Head[0];
		// The local transform is reset so the helmet sits exactly on the head attach point; the
		// weapon below is set up the same way on the right hand.
		helmet_.transform.localPosition = new Vector3(0,0,0); helmet_.transform.localRotation = new Quaternion(0,0,0,1); helmet_.transform.localScale = new Vector3(1,1,1); helmet_.renderer.material = Resources.Load("FBX/item/Materials/Costume_"+_costume+"_"+aColor) as Material;
		
		GameObject weapon_ =  Instantiate(Resources.Load("PREFAB/Weapon/item_weapon"+_costume) ,transform.position, Quaternion.identity) as GameObject;  weapon_.transform.parent = TM_R_Hand[0];
		weapon_.transform.localPosition = new Vector3(0,0,0); weapon_.transform.localRotation = new Quaternion(0,0,0,1); weapon_.transform.localScale = new Vector3(1,1,1); weapon_.renderer.material = Resources.Load("FBX/item/Materials/Costume_"+_costume+"_"+wColor) as Material;
		go_Weapon = weapon_;
	}
	public override void AnimationUpdate(){
		switch (State) {
		
		// In cart mode, idle and move also play the matching cart animation; the other states
		// leave the cart alone.
		case STATE.idle			:	if(ItemMode == ITEMMODE.cart){go_Cart.transform.GetComponent<Item>().Play("cart_idle01");} DummyAni.Play(ANI.AniList.idle);		break;
		case STATE.move			:	if(ItemMode == ITEMMODE.cart){go_Cart.transform.GetComponent<Item>().Play("cart_move01");} DummyAni.Play(ANI.AniList.move);		break;
		case STATE.attack		:	DummyAni.Play(ANI.AniList.attack);	break;		
		case STATE.collection 	:	DummyAni.Play(ANI.AniList.collection);	break;	
		case STATE.death 		:	DummyAni.Play(ANI.AniList.death);	break;	
		case STATE.dodge		:	DummyAni.Play(ANI.AniList.dodge);	break;
		}
	}
	public void AttackThrowFinish(Vector3 _dir)
	{
		StartCoroutine(IE_AttackThrowFinish(_dir));
	}
	IEnumerator IE_AttackThrowFinish(Vector3 _dir)
	{      
		DummyAni.Attack(AttackType,0);
		// The attack animation plays for 0.2 s before the projectile appears.
		yield return new WaitForSeconds(0.2f);
		
		// Restores the normal weapon material and clears the finish flag and the attack timer.
		go_Weapon.renderer.material = Mtl_Weapon;
		b_Finish = false;
		attackT = 0;
		Vector3 dir_ = Vector3.Normalize(Forward.position - transform.position);
		GameObject throw_ = Instantiate(Resources.Load("PREFAB/throw_pickax" + Costume_Num) , TM_ThrowPoint.position,Quaternion.identity) as GameObject;
		throw_.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
		ThrowWeapon tw_ = throw_.GetComponent<ThrowWeapon>();
		// The projectile heads for the given position at scale 1.5 with the finish material tinted
		// orange, and the effect is parented to it so it travels with it.
		tw_.TargetPos = _dir;
		
		tw_.Weapon.renderer.material = Resources.Load("FBX/Materials/Mtl_Finish") as Material;
		tw_.bFinish = true;
		GameObject fx_ = Instantiate(Resources.Load("FX/fx_Finish_0") , throw_.transform.GetChild(0).position,Quaternion.identity) as GameObject;
		fx_.transform.parent = throw_.transform;
		tw_.Weapon.renderer.material.color = new Color(1.0f , 0.494f , 0);
		
	}
	
	
	public void OnDummyDodge(Vector3 _pos){//Dodge
		// A dodge request that arrives while already dodging is dropped.
		if(bDodge){return;}
		TargetPos = _pos;
		OnDodge();	
	}
	public void SetDummyPos(Vector3 _pos)
	{
		SetTargetPos(_pos);
	}
	public void SetDummyAni(int _ani)
	{
	
	}
	protected override void Attack()
	{
	   
	}
}
