/*
 * Drives the lobby's automated character, and does nothing outside Lobby mode. Start drops it at a
 * random point on the ground. Each frame Update moves it, picks a new wander point when it is
 * neither moving nor chasing, and for the action type also attacks, retargets and respawns
 * monsters. TargetMob, TargetPos, bAutoMove and bAttack are the state these steps share. The steps
 * also overwrite the shared Player state and animation on every call.
 */
using UnityEngine;
using System.Collections;

public class AI_Rule : MonoBehaviour {

    /// <summary>
    /// Idle characters only wander; action characters also target, attack and spawn monsters.
    /// </summary>
    public enum TYPE
    {
        action,
        idle,
    }
    public TYPE Type;

    /// <summary>
    /// Null means wander mode. Targeting sets it and clears it once the monster's hp falls to 0 or
    /// below.
    /// </summary>
    private GameObject TargetMob;
    private Vector3 TargetPos;

    /// <summary>
    /// Set by Attack while the target is in range; cleared when it is out of range or no target is
    /// found. Move reads it to choose its backing-off speed.
    /// </summary>
    private bool bAttack;

    private float t;

    /// <summary>
    /// True while heading to TargetPos. It blocks MoveTagetPos from choosing another point until
    /// Move detects arrival.
    /// </summary>
    private bool bAutoMove;

    /// <summary>
    /// Consecutive idle pauses counted by Idle; Move resets it to zero on every patrol frame.
    /// </summary>
    private int nIdleCount;
    /// <summary>
    /// Seconds since the last throw, which limits Attack to one throw per 0.6 s.
    /// </summary>
    private float attackT;

    /// <summary>
    /// Wander and spawn rectangle in XZ: the vector's x is world x and its y is world z. These
    /// bounds are separate from the Manager ground bounds used by Targeting.
    /// </summary>
    private Vector2 GroundMin = new Vector2(5.0f, 3.0f);
    private Vector2 GroundMax = new Vector2(13.0f, 8.0f);

    private float PlayerMoveSpeed = 3.0f;
	
    private string mobName_ = "mob_Pugg01";
    
	// Use this for initialization
	void Start () 
    {
        if (Manager.Instance.GameMode != Manager.GAMEMODE.Lobby)
            return;

        nIdleCount = 0;

        float x = Random.Range(GroundMin.x, GroundMax.x);
        float y = Random.Range(GroundMin.y, GroundMax.y);
        transform.position =  new Vector3(x, 0, y);
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Manager.Instance.GameMode != Manager.GAMEMODE.Lobby)
            return;

        // MoveTagetPos runs every frame after Move. So whenever bAutoMove is false and there is no
        // target, a new wander point is chosen in that same frame.
        Move();

        MoveTagetPos();

