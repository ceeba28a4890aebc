/*
 * A computer-controlled ally that targets the nearest "MOB"-tagged monster in range, walks toward
 * it or back to the player, and attacks in melee or with a thrown projectile. Update runs
 * Targeting and Attack first, then stun recovery, the optional life timer, movement and the hit
 * hop. Damage lowers HP at once, but the hit effect and the stun or death outcome come later in a
 * coroutine. Dist is written by isMove and read by Attack, so Attack sees the previous frame's
 * value.
 */
using UnityEngine;
using System.Collections;

public class Partner : MonoBehaviour
{
		public STATE State;
		public enum STATE
		{
				stop,
				idle,
				move,
				attack,
				death,
				stun
		}

		public ATTACKTYPE AttackType;
		public enum ATTACKTYPE
		{
				knight,
				archer
		}

		public DEATH DeathType;
		public enum DEATH
		{
				time,
				hp
		}


		/// <summary>
		/// stunT counts time spent stunned. After StunTime (5 s) the partner returns to idle with
		/// full HP.
		/// </summary>
		private float stunT = 0f;
		public float HitTime = 1f;
		public int HP;
		public int currnetHp = 2;
		public int Power;
		public float attackDeley = 1f;
		public float AttackDist = 0.5f;
		public float TargetingArea = 1f;
		public float AttackArea = 1f;
		public Vector2 MobSize = new Vector2 (1f, 1f);
		public float WalkSpeed = 1f;
		public float RunSpeed = 1f;
		public float AnimationSpeed = 1f;
		public float DamageMoveValue = 0.1f;
		public float deathTime = 10f;

		public GameObject AniObj;
		public Transform Forward;

		public GameObject TargetMob;
	public Transform tm_AttackPoint;

		bool b_damaegMove = false;
		private float damageMoveT = 0f;
		private float Dist = 10f;
		private float StunTime = 5f;

		/// <summary>
		/// Starting at 1 with the default attackDeley of 1 allows an attack as soon as a target is
		/// within reach.
		/// </summary>
		private float attackT = 1f;

		void Start ()
		{
				currnetHp = HP;

				// Attaches a helmet for the player's costume number under TM_Helmat and gives it
				// the costume material for the player's colour.
				GameObject helmet = Instantiate (Resources.Load ("PREFAB/Weapon/item_helmet" + Player.Instance.Costume_Num), TM_Helmat.position, Quaternion.identity) as GameObject;
				helmet.transform.parent = TM_Helmat;
				helmet.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
				helmet.transform.localRotation = new Quaternion (0f, 0f, 0f, 1f);
				helmet.transform.localScale = new Vector3 (1f, 1f, 1f);
				helmet.renderer.material = Resources.Load ("FBX/item/Materials/Costume_" + Player.Instance.Costume_Num + "_" + Player.Instance.Costume_Color_A) as Material;
		}


		public Transform TM_Helmat;

		void Update ()
		{
				if (State == STATE.stop)
						return;

				if (Targeting ())
						Attack ();
		
				if (State == STATE.stun) {
						stunT += Time.deltaTime;
						if (stunT > StunTime) {
								State = STATE.idle;
								currnetHp = HP;
								stunT = 0f;
						}
				}
		
				// With DEATH.time the partner is removed when deathTime runs out, and reaching
				// zero HP only stuns it (see IE_Damage).
				if (DeathType == DEATH.time) {
						deathTime -= Time.deltaTime;
						if (deathTime < 0) {
								FX.Instance.Spawn (transform.position, FX.FXList.partnerDeath);
								Destroy (gameObject);
						}	
				}


				isMove ();
				DamageMove ();
		}

		void isMove ()
		{
				Vector3 vMy = new Vector3 (transform.position.x, 0, transform.position.z);
				Vector3 vTarget = new Vector3 (Player.Instance.transform.position.x, 0, Player.Instance.transform.position.z);

				float Gap = 0;
				if (TargetMob != null) {
						vTarget = new Vector3 (TargetMob.transform.position.x, 0, TargetMob.transform.position.z);
						// Subtracting the monster's MobSize.x makes Dist measure to the monster's
						// edge. Dist is still updated while attacking or stunned because Attack
						// reads it.
						Gap = TargetMob.transform.GetComponent<Monster> ().MobSize.x;
				}

				Dist = Vector3.Distance (vMy, vTarget) - Gap;
				if (State == STATE.attack || State == STATE.stun)
						return;

				transform.LookAt (vTarget);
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
		}

		public int GetHp ()
		{
				return currnetHp;
		}

