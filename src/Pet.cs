/*
 * A companion that follows the player or, if angry, chases and attacks the nearest monster inside
 * the ground bounds. In the pet menu it only plays the move clip, and in the lobby it wanders
 * between random points. Elsewhere it runs a periodic heal skill, the attack timers and a click
 * squash effect, and isMove handles movement both in the lobby and in play. Knight hits are
 * scheduled with frame timers (OnDeleyAttack, isDeleyAttack), while archer throws use a coroutine.
 */
using UnityEngine;
using System.Collections;

public class Pet : MonoBehaviour
{
		public STATE State;
		public enum STATE
		{
				idle,
				move,
				attack,
				PetMenu
		}

		public TYPE Type;
		public enum TYPE
		{
				gentle,
				angry
		}

		public ATTACKTYPE AttackType;
		public enum ATTACKTYPE
		{
				knight,
				archer,
				spear
		}

		public GameObject AniObj;
		public GameObject Throw;
		public Transform TM_ThrowPoint;
		public Transform TM_AttackPoint;

		public float TargetingDist = 4f;
		public float AttackDist = 1f;
		public float AttackArea = 0.5f;
		public float AttackDeley = 1f;
		public float HitTime = 1f;

		public int Power = 1;
		public float RunSpeed = 0;
		public float AttackRunSpeed = 0;
		/// <summary>
		/// Every Skill_Deley seconds of play, isSkillTime spawns an effect and heals the player by
		/// HealValue.
		/// </summary>
		private float Skill_Deley = 30f;

		private float Dist;
		private GameObject TargetMob;

		public Transform TM_Helmat;

		private float Skill_t = 0f;
		private bool bJump = false;
		private float jumpT = 0f;
		private float jumpEndTime = 0.5f;
		private float jumpY = 0.5f;
		/// <summary>
		/// OrgSize is the uniform scale recorded at Start, and the click squash offsets from it.
		/// </summary>
		private float OrgSize = 0f;
		private bool b_ClickScale = false;
		private bool b_ClickPlayEnd = false;
		private float ClickScaleT = 0f;
		private float ClickScaleEndTime = 0f;
		private float ClickScaleSize = 0.3f;
		private float ClickScaleValue = 0f;
		private Vector3 TargetPos;
		private bool bAutoMove = false;
		private int HealValue = 10;

		void Start ()
		{
				GameObject ob = Instantiate (Resources.Load ("PREFAB/Weapon/item_helmet" + Player.Instance.Costume_Num), TM_Helmat.position, Quaternion.identity) as GameObject;
				ob.transform.parent = TM_Helmat;
				ob.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
				ob.transform.localRotation = new Quaternion (0f, 0f, 0f, 1f);
				ob.transform.localScale = new Vector3 (1f, 1f, 1f);
				ob.renderer.material = Resources.Load ("FBX/item/Materials/Costume_" + Player.Instance.Costume_Num + "_" + Player.Instance.Costume_Color_A) as Material;

				OrgSize = transform.localScale.x;
		}

		public void PutHealValue()
		{
				// For example, hightLevel 7 gives 10 + (int)3.5 = 13.
				HealValue = 10+(int)(Manager.Instance.hightLevel*0.5f);
		}

		public void OnClickScale (float _endTime, bool _playEnd, float _size)
		{
				if (b_ClickScale)
						ClickScaleEndTime = ClickScaleEndTime * 0.5f;

				// Calling this while a squash is running restarts it with the new size and end
				// time.
				b_ClickScale = true;
				ClickScaleSize = _size;
				ClickScaleEndTime = _endTime;
				b_ClickPlayEnd = _playEnd;
				ClickScaleT = 0f;
		}

		void isClickScale ()
		{
				if (b_ClickScale) {
						// ClickScaleT grows by 5 per second. In the first half of the end time the
						// offset rises to ClickScaleSize, reaching it at a third of a unit, then
						// falls to 0 by the end time. x and z grow by the offset while y shrinks
						// by twice it.
						ClickScaleT += Time.deltaTime * 5;

						float v = 0f;

						if (ClickScaleT < ClickScaleEndTime * 0.5f) {
								v = Mathf.Lerp (0, ClickScaleSize, ClickScaleT * 3f);
						} else if (ClickScaleT < ClickScaleEndTime) {
								v = Mathf.Lerp (ClickScaleSize, 0, (ClickScaleT - ClickScaleEndTime * 0.5f) * 2f);
						}

						if (ClickScaleT > ClickScaleEndTime) {
								b_ClickScale = false;
								ClickScaleT = 0f;
								ClickScaleValue = 0f;
								v = 0f;

								// A first squash chains one smaller follow-up at 40% of its size
								// (for example 0.3 then 0.12). The follow-up is marked as the
								// last, so the chain stops there.
								if (!b_ClickPlayEnd)
										OnClickScale (ClickScaleEndTime, true, ClickScaleSize * 0.4f);
						}

						transform.localScale = new Vector3 (OrgSize + v, OrgSize - v * 2f, OrgSize + v);

				}	

		}

