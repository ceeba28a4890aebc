/*
 * Drives a dropped pickup that hops along a sine arc while sliding to a random nearby ground
 * point, spins, and is clamped to the manager's ground bounds. Its collider switches on after 0.4
 * s and its pickup eligibility after 0.3 s. Once eligible, On() applies the effect by type. Money
 * and cash then fly to the bag UI in GoBag and are credited. Money is pooled through SetActive, so
 * OnEnable runs Reset again, and coins lying close together merge into one larger coin whose scale
 * sets its payout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Item : MonoBehaviour
{
	float jumpEndTime = 0.5f;
	float moveEndTime = 0.6f;
	float jumpY = 1;
	float t;
	float rot_t;
	float moveT;
	bool bSize;
	bool bPlay = true;
	bool bMove = true;
	bool bJump = true;
	bool bRotate = true;
	bool bCollBox = true;

	public bool Rotate;
	public Vector3 Rotation;
	
	public float DropPointMul = 1;
	Vector3 movePoint;
	Vector3 StartPos;
	
	public Animation Ani;
	bool bGoBag;
	Vector3 GoBagStartPos;
	float GoBagT;
	public enum TYPE
	{
		none,
		money,
		magnet,
		hp_potion,
		sp_potion,
		rarebox,
		cart,
		partner,
		maxpotion,
		card,
		cash,
		puggbox,
	}
	
	public TYPE Type = TYPE.money;
	
	public bool bTuto = false;

	void Awake()
	{

	}
	
	// Use this for initialization
	void Start ()
	{
		// Random.Range with int arguments excludes the upper bound, so each line adds 0 to 0.4 in
		// steps of 0.1.
		jumpEndTime += Random.Range(0, 5) * 0.1f;
		jumpY += Random.Range(0, 5) * 0.1f;
		Reset();
	}

	public bool GetGoBag()
	{
		return bGoBag;
	}
	
	void OnEnable() 
	{
		// Only money is reused through SetActive, so only money is reinitialised here; Start
		// covers the first spawn.
		if(Type == TYPE.money)
			Reset();
	}

	void OnDisable()
	{
		if(Type == TYPE.cart && Ngui.Instance.ui_CartIn.gameObject.activeSelf)
			Ngui.Instance.ui_CartInHide();
	}
	
	public void Reset()
	{
		bPlay = true;
		bMove = true;
		bJump = true;
		bRotate = true;
		bCollBox = true;
		
		bGoBag = false;
		t = 0;
		moveT = 0;
		GoBagT = 0;
		rot_t = Time.time;

		if(Manager.Instance.GameMode == Manager.GAMEMODE.Clear)
		{
			DropPointMul = Random.Range(1.5f, 3.5f);
		}
		else
		{
			DropPointMul = 1;
		}

		transform.localScale = Vector3.one;
		Vector3 dir = Vector3.Normalize(new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f)));
		
		switch(Type)
		{
		case TYPE.money:
			Combine_Money();
			break;
			
		case TYPE.cart:
		case TYPE.maxpotion:
			bSize = true;
			dir *= 2;
			jumpY *= 2;
			// The collider is raised to a height of 10 here, and CollBox moves the cart's collider
			// back to 0.5 once the pickup delay ends.
			transform.GetComponent<BoxCollider>().center = new Vector3(0, 10, 0);
			break;

		case TYPE.partner:
			bSize = true;
			jumpY *= 2;
			dir *= 2;
			break;
		}
		
		GetComponent<BoxCollider>().enabled = false;
		// The target keeps the spawn x and z, drops y to 0, and is offset by dir scaled by
		// DropPointMul; dir is doubled for the larger types.
		movePoint = new Vector3(transform.position.x, 0, transform.position.z) + dir * DropPointMul;
		
		StartPos = transform.position;

		// StartCoroutine needs an active object, and the 0.4 s delay keeps the collider off during
		// the first part of the hop.
		if(gameObject.activeSelf)
			StartCoroutine(IE_EnableCollBox(0.4f));
	}

	void HideTime()
	{
		if(Type == TYPE.money && !bTuto)
		{
			// Money left on the ground for more than 5 s disappears, unless it is already flying
			// to the bag or the item is a tutorial item.
			if(t > 5.0f && !bGoBag)
			{
				gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Searches descendants depth-first for a name containing _name. _find is passed by value, so
	/// it only ends the loop of the call that set it.
	/// </summary>
	void FindChild_Name(GameObject _go, ref GameObject _TargetGo, string _name, bool _find)
	{
		for(int i=0; i<_go.transform.childCount; i++)
		{
			if(_find) return;
			
			if(_go.transform.GetChild(i).name.IndexOf(_name) != -1)
			{
				_TargetGo = _go.transform.GetChild(i).gameObject;
				_find = true;
			}
			else
			{
				FindChild_Name(_go.transform.GetChild(i).gameObject, ref _TargetGo, _name, false);
			}
		}
	}
	
	IEnumerator IE_EnableCollBox(float deley)
	{
		yield return new WaitForSeconds(deley);
		
		if(gameObject.activeSelf)
			GetComponent<BoxCollider>().enabled = true;
	}

	void Combine_Money()
	{
		if(Type != TYPE.money) return;
		
		// Assumes every ITEM-tagged object carries an Item component.
		foreach(GameObject g in GameObject.FindGameObjectsWithTag("ITEM"))
		{
			if(g == gameObject) continue;
			
			if(g.GetComponent<Item>().Type == TYPE.money)
			{
				float dis = Vector3.Distance(transform.position, g.transform.position);
				if(dis < 0.5f)
				{
					if(g.transform.localScale.x > 2.5f) continue;	
					// The merged scale is the larger of the two plus 0.5, capped at 2.5. A 1.0
					// coin that absorbs a 1.5 coin becomes 2.0 and moves to the absorbed coin's
					// spot.
					if(g.transform.localScale.x > transform.localScale.x)
					{
						transform.localScale = g.transform.localScale + new Vector3(0.5f, 0.5f, 0.5f);
					}
					else
					{
						transform.localScale += new Vector3(0.5f, 0.5f, 0.5f);
					}
					
					if(transform.localScale.x > 2.5f)
					{
						transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
					}
					
					transform.position = g.transform.position;
					g.SetActive(false);
				}
			}
		}
	}

	
	// Update is called once per frame
	void Update () 
	{
		if(Time.timeScale == 0) return;
		if(! gameObject.activeSelf) return;
		
		t += Time.deltaTime;
		
		CollBox();
		Size();
		jump();
		move();
		rotate();
		GoBag();
		GroundLimit();
		HideTime();
	}
	

	void GroundLimit()
	{		
		float _x = transform.position.x;
		float _z = transform.position.z;

		// GroundMin and GroundMax are read as 2D bounds whose y holds the z limits.
		if(_x > Manager.Instance.GroundMax.x)_x = Manager.Instance.GroundMax.x;
		if(_x < Manager.Instance.GroundMin.x)_x = Manager.Instance.GroundMin.x;
		if(_z > Manager.Instance.GroundMax.y)_z = Manager.Instance.GroundMax.y;
		if(_z < Manager.Instance.GroundMin.y)_z = Manager.Instance.GroundMin.y;

		transform.position = new Vector3(_x, transform.position.y, _z);
	}
	
	public void CollBox()
	{
		// Until this flag clears, On() ignores the pickup and returns TYPE.none.
		if(! bCollBox) return;
		
		float CollTime = 0.3f;
		if(Type == TYPE.partner) CollTime = 1.1f;
		
		if(t > CollTime)
		{
			bCollBox = false;
			
			switch(Type)
			{
			case TYPE.cart:
				transform.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0.0f);
				break;
				
			case TYPE.maxpotion:
				// Disabling this component stops its Update, so the item stays put; a partner is
				// then handed to its Partner state.
				transform.GetComponent<Item>().enabled = false;
				transform.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0.0f);
				break;
				
			case TYPE.partner:
				transform.GetComponent<Item>().enabled = false;
				transform.GetComponent<Partner>().State = Partner.STATE.idle;
				break;
			}
		}
	}
	
	public void Play(string name)
	{
		Ani.Play(name);
	}
	
	void Size()
	{
		if(! bSize) return;
		
		// Grows from 0.1 to full size over the first 0.5 s, and the flag drops after 1 s.
		transform.localScale = Vector3.Lerp(new Vector3(0.1f, 0.1f, 0.1f), new Vector3(1, 1, 1), t * 2);
		if(t > 1) bSize = false;
	}
	
	public TYPE On()
	{
		if(bCollBox) return TYPE.none; 
		
		switch(Type)
		{
		case TYPE.money:
			csSound.Instance.Play(csSound.TYPE.sndMoney);
			// Starts the flight that GoBag handles and turns off the DestroyTime component.
			bGoBag = true;
			GoBagStartPos = transform.position;
			FX.Instance.Spawn(transform.position, FX.FXList.money01);
			GetComponent<DestroyTime>().enabled = false;
			break;
			
		case TYPE.magnet:
			// Destroy takes effect after the frame, so the effect can still spawn at this
			// position.
			Destroy(gameObject);
			FX.Instance.Spawn(transform.position, FX.FXList.money01);
			break;
			
		case TYPE.hp_potion:
			
			Destroy(gameObject);
			FX.Instance.Spawn(transform.position, FX.FXList.hppotion01);
			break;
			
		case TYPE.sp_potion:
			break;

		case TYPE.rarebox:
			RareItem();
			Destroy(gameObject);
			FX.Instance.Spawn(transform.position, FX.FXList.money01);
			break;

		case TYPE.cart:
			// These types only lift the collider to 10 here and are not destroyed.
			transform.GetComponent<BoxCollider>().center = new Vector3(0, 10, 0);
			break;
			
		case TYPE.maxpotion:
			transform.GetComponent<BoxCollider>().center = new Vector3(0, 10, 0);
			break;
			
		case TYPE.partner:
			transform.GetComponent<BoxCollider>().center = new Vector3(0, 10, 0);
			break;

		case TYPE.card:
			// 카드처리 
			CardItem();
			Destroy(gameObject);
			FX.Instance.Spawn(transform.position, FX.FXList.money01);
			break;

		case TYPE.cash:
			csSound.Instance.Play(csSound.TYPE.sndMoney);
			bGoBag = true;
			GoBagStartPos = transform.position;
			FX.Instance.Spawn(transform.position, FX.FXList.money01);
			GetComponent<DestroyTime>().enabled = false;
			break;

		case TYPE.puggbox:
			Destroy(gameObject);
			FX.Instance.Spawn(transform.position, FX.FXList.money01);
			break;
		}
			
		return Type;
	}

	void CardItem()
	{
		string _name = "b";
		// Integer Random.Range(0, 1) always returns 0, so _no is always "0" and the loop adds one
		// card, for example "pu0_0".
		string _no = Random.Range(0, 1).ToString();

		int _r = Random.Range(0, 1000);

		// Out of 1000 rolls, 10 give "do", 10 give "go", 10 give "de" and the remaining 970 give
		// "pu".
		if(_r < 10) _name = "do";
		else if(_r < 20) _name = "go";
		else if(_r < 30) _name = "de";
		else _name = "pu";

		for(int i = 0; i < 1; i++)
		{
			csKey.AddCard(_name + "0_" + _no);
		}
	}
	void RareItem()
	{
		int _startRank = 4;
		int _endRank   = 0;

		// The rank starts at the larger of 4 and the current group. For example, group 9 with an
		// up-block of 3 gives 6 with end rank 1; anything above 7 is capped.
		_startRank = _startRank > Manager.Instance.nCurrentGroup ? _startRank : Manager.Instance.nCurrentGroup;
		
		if(_startRank > Manager.Instance.GetMonsterUpBlock())
		{
			_startRank = _startRank - Manager.Instance.GetMonsterUpBlock();
			_endRank = 1;
		}

		if(_startRank > 7) 
			_startRank = 7;

		// If AddBagItem returns false, a new rare box is dropped at this spot instead.
		if(!csKey.AddBagItem(csKey.GetDropRareItemCode(0, _startRank, _endRank), true)) 
			Instantiate(Resources.Load("PREFAB/item_rareBox"), transform.position, Quaternion.identity);
	}
	
	void GoBag()
	{
		if(! bGoBag) return;
		
		if(Type != TYPE.money && Type != TYPE.cash) return;
		// The factor of 3 makes the flight to the bag take about a third of a second.
		GoBagT += Time.deltaTime * 3;
		
		int _count = 1;

		transform.position = Vector3.Lerp(GoBagStartPos, Manager.Instance.ui_Bag.transform.position, GoBagT);
		transform.Rotate(new Vector3(0, 10, 0));
		
		if(GoBagT > 1)
		{
			if(Type == TYPE.money)
			{
				// Money is credited only in these modes, but the bag animation and money UI below
				// update in every mode.
				if(Manager.Instance.GameMode == Manager.GAMEMODE.Play || Manager.Instance.GameMode == Manager.GAMEMODE.Clear || Manager.Instance.GameMode == Manager.GAMEMODE.TutorialPlay)
				{
					if(transform.localScale.x > 1.1f)
					{
						// Each 0.5 of merged scale counts as one coin, so scale 2.5 gives 4 and
						// 1.5 gives 2. The money paid is (1 + group) times that count, and at
						// least 1.
						_count = (int)((transform.localScale.x - 1f) / 0.5f) + 1;
						
						int _money = (1 + Manager.Instance.nCurrentGroup) * _count;
						
						if(_money <= 0) _money = 1;
						
						Manager.Instance.StageMoney += _money;

						// The loop adds count − 1 mission keys and the line after the branch adds
						// the last one, so each merged coin counts once.
						for(int i=1; i<_count; i++)
							Manager.Instance.AddKey_StageMission("Money");
					}
					else 
					{
						int _money =  1 + Manager.Instance.nCurrentGroup;
						
						if(_money <= 0) _money = 1;
						
						Manager.Instance.StageMoney += _money;
					}

					Manager.Instance.AddKey_StageMission("Money");
				}
			}
			else
			{
				Manager.Instance.StageCash ++ ;
			}
			
			Manager.Instance.ui_Bag_ItemEat(_count);
			
			Ngui.Instance.ui_Money();
			
			if(Type == TYPE.money)
				gameObject.SetActive(false);
			else 
				Destroy(gameObject);
		}
	}
	
	void move()
	{
		if(! bMove) return;
		
		// The horizontal slide ends at t ≈ 0.83 s, when t × 1.2 reaches 1; only then do coins try
		// to merge.
		Vector3 _p = Vector3.Lerp(StartPos, movePoint, t * 1.2f);
		transform.position = new Vector3(_p.x, transform.position.y, _p.z);
		
		if(t * 1.2f > 1)
		{
			bMove = false;
			
			Combine_Money();
		}
	}
	
	void rotate()
	{
		if(Time.time - rot_t < 0.04f) return;
		
		if(bRotate)
		{			
			rot_t = Time.time;
			
			float _t = t * 0.8f;
			float _degree = Mathf.Lerp(10, 0, _t);

			// Money, cash and puggbox spin 10 degrees per step for as long as they exist. Other
			// types slow from 10 to 0 over 1.25 s and then stop.
			if(Type == TYPE.money || Type == TYPE.cash || Type == TYPE.puggbox)
			{
				transform.Rotate(new Vector3(0, 10, 0));
			}
			else
			{
				transform.Rotate(new Vector3(0, _degree, 0));
				
				if(_t > 1)
				{
					bRotate = false;
				}
			}
		}
	}
	
	void jump()
	{
		if(! bJump) return;
		
		// Maps t onto 0–180 over jumpEndTime, so the height is sin(π·t/jumpEndTime)·jumpY. With
		// jumpEndTime 0.5, t = 0.25 reaches the full jumpY peak.
		float _t = t * (180 / jumpEndTime);
		float _y = Mathf.Sin(Mathf.PI * (_t / 180));
		if(_y <= 0) _y = 0;
		
		if(t < jumpEndTime)
		{
			transform.position = new Vector3(transform.position.x, _y * jumpY, transform.position.z);
		}
		else
		{
			// After landing, money and cash within 5 units of a player in magnet mode are
			// collected. Otherwise bJump stays true and this check repeats every frame.
			if(Player.Instance.ItemMode == Player.ITEMMODE.magnet)
			{
				if(Type == TYPE.cash || Type == TYPE.money)
				{
					if(Vector3.Distance(transform.position, Player.Instance.transform.position) < 5)
					{
						On(); 
						bJump = false;
						
						if(Type == TYPE.cart)
							transform.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0.0f);
					}
				}
			}
			
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		}
	}
}
