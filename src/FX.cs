/*
 * Spawns particle effects through a singleton that is found or created on first use. It works in
 * two ways: pooled hit effects addressed by LIST through PoolIndex into the FX_MonsterHit pools,
 * and one-off prefabs loaded from Resources/FX and parented under FX_GROUP or FX_HightGroup.
 * Initialize must run before any Play call or any Spawn by FXList, because it fills the name and
 * index tables and creates the pools. Each spawn path drops the request when its group is already
 * crowded rather than queueing it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FX : MonoBehaviour {
	public enum FXList
	{
		hit01,
		death01,
		money01,
		partnerDeath,
		hppotion01,
		mob_DolemHit,
		PlayerHit01,
	}
	
	private struct SpawnInfo
	{
		private FXList name_;
		private Vector3 pos_;
		private Transform parent_;
	}
	
	private static FX instance_;
	/// <summary>
	/// Returns an FX already in the scene if there is one; otherwise adds one to a new GameObject
	/// named 0_Manager.
	/// </summary>
	public static FX Instance
	{
		get {
			if(instance_ == null) {
				instance_ = (FX) FindObjectOfType(typeof(FX));
				if(instance_ == null) {
					GameObject container = new GameObject("0_Manager");
					instance_ = (FX) container.AddComponent(typeof(FX));
				}
			}
			return instance_;
		}
	}
	
	public Transform FX_GROUP;
	public Transform FX_HightGroup;
	
	Dictionary<FXList,string> FxName = new Dictionary<FXList,string>();
	public void Initialize()
	{
		FxName[FXList.hit01] = "Hit01";
		FxName[FXList.money01] = "fx_money1";
		FxName[FXList.death01] = "fx_Death01";
		FxName[FXList.partnerDeath] = "fx_partnerDeath";
		FxName[FXList.hppotion01] = "fx_potion01";
		FxName[FXList.PlayerHit01] = "fx_PlayerHit";
		
		// Each pool slot is one less than its enum value, because LIST.None takes 0.
		PoolIndex[LIST.MobHit01] = 0;
		PoolIndex[LIST.MobHit02] = 1;
		PoolIndex[LIST.MobHit03] = 2;
		PoolIndex[LIST.MobHit04] = 3;
		PoolIndex[LIST.MobHit05] = 4;
		PoolIndex[LIST.MobHit06] = 5;
		PoolIndex[LIST.MobHit07] = 6;
		PoolIndex[LIST.Heal]			= 7;
		PoolIndex[LIST.GhostAttack]	= 8;
		PoolIndex[LIST.PlayerHit01]  = 9;
		
		FX_MonsterHit = new ObjectPool[10];
		for(int i=0 ; i < FX_MonsterHit.Length ; i++){
			FX_MonsterHit[i] = new ObjectPool();
		}
		
		// Slots 9 and 0 both load fx_HitMonster01, so PlayerHit01 and MobHit01 share a prefab but
		// not pooled objects.
		FX_MonsterHit[9].Create("FX/fx_HitMonster01",100,FX_GROUP);
		FX_MonsterHit[0].Create("FX/fx_HitMonster01",80,FX_GROUP);
		FX_MonsterHit[7].Create("FX/fx_potion01",4,FX_GROUP);
		
		int skill1 = csKey.GetSelectSkill(0);
		int skill2 = csKey.GetSelectSkill(1);
		PutSkillFx();
		
		FX_MonsterHit[6].Create("FX/fx_HitMonster07",50,FX_GROUP);
		FX_MonsterHit[8].Create("FX/fx_GroundIce",50,FX_GROUP);

	}
	
	
	/// <summary>
	/// Each of the two skill slots creates the pool for its skill: skill 0 fills slot 1, skill 1
	/// fills slot 2, skill 3 fills slot 3 and skill 5 fills slot 5; any other skill creates none.
	/// DelSkillFx empties these same four slots.
	/// </summary>
	public void PutSkillFx() {
		for (int i = 0; i < 2; i++) {
			switch (csKey.GetSelectSkill(i)) {
			case 0: FX_MonsterHit[1].Create("FX/fx_HitMonster02", 50, FX_GROUP); break;
			case 1: FX_MonsterHit[2].Create("FX/fx_HitMonster03", 40, FX_GROUP); break;
			case 3: FX_MonsterHit[3].Create("FX/fx_HitMonster04", 50, FX_GROUP); break;
			case 5: FX_MonsterHit[5].Create("FX/fx_HitMonster05", 50, FX_GROUP); break;
			}
		}
	}

	public void DelSkillFx() {
		FX_MonsterHit[1].DelAll();
		FX_MonsterHit[2].DelAll();
		FX_MonsterHit[3].DelAll();
		FX_MonsterHit[5].DelAll();

	}

	ObjectPool[] FX_MonsterHit; 
	void Awake()
	{
	}
	
	public void DestroyAll(){
		// Destroy takes effect at the end of the frame, so childCount and the child indices stay
		// stable during this loop.
		for(int i =0 ; i < FX_GROUP.childCount ; i++ ){Destroy(FX_GROUP.GetChild(i).gameObject);}
	}
	
	/// <summary>
	/// Adds one object per delay and recurses _loop more times: _loop 2 with a delay of 1 adds
	/// three objects, at 1, 2 and 3 seconds.
	/// </summary>
	IEnumerator IE_ObjectPool_Create(float deley , ObjectPool _objectPool  , string _name , int _loop , Transform _parent){
		yield return new WaitForSeconds(deley);
		_objectPool.Create(_name,1,_parent);
		if(_loop>0){	StartCoroutine(IE_ObjectPool_Create(deley , _objectPool , _name ,_loop-1 , _parent));}
	}
	
	void Update () {	
	}
	void isPlay()
	{
		if(PlayFxList.Count <= 0){return;}
		
	}
	
	public enum LIST {
		None			,
		MobHit01		,
		MobHit02		,
		MobHit03		,
		MobHit04		,
		MobHit05		,
		MobHit06		,
		MobHit07		,
		Heal			,
		GhostAttack		,
		PlayerHit01		,
	}
	Dictionary<LIST,int> PoolIndex = new Dictionary<LIST, int>();
	
	List<SpawnInfo> PlayFxList = new List<SpawnInfo>();
	public void Play(Vector3 _pos,LIST _List){//make
		if(_List == LIST.None){return;}
		// Skipped when more than 40 FX-tagged objects exist; a null from Spawn is also ignored.
		if(GameObject.FindGameObjectsWithTag("FX").Length > 40){return;}
		GameObject Go = FX_MonsterHit[PoolIndex[_List]].Spawn(_pos);
		if(Go == null){return;}
		Go.GetComponent<ParticleSystem>().Play();
	}
	public void Play(Vector3 _pos,LIST _List,Transform _parent){//make
		if(_List == LIST.None){return;}
		if(GameObject.FindGameObjectsWithTag("FX").Length > 40){return;}
		GameObject Go = FX_MonsterHit[PoolIndex[_List]].Spawn(_pos);
		if(Go == null){return;}
		Go.GetComponent<ParticleSystem>().Play();
		FollowObject Fo = Go.GetComponent<FollowObject>();
		// An object with FollowObject tracks the parent by reference instead of being reparented.
		if(Fo != null){Fo.TM_FollowTarget = _parent;}else{Go.transform.parent = _parent;}
	}
	
	public void Spawn(Vector3 _pos,FXList _fx)
	{
		// PlayerHit01 bypasses the FX_GROUP cap; any other effect is dropped once the group has
		// five or more children.
		if(_fx != FXList.PlayerHit01){
			if(FX_GROUP.childCount > 4){return;}
		}
		GameObject go = Instantiate(Resources.Load("FX/"+FxName[_fx]) ,_pos, Quaternion.identity) as GameObject;
		go.transform.parent = FX_GROUP;
	}
	
	public void Spawn(Vector3 _pos,string _fx)
	{
		if(FX_GROUP.childCount > 4){return;}
		GameObject go = Instantiate(Resources.Load("FX/"+_fx) ,_pos, Quaternion.identity) as GameObject;
		go.transform.parent = FX_GROUP;
	}
	
	public void Spawn(Vector3 _pos,string _fx,Quaternion _rot)
	{
		if(FX_GROUP.childCount > 4){return;}
		GameObject go = Instantiate(Resources.Load("FX/"+_fx) ,_pos, _rot) as GameObject;
		go.transform.parent = FX_GROUP;
	}
	
	public void SpawnParent(Vector3 _pos,string _fx,Transform _parent)
	{
		if(FX_GROUP.childCount > 4){return;}
		GameObject Go = Instantiate(Resources.Load("FX/" + _fx) ,_pos, Quaternion.identity) as GameObject;
		FollowObject Fo = Go.GetComponent<FollowObject>();
		// When FollowObject is present the effect is not placed under FX_GROUP, so it does not
		// count toward that cap.
		if(Fo != null){Fo.TM_FollowTarget = _parent;}else{Go.transform.parent = _parent; }
	}
	
	public void DeleySpawn(Vector3 _pos,string _fx ,float deley)
	{
		StartCoroutine(IE_DeleySpawn( _pos , _fx  ,  deley));
	}
	IEnumerator IE_DeleySpawn(Vector3 _pos,string _fx ,float deley)
	{
		// There is no cap check here: the delayed effect is created under FX_GROUP without one.
		yield return new WaitForSeconds(deley);
		
		GameObject fx_ = Instantiate(Resources.Load("FX/" + _fx) ,_pos, Quaternion.identity) as GameObject;
		fx_.transform.parent = FX_GROUP;
	}
	
	
	
	public void Hight_Spawn(Vector3 _pos,string _fx)
	{
		// The high group has its own larger cap: spawns stop at eleven or more children.
		if(FX_HightGroup.childCount > 10){return;}
		GameObject go = Instantiate(Resources.Load("FX/"+_fx) ,_pos, Quaternion.identity) as GameObject;
		go.transform.parent = FX_HightGroup;
	}
	
	public void Hight_Spawn(Vector3 _pos,string _fx ,Quaternion _rot)
	{
		if(FX_HightGroup.childCount > 10){return;}
		GameObject go = Instantiate(Resources.Load("FX/"+_fx) ,_pos, _rot) as GameObject;
		go.transform.parent = FX_HightGroup;
	}
}