		void Update ()
		{
				if (State == STATE.PetMenu) {
						Ani ("move01");
						return;
				}
		
				if (Manager.Instance.GameMode == Manager.GAMEMODE.Lobby)
						MoveTagetPos ();
				else {
						isSkillTime ();
						isDeleyAttack ();
						isClickScale ();
						// Skill_t is advanced only outside the lobby and after isSkillTime has
						// checked it, so the heal timer pauses in the lobby.
						Skill_t += Time.deltaTime;
				}
				
				isMove ();
		}

		void MoveTagetPos ()
		{
				// A new random point is chosen only after isMove clears bAutoMove on arriving
				// within 1 unit. GroundMin and GroundMax hold x in .x and z in .y. Picking a point
				// also puts the player into its move state and animation.
				if (bAutoMove)
						return; 
		
				float x = Random.Range (Manager.Instance.GroundMin.x, Manager.Instance.GroundMax.x);
				float z = Random.Range (Manager.Instance.GroundMin.y, Manager.Instance.GroundMax.y);

				TargetPos = new Vector3 (x, 0, z);

				bAutoMove = true;

				Player.Instance.State = Player.STATE.move;
				Player.Instance.AnimationUpdate ();
		}

		void isSkillTime ()
		{
				if (Skill_t >= Skill_Deley) {
						Instantiate (Resources.Load ("FX/fx_PetSkill"), transform.position, Quaternion.identity);
						Skill_t = 0;
						Player.Instance.ItemMode_Potion (HealValue);
				}
		}

		public bool Targeting ()
		{
				if (TargetMob != null) {
						// Targets that are inactive, out of range or out of HP are dropped before
						// a new search.
						if(!TargetMob.activeSelf) TargetMob=null;
						if (TargetMob != null && Vector3.Distance (TargetMob.transform.position, transform.position) > TargetingDist)
								TargetMob = null;
						if (TargetMob != null)
								if (TargetMob.GetComponent<Monster> ().GetHp () <= 0)
										TargetMob = null;
				}
				GameObject target = null;
				float MinDist = 100f;
				GameObject[] Mobs = GameObject.FindGameObjectsWithTag ("MOB");
				foreach (GameObject _m in Mobs) {
						// Only monsters strictly inside the ground rectangle are candidates. As
						// with the partner, a search only fills an empty target slot and ignores
						// anything 100 or more away.
						if (_m.transform.position.x > Manager.Instance.GroundMin.x)
								if (_m.transform.position.x < Manager.Instance.GroundMax.x)
										if (_m.transform.position.z > Manager.Instance.GroundMin.y)
												if (_m.transform.position.z < Manager.Instance.GroundMax.y) {
														float Dist = Vector3.Distance (_m.transform.position, transform.position);
														if (Dist < TargetingDist && TargetMob == null && Dist < MinDist) {
																MinDist = Dist;
																target = _m;
														}
												}
            	}
				
				if (target != null)
						TargetMob = target;
				
				if (TargetMob != null) {
						return true;
				} else {
						State = STATE.idle;
						return false;
				}
		}

		void isMove ()
		{
				if (State == STATE.attack)
						return;
				
				Vector3 vMy = new Vector3 (transform.position.x, 0, transform.position.z);
				Vector3 vTarget = Vector3.zero;

				if (Manager.Instance.GameMode != Manager.GAMEMODE.Lobby) {
						if (Type == TYPE.gentle)
								vTarget = new Vector3 (Player.Instance.transform.position.x, 0, Player.Instance.transform.position.z);
						else if (Type == TYPE.angry) {
								if (Targeting ())
										vTarget = TargetMob.transform.position;
								else
										vTarget = new Vector3 (Player.Instance.transform.position.x, 0, Player.Instance.transform.position.z);
						}
				} else {
						vTarget = TargetPos;
				}

				Dist = Vector3.Distance (vMy, vTarget);

				Quaternion rot = Quaternion.LookRotation (vTarget - transform.position, new Vector3 (0, 1, 0));
				transform.rotation = Quaternion.Slerp (transform.rotation, rot, Time.deltaTime * 10f);

				if (Manager.Instance.GameMode == Manager.GAMEMODE.Lobby) {
                        if (Dist < 1f)
                        {
                    			bAutoMove = false;
						}else{
								State = STATE.move;
								AnimationUpdate ();
								transform.Translate (0, 0, RunSpeed * Time.deltaTime);
						}
				} else {
						if (Type == TYPE.gentle) {
								if (Dist < 1f) {
										if (State == STATE.move) {
												State = STATE.idle;
												AnimationUpdate ();
										}
								} else {
										State = STATE.move;
										AnimationUpdate ();
										transform.Translate (0, 0, RunSpeed * Time.deltaTime);
								}
						} else if (Type == TYPE.angry) {
								if (TargetMob != null) {
										// Within AttackDist the angry pet tries Attack every
										// frame, and Attack itself waits for the cooldown.
										// Otherwise it closes in at AttackRunSpeed.
										if (Dist < AttackDist) {
												Attack ();
										} else {
												State = STATE.move;
												AnimationUpdate ();
												transform.Translate (0, 0, AttackRunSpeed * Time.deltaTime);
										}
								} else {
										if (Dist < 1f) {
												State = STATE.idle;
												AnimationUpdate ();
										} else {
												State = STATE.move;
												AnimationUpdate ();
												transform.Translate (0, 0, RunSpeed * Time.deltaTime);
										}
								} 
						}
				}
		}