		public bool Targeting ()
		{
				if (State == STATE.stun)
						return false;
			
				if (TargetMob != null) {
						if (Vector3.Distance (TargetMob.transform.position, transform.position) > TargetingArea)
								TargetMob = null;
				}

				if (TargetMob != null)
						if (TargetMob.GetComponent<Monster> ().GetHp () <= 0)
								TargetMob = null;

				GameObject target = null;
				float MinDist = 100f;
				GameObject[] Mobs = GameObject.FindGameObjectsWithTag ("MOB");
				foreach (GameObject _m in Mobs) {
						float Dist = Vector3.Distance (_m.transform.position, transform.position);
						// Because of the TargetMob == null test, a search only fills a target slot
						// that is empty; a valid current target is kept even if another monster is
						// nearer. Monsters 100 or more away are never picked.
						if (Dist < TargetingArea && TargetMob == null && Dist < MinDist) {
								MinDist = Dist;
								target = _m;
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

		void Attack ()
		{
				attackT += Time.deltaTime;

				if (attackT < attackDeley)
						return;
		
				// Once the delay has passed, any attack state left over is cleared here so isMove
				// can move the partner again.
				if (State != STATE.move)
						State = STATE.idle;

				if (AttackDist < Dist)
						return;

				if (TargetMob.GetComponent<Monster>().GetHp() <= 0){
						TargetMob = null;
						return;
				}
				


				Ani ("attack01");
				attackT = 0f;

				State = STATE.attack;
				transform.LookAt (TargetMob.transform.position);

				if (AttackType == ATTACKTYPE.knight)
						StartCoroutine (IE_Attack (HitTime));		
				else if (AttackType == ATTACKTYPE.archer)
				{		
						if (TargetMob == null) return;
						float Dist = Vector3.Distance (TargetMob.transform.position, transform.position);
						if (Dist < AttackArea)
						StartCoroutine (IE_AttackThrow ("throw_pickax01",0.2f));
				}
		}

		IEnumerator IE_Attack (float deley)
		{
				yield return new WaitForSeconds (deley);
				GameObject[] Mobs = GameObject.FindGameObjectsWithTag ("MOB");
				foreach (GameObject _mob in Mobs) {
						// Every monster whose edge lies within AttackArea of the attack point
						// takes damage equal to the player's str stat.
						float Dist = Vector3.Distance(_mob.transform.position,tm_AttackPoint.transform.position) - _mob.transform.GetComponent<Monster>().MobSize.x;

						if (Dist < AttackArea) {
					       	_mob.GetComponent<Monster>().Damage (PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str), 0.2f,gameObject,0);
						}
            	}
		}

		IEnumerator IE_AttackThrow (string obj, float deley)
		{
				yield return new WaitForSeconds (deley);

				GameObject throw_ = Instantiate (Resources.Load ("PREFAB/"+obj), tm_AttackPoint.position, Quaternion.identity) as GameObject;
				throw_.GetComponent<ThrowWeapon> ().Target = TargetMob;
				throw_.GetComponent<ThrowWeapon> ().Power = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str);
				
		}

		void DamageMove ()
		{
				if (b_damaegMove) {
						// damageMoveT rises by 20 per second. From 0 to 1 the height lerps up to
						// DamageMoveValue, from 1 to 2 it falls back, and the hop ends after 2.1,
						// so it lasts about 0.1 s. The height is written as an absolute y.
						damageMoveT += Time.deltaTime * 20f;
			
						float v = 0f;
						if (damageMoveT <= 1f)
								v = Mathf.Lerp (0, DamageMoveValue, damageMoveT);
						else
								v = Mathf.Lerp (DamageMoveValue, 0, damageMoveT - 1f);

						if (damageMoveT > 2.1) {
								b_damaegMove = false;
								v = 0f;
						}

						transform.position = new Vector3 (transform.position.x, v, transform.position.z);
				}
		}

		//--------------------------------------------------------------------------

		public bool Damage (int n, float deley)
		{
				// HP is deducted at once, so a later call returns false as soon as HP reaches
				// zero, even before the delayed effects of earlier hits run.
				if (currnetHp <= 0) return false;
				Debug.Log("Partner Damage : "+n);
				currnetHp -= n;
				StartCoroutine (IE_Damage (n, deley));
				return true;
		}

		IEnumerator IE_Damage (int n, float deley)
		{
				yield return new WaitForSeconds (deley);

				if (!b_damaegMove) {
						damageMoveT = 0f;
						b_damaegMove = true;
				}

				Vector3 v3 = transform.position;
				v3.y = 1f;

				FX.Instance.Spawn (v3, FX.FXList.hit01);

				// A timed partner is stunned instead of dying, and Update restores its HP after
				// StunTime. An hp-type partner plays its death clip and is destroyed after 2 s.
				if (currnetHp <= 0) {
						if (DeathType == DEATH.time) {
								State = STATE.stun;
								Ani ("stun01");
								FX.Instance.Spawn (transform.position, FX.FXList.partnerDeath);
						} else if (DeathType == DEATH.hp) {
								State = STATE.death;
								Ani ("death01");
								Destroy (gameObject, 2f);

								FX.Instance.Spawn (transform.position, FX.FXList.partnerDeath);
						}
				}
		}

		//-----------------------------------------------------------------------------
		void Ani (string name)
		{
				AniObj.animation [name].speed = AnimationSpeed;
				AniObj.animation.Play (name);
		}

		void AnimationUpdate ()
		{
				// Only idle, move and death map to clips here. Attack and stun clips are started
				// directly by Attack and IE_Damage.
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

				case STATE.death:
						{
								Ani ("death01");
								break;
						}

				}	
		}
}