        if (Type == TYPE.action)
        {
            // Attack runs before Targeting, so a newly found target is first attacked on the next
            // frame.
            Attack();
            Targeting();

            MonsterSpawn();
        }
    }

    //몬스터 타겟팅
    public bool Targeting()
    {
        //타겟이 있으면
        if(TargetMob != null)
        {
            //몬스터가 죽었으면
            if(TargetMob.GetComponent<Monster>().GetHp() <= 0)
                TargetMob = null;
            else
                return true;
        }

        bool bFind = false;
        bool bFindGround = false;
       
        foreach (GameObject mob in GameObject.FindGameObjectsWithTag("MOB"))
        {
            bFindGround = false;
            float x = mob.transform.position.x;
            float y = mob.transform.position.z;

            // Bounds are exclusive: a monster exactly on a Manager ground edge is not counted as
            // inside. World z is compared against the vector's y.
            if(x < Manager.Instance.GroundMax.x && x > Manager.Instance.GroundMin.x &&
                y < Manager.Instance.GroundMax.y && y > Manager.Instance.GroundMin.y)
                bFindGround = true;

            bFind = true;
            if (bFind && bFindGround )
            {
                // Every live monster accepted after this replaces TargetMob, so the last one in
                // scan order is kept. A monster with hp 0 or below is passed over.
                if (mob.GetComponent<Monster>().GetHp() <= 0)
                    continue;
                TargetMob = mob;
            }
        }

        if(TargetMob != null)
            return true;

        // No target: clear bAttack so Move stops backing away.
        bAttack = false;

        return false;
    }

    //몬스터 생성 - AI는 몬스터 사망시만 새로생성한다.
    private void MonsterSpawn() 
    {
        // New monsters appear only when no MOB-tagged object remains in the scene.
        int _mobCount = GameObject.FindGameObjectsWithTag("MOB").Length;

        if (_mobCount > 0)
            return;

        // Level groups 1 and 2 spawn mob_Pugg02; group 0 and any other value spawn mob_Pugg01.
        switch (csKey.GetCurrentLevelGroup())
        {
            case 0:
                mobName_ = "mob_Pugg01";
                break;
            case 1:
                mobName_ = "mob_Pugg02";
                break;
            case 2:
                mobName_ = "mob_Pugg02";
                break;
            default:
                mobName_ = "mob_Pugg01";
                break;
        }

        // The integer Random.Range excludes its upper bound, so this picks a child index from 0 to
        // childCount-1.
        int next = Random.Range(0, Manager.Instance.SpawnPoint.transform.childCount);

        GameObject obj = Instantiate(Resources.Load("PREFAB/" + mobName_),
                            Manager.Instance.SpawnPoint.transform.GetChild(next).transform.position, Quaternion.identity) as GameObject;
        obj.transform.parent = Manager.Instance.go_MobParent;
        obj.GetComponent<Monster>().Recycle = false;
    }

    /// <summary>
    /// Does nothing while a target exists. The integer range 0..1 chooses Idle for 0 and a new
    /// wander point for 1.
    /// </summary>
    public void RandomAction()
    {
        if (Manager.Instance.GameMode != Manager.GAMEMODE.Lobby)
            return;

        if (TargetMob != null)
            return;

        int r = Random.Range(0, 2);

        switch (r)
        {
            case 0:
                Idle();
                break;
            case 1:
                MoveTagetPos();
                break;
            case 2:
                Idle();
                break;
        }
    }

    /// <summary>
    /// Re-runs RandomAction after the given delay in seconds; Idle schedules it with 2.
    /// </summary>
    IEnumerator IE_RandomAction(float deley)
    {
        yield return new WaitForSeconds(deley);
        RandomAction();
    }

    //멈춰있을 경우 , 이동할 지점 타겟팅
    private void MoveTagetPos()
    {
        // Skipped while already walking to a point or chasing a monster.
        if (bAutoMove)
            return;

        if(TargetMob != null)
            return;

        float x = Random.Range(GroundMin.x, GroundMax.x);
        float y = Random.Range(GroundMin.y, GroundMax.y);
        TargetPos =  new Vector3(x, 0, y);

        // Stays true until Move finds the character within 1 unit of TargetPos.
        bAutoMove = true;
        Player.Instance.State = Player.STATE.move;
        Player.Instance.AnimationUpdate();
    }

    private void Idle()
    {
        if (TargetMob != null)
            return;

        // The first two pauses play idle and schedule another RandomAction 2 s later. A third call
        // goes straight to RandomAction.
        if (nIdleCount < 2)
        {
            Player.Instance.State = Player.STATE.idle;
            Player.Instance.AnimationUpdate();
            nIdleCount++;
            StartCoroutine(IE_RandomAction(2));
        }
        else
            RandomAction();
    }

    //타겟 공격
    private void Attack()
    {
        // The timer keeps running with no target, so a throw can happen at once when a target
        // first comes into range.
        attackT += Time.deltaTime;
        if (attackT < 0.6f)
            return;

        bool bThrow = false;

        if (TargetMob == null)
            return;

        //타겟이 있을 경우 공격 조건 체크
        float _dist = Vector3.Distance(TargetMob.transform.position, transform.position);

        //공격 범위내라면
        if(_dist < Player.Instance.AttackDist)
        {
            // The attack animation starts immediately, and the weapon object is created 0.2 s
            // later by the coroutine.
            StartCoroutine(IE_AttackThrow("throw_pickax01", 0.2f));
            bAttack = true;
            bThrow = true;
        }
        else //공격 범위 밖이라면
        {
            bAttack = false;
        }

        if (bThrow)
        {
            ANI.Instance.Attack(Player.Instance.AttackType, 0);
            attackT = 0;
        }
    }

    /// <summary>
    /// Player stats and TargetMob are read when the delay ends, not when the throw was queued.
    /// </summary>
    IEnumerator IE_AttackThrow(string throwName, float deley)
    {
        yield return new WaitForSeconds(deley);

        //공격 범위 - 치명타
        int area_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.area);
        int doble_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.doble);
        int power_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str);

        // area_ works as a percent chance. For example, area_ 25 succeeds on rolls 0–24 of 0–99,
        // and a success doubles the range from 1.1 to 2.2.
        int area_r = Random.Range(0, 100);
        float attackArea_ = 1.1f;
        if (area_r < area_)
        {
            attackArea_ += attackArea_;
        }

        //쓰로우 웨폰 생성
        GameObject throw_ = Instantiate(Resources.Load("PREFAB/throw_pickax" + Player.Instance.Costume_Num),
                            Player.Instance.TM_ThrowPoint.position, Quaternion.identity) as GameObject;

        //타겟 몹 삽입
        //기본 공격범위 또는 치명타 공격범위 대입
        throw_.GetComponent<ThrowWeapon>().Target = TargetMob;
        throw_.GetComponent<ThrowWeapon>().Power = power_;
        throw_.GetComponent<ThrowWeapon>().AttackArea = attackArea_;

        // The weapon material is picked by costume number and weapon colour.
        throw_.GetComponent<ThrowWeapon>().Weapon.renderer.material =
            Resources.Load("FBX/item/Materials/Costume_" + Player.Instance.Costume_Num + "_" +
                Player.Instance.Costume_Color_W) as Material;
    }

    private void Move()
    {
        // Move state and animation are set every frame; arrival or the non-Lobby branch switch
        // them back to idle.
        Player.Instance.State = Player.STATE.move;
        Player.Instance.AnimationUpdate();

        //타겟이 있을 경우 타겟으로 이동
        if (TargetMob != null)
        {
            Vector3 _mobPos = new Vector3(TargetMob.transform.position.x, 0, TargetMob.transform.position.z);

            //타겟 몬스터를 바라보게 회전.
            Quaternion rq = Quaternion.LookRotation(TargetMob.transform.position - this.transform.position, new Vector3(0, 1, 0));
            // Turns toward the target a little each frame, with a blend factor of deltaTime×6.
            transform.rotation = Quaternion.Slerp(transform.rotation, rq, Time.deltaTime * 6.0f);

            //공격 범위 바깥에 있을 경우 이동
            if (Vector3.Distance(_mobPos, transform.position) > Player.Instance.AttackDist)
                transform.Translate(0, 0, Player.Instance.PlayerMoveSpeed * Time.deltaTime);
            else if (bAttack)
            {
                // In range while attacking: back away at the monster's run speed, capped at the
                // player's speed, to keep a roughly steady gap from a pursuing monster.
                float _targetSpeed = TargetMob.GetComponent<Monster>().RunSpeed;

                if (_targetSpeed > Player.Instance.PlayerMoveSpeed)
                    _targetSpeed = Player.Instance.PlayerMoveSpeed;

                transform.Translate(0, 0, -(_targetSpeed * Time.deltaTime));
            }
            else
                transform.Translate(0, 0, -(Player.Instance.PlayerMoveSpeed * Time.deltaTime));
        }
        //타겟이 없을 경우 정보에 의한 패트롤 이동
        else
        {
            if (Manager.Instance.GameMode != Manager.GAMEMODE.Lobby)
            {
                if(Player.Instance.State == Player.STATE.move)
                {
                    Player.Instance.State = Player.STATE.idle;
                    Player.Instance.AnimationUpdate();
                }
                bAutoMove = false;
                return;
            }

            nIdleCount = 0;

            float _stopDist = 0.1f;
            Vector3 v1 = new Vector3(transform.position.x, 0, transform.position.z);
            Vector3 v2 = new Vector3(TargetPos.x, 0, TargetPos.z);

            float _targetDist = Vector3.Distance(v1, v2);

            _stopDist = 1.0f;

            //타겟 방향을 바라보게 회전.
            Quaternion rq = Quaternion.LookRotation(v2 - v1, new Vector3(0, 1, 0));
            // Turn rate scales with move speed; speed 3 gives a factor of deltaTime×6.
            transform.rotation = Quaternion.Slerp(transform.rotation, rq, Time.deltaTime * (Player.Instance.PlayerMoveSpeed*2));

            // Forward motion continues while the character is still turning, so its path curves
            // toward the point.
            transform.Translate(0, 0, Player.Instance.PlayerMoveSpeed * Time.deltaTime);

            //도착시
            if (_targetDist < _stopDist)
            {
                Player.Instance.State = Player.STATE.idle;
                Player.Instance.AnimationUpdate();
                bAutoMove = false;

                RandomAction();
            }
        }
    }
}