		//-----------------------------------------------------------------------------------

		private float attackT = 0f;

		void Attack ()
		{
				// attackT is advanced only by isDeleyAttack, which Update skips in the lobby, so
				// no cooldown passes there.
				if (AttackDist < Dist)
						return;

				if (attackT < AttackDeley)
						return;

				if (TargetMob != null)
						if (TargetMob.GetComponent<Monster> ().GetHp () <= 0) {
								TargetMob = null;
								return;
						}

				AniObj.animation.Stop ();
				Ani ("attack01");
				attackT = 0f;

				State = STATE.attack;

				if (AttackType == ATTACKTYPE.knight)
						OnDeleyAttack (HitTime);
				else if (AttackType == ATTACKTYPE.archer) {
						// The throw aims at the target's position captured now, so later target
						// movement does not change it. With no live target it aims at the player's
						// position.
						if (TargetMob != null && TargetMob.GetComponent<Monster> ().GetHp () > 0)
								StartCoroutine (IE_AttackThrow (HitTime, TargetMob.transform.position));
						else
								StartCoroutine (IE_AttackThrow (HitTime, Player.Instance.gameObject.transform.position));
				}
		}


		IEnumerator IE_AttackThrow (float deley, Vector3 _targetpos)
		{
				yield return new WaitForSeconds (deley);

				GameObject throw_ = Instantiate (Throw, TM_ThrowPoint.position, Quaternion.identity) as GameObject;
				throw_.GetComponent<ThrowWeapon> ().TargetPos = _targetpos;
				throw_.GetComponent<ThrowWeapon> ().Power = Power;
		}

		void Knight_Attack ()
		{
				// Only an angry knight deals damage. Every active MOB with HP left whose centre is
				// within AttackArea of TM_AttackPoint takes Power, with no delay and no source
				// object.
				if (Type == TYPE.angry)
						if (ATTACKTYPE.knight == AttackType)
								foreach (GameObject Mob in GameObject.FindGameObjectsWithTag("MOB")) {
										if (AttackArea > Vector3.Distance (TM_AttackPoint.position, Mob.transform.position))
												if (Mob != null)
														if (Mob.activeSelf) {
																if (Mob.GetComponent<Monster> ().GetHp () > 0) {
																		Mob.GetComponent<Monster> ().Damage (Power, 0f, null, 0);
																}
														}
                    }
		}

		//-----------------------------------------------------------------------------------
		bool bAtk_On = false;
		/// <summary>
		/// bAtk_On marks a pending knight hit, and Atk_deley counts up to Atk_Hit, the HitTime
		/// given to OnDeleyAttack.
		/// </summary>
		float Atk_deley = 0f;
		float Atk_Hit = 0f;

		void OnDeleyAttack (float _hit)
		{
				bAtk_On = true;
				Atk_Hit = _hit;
				Atk_deley = 0f;
		}

		void isDeleyAttack ()
		{
				attackT += Time.deltaTime;
				// Once the cooldown has passed, the state is reset to idle every frame, which
				// releases isMove from the attack state.
				if (AttackDeley < attackT)
						State = STATE.idle;
		
				if (!bAtk_On)
						return;
		
				Atk_deley += Time.deltaTime;
		
				if (Atk_Hit < Atk_deley) {
						switch (AttackType) {
						case ATTACKTYPE.knight:
								{
										Knight_Attack ();
										break;
								}
						}
						// The pending flag is cleared once the hit time passes, whatever the
						// attack type.
						bAtk_On = false;
				}
		}

		//-----------------------------------------------------------------------------
		void Ani (string name)
		{
				AniObj.animation.Play (name);
		}

		void AnimationUpdate ()
		{
				// Only idle and move map to clips. Unlike the partner's Ani, this Ani applies no
				// animation speed.
				switch (State) {
				case STATE.idle:
						{
								Ani ("idle01");
								break;
						}
					
				case STATE.move:
						{
								Ani ("move01");
								break;
						}
				}	
		}
}
