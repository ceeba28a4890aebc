/*
 * Drives one enemy in a Unity scene. Awake caches the body material and base speeds, and Reset
 * (run from Start and OnEnable) returns a pooled object to a fresh state. While the game mode is
 * Play, Lobby or TutorialPlay, Update runs in order: the pending melee hit, movement, the attack
 * decision, knockback, hit scaling and skills. The chase target is the Player singleton unless
 * TargetMob holds a living Partner picked up in Damage. Damage lowers currnetHp after Def and, on
 * death, either reports to Manager or calls Death, which drops items and recycles or destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

public class Monster : MonoBehaviour
{
    /// <summary>
    /// Update and Move branch on these: casting sends Update only to isCasting, death sends it only
    /// to FlyMonster, stop and attack block Move, and spearattack makes Move charge straight ahead
    /// at SpearAttackSpeed.
    /// </summary>
    public enum STATE
    {
        stop,
        casting,
        idle,
        move,
        attack,
        death,
        collection,
        spearattack,
    };
    /// <summary>
    /// Selects the branch taken in Attack and isDeleyAttack: knight and bomb hit an area through
    /// Knight_Attack, archer and shaman throw a projectile, and spear runs a timed charge.
    /// </summary>
    public enum ATTACKTYPE
    {
        knight,
        archer,
        spear,
        bomb,
        shaman,
        thief,
    }
    public ATTACKTYPE AttackType;
    /// <summary>
    /// Only angry monsters walk and turn in Move; for normal ones Move does nothing, so they hold
    /// position and attack only what comes within AttackDist.
    /// </summary>
    public enum TYPE
    {
        angry,
        normal,
    }
    public TYPE Type;

    /// <summary>
    /// Entries are drawn at random from Skill, both when casting starts in OnSkill and when it
    /// resolves in isCasting.
    /// </summary>
    public enum SKILL
    {
        None,
        Spawn,
        RunSpeedUp,
    }
    public SKILL[] Skill;
    public bool bSkill;
    public GameObject Skill_SpawnMob;
    public int Skill_SpawnCount = 3;
    /// <summary>
    /// Seconds between skill rolls in OnSkill; each roll has a one in two chance of starting a
    /// cast.
    /// </summary>
    public float Skill_Deley = 5;
    private float fSkillTime;
    private bool bRunSpeedUp;
    private float fCasting;
    public STATE State = STATE.idle;
    public int HP = 2;
    /// <summary>
    /// Set to HP by Reset and lowered by Damage. The attack coroutines check it before acting, so a
    /// monster killed mid-attack does not finish the attack.
    /// </summary>
    private int currnetHp = 2;
    public int Power = 1;
    public GameObject Throw;
    public Transform TM_ThrowPoint;
    /// <summary>
    /// Seconds from the start of an attack to the knight hit or the projectile spawn.
    /// </summary>
    public float HitTime = 1;
    public GameObject AniObj;
    /// <summary>
    /// Minimum seconds between attack starts, measured by attackT in Attack.
    /// </summary>
    public float attackDeley = 1;
    /// <summary>
    /// Attack starts only when Dist is at most this value.
    /// </summary>
    public float AttackDist = 0.5f;
    /// <summary>
    /// Radius around tm_AttackPoint inside which Knight_Attack damages USER objects.
    /// </summary>
    public float AttackArea = 0.5f;
    public float AnimationSpeed = 1;
    public string fx_HitName;
    public Transform TM_FxHitPoint;
    public int Def;
    /// <summary>
    /// Times measured from the start of the charge: x is the wind-up end, y is the charge end and z
    /// is the recovery end. For (0.5, 1.2, 2) that is 0.5 s standing, 0.7 s charging with the
    /// collider on, and 0.8 s stopped.
    /// </summary>
    public Vector3 SpearAttackTime;
    public float SpearAttackSpeed = 6;
    public Vector2 MobSize = new Vector2(0.5f, 1f);
    public Transform tm_AttackPoint;
    public float RunSpeed = 1;
    /// <summary>
    /// Base speed cached before the random offset in Awake; Reset and the end of RunSpeedUp restore
    /// this value.
    /// </summary>
    private float RunSpeedClone;
    public bool Recycle = true;
    /// <summary>
    /// Starting at 1 lets the first attack begin at once when attackDeley is 1 or less.
    /// </summary>
    private float attackT = 1;
    public GameObject[] ModeFx;

    private bool Target;

    // 타겟과 나와의 거리
    private float Dist;
    private float t;

    /// <summary>
    /// A Partner being chased instead of the player. It is cleared wherever its HP is found at or
    /// below zero.
    /// </summary>
    public GameObject TargetMob;

    public Transform GuardianHelmetPoint;

	// Use this for initialization
	void Awake () 
    {
        // renderer.materials returns per-renderer instances, so the damage and RunSpeedUp tints
        // set through Mtl affect only this monster.
        Mtl = AniObj.transform.Find(AniObj.name).renderer.materials[0];
        DamageMoveValueClone = DamageMoveValue;
        RunSpeedClone = RunSpeed;

        // Random offset of up to 0.2 either way, so monsters spawned together spread apart as they
        // walk.
        RunSpeed += Random.Range(-0.2f, 0.2f);

        fFlyMonsterTime = Random.Range(-0.3f, 0.3f);
        // nFlyMonsterDist starts at 0 and gets an integer from -10 to -6, so the death slide in
        // FlyMonster moves backward along the facing direction.
        nFlyMonsterDist += Random.Range(-10, -5);
    }

    void Start()
    {
        Reset();

        // Start runs once per object, so the mode 1 bonus to Power and Def is not added again when
        // a pooled monster is re-enabled. Other mode values leave the stats unchanged.
        int nMode = Manager.Instance.MonsterPowerUp;

        switch (nMode)
        {
            case 1:
                Power += (nMode * 200);
                Def += (nMode * 850);

                go_Shadow.renderer.material = Resources.Load("FBX/Materials/Mtl_ModeSnow") as Material;
                break;
        }

        // bBoss must be set through SetBoss before Start for a boss to keep a scale above 1.6.
        if (!bBoss)
        {
            if (transform.localScale.x > 1.6f)
            {
                transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            }
        }
    }

    /// <summary>
    /// Runs on every activation, including reuse from the pool. Awake has already cached Mtl before
    /// this runs.
    /// </summary>
    void OnEnable()
    {
        Reset();
        transform.localRotation = Quaternion.identity;
    }

    public void Reset()
    {
        bFlyMonster = false;
        fFlyMonsterTime = Random.Range(-0.3f, 0.3f);
        bSlow = false;
        bItemDrop = false;

        if (bRunSpeedUp)
        {
            bRunSpeedUp = false;
            Mtl.color = new Color(1, 1, 1);

        }

        // currnetHp, speeds and knockback strength come back to their cached bases, so effects
        // from the previous life do not carry over.
        currnetHp = HP;
        
        t = 0;

        DamageMoveValue = DamageMoveValueClone;
        RunSpeed = RunSpeedClone;

        go_Shadow.SetActive(true);

        // Death sets the tag to Untagged; restoring it makes the monster count again in the MOB
        // tag searches.
        tag = "MOB";

        // A large placeholder distance keeps Attack from firing until a real distance arrives from
        // the TargetMob check or SetDist.
        Dist = 100;
        State = STATE.idle;
    }


    void Update()
    {
        // A dead monster does nothing except its death slide.
        if (State == STATE.death)
        {
            FlyMonster();
            return;
        }

        if(Manager.GAMEMODE.Play != Manager.Instance.GameMode &&
            Manager.GAMEMODE.Lobby != Manager.Instance.GameMode &&
            Manager.GAMEMODE.TutorialPlay != Manager.Instance.GameMode)
            return;

        if (!gameObject.activeSelf)
            return;

        t += Time.deltaTime;

        // The counter runs from 0 to 11, so the distance to TargetMob is refreshed every 12th
        // frame. Subtracting the partner's MobSize.x measures to its edge rather than its centre.
        if (nCheckFrame_Target > 10)
        {
            if (TargetMob != null)
            {
                Dist = Vector3.Distance(transform.position, TargetMob.transform.position) - TargetMob.GetComponent<Partner>().MobSize.x;
            }
            nCheckFrame_Target = 0;
        }
        else
        {
            nCheckFrame_Target++;
        }

        if (State == STATE.casting)
        {
            isCasting();
            return;
        }

        // Within 2 units the boost drops to speed 8. The second branch is reached only when
        // AttackDist is above 2; otherwise Attack ends the boost when it starts an attack.
        if (bRunSpeedUp)
        {
            if (Dist < 2.0f)
            {
                RunSpeed = 8;
            }
            else if (Dist < AttackDist)
            {
                bRunSpeedUp = false;
                Mtl.color = new Color(1, 1, 1);
                RunSpeed = RunSpeedClone;
            }
        }

        // The pending hit resolves before movement, and knockback runs after Move and Attack have
        // seen b_damaegMove for this frame.
        isDeleyAttack();
        Move();
        Attack();
        DamageMove();
        DamageScale();

        if (bSkill)
        {
            OnSkill();
        }
    }

    /// <summary>
    /// After one second of casting, picks a skill and applies it. Spawn places Skill_SpawnCount
    /// delayed spawns. RunSpeedUp sets speed 10, tints the body black and switches to move.
    /// </summary>
    void isCasting()
    {
        if (State != STATE.casting)
            return;


        fCasting += Time.deltaTime;

        if (fCasting > 1)
        {
            State = STATE.idle;
            fCasting = 0;

            int IdxSkill = Random.Range(0, Skill.Length);

            switch (Skill[IdxSkill])
            {
                case SKILL.Spawn:
                    for (int i = 0; i < Skill_SpawnCount; i++)
                    {
                        SpawnPoint();
                    }
                    break;
                case SKILL.RunSpeedUp:
                    RunSpeed = 10f;
                    bRunSpeedUp = true;
                    Mtl.color = new Color(0, 0, 0);
                    State = STATE.move;

                    Ani("move01", 1.0f);
                    break;
            }


        }
    }

    /// <summary>
    /// While casting, Update returns before reaching here, so fSkillTime pauses during a cast.
    /// Random.RandomRange(0, 2) returns 0 or 1, which gives the cast its one in two chance.
    /// </summary>
    void OnSkill()
    {
        if (Skill.Length == 0)
            return;

        fSkillTime += Time.deltaTime;

        if (fSkillTime > Skill_Deley)
        {
            fSkillTime = 0;

            if (Random.RandomRange(0, 2) == 0)
                return;

            State = STATE.casting;
            Ani("idle01", 1);


            int IdxSkill = Random.Range(0, Skill.Length);

            switch (Skill[IdxSkill])
            {
                case SKILL.Spawn:
                    {

                        GameObject fx_ = Instantiate(Resources.Load("FX/fx_MobSkill_Spawn"), transform.position, Quaternion.identity) as GameObject;
                        fx_.transform.parent = transform;
                    }
                    break;
                case SKILL.RunSpeedUp:
                    {
                        GameObject fx_ = Instantiate(Resources.Load("FX/fx_MobSkill_RunSpeedUp"), transform.position, Quaternion.identity) as GameObject;
                        fx_.transform.parent = transform;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Picks a random ground point, using GroundMin and GroundMax y as the world z range, shows a
    /// marker there and spawns the mob one second later.
    /// </summary>
    void SpawnPoint()
    {
        float x, y;

        x = Random.RandomRange(Manager.Instance.GroundMin.x, Manager.Instance.GroundMax.x);
        y = Random.RandomRange(Manager.Instance.GroundMin.y, Manager.Instance.GroundMax.y);

        Vector3 pos = new Vector3(x, 0, y);

        Instantiate(Resources.Load("FX/fx_MobSkill_SpawnPoint"), pos, Quaternion.identity);
        
        StartCoroutine(IE_SpanwPoint(pos, 1.0f));
    }

    /// <summary>
    /// The spawn is skipped when 30 or more MOB-tagged objects exist or the mode is no longer Play.
    /// Spawned mobs skip the death count and money, so their Damage calls Death directly.
    /// </summary>
    IEnumerator IE_SpanwPoint(Vector3 _pos, float _deley)
    {
        yield return new WaitForSeconds(_deley);
        if (GameObject.FindGameObjectsWithTag("MOB").Length < 30 && Manager.Instance.GameMode == Manager.GAMEMODE.Play)
        {
            GameObject mob_ = Instantiate(Skill_SpawnMob, _pos, Quaternion.identity) as GameObject;
            Monster m_ = mob_.GetComponent<Monster>();
            m_.bNoDeathCount = true;
            m_.bNoMoney = true;
        }
    }

    // 속도 0.5배. 1초
    bool bSlow;
    float fSlowTime;
    /// <summary>
    /// A repeat call while already slowed is ignored and does not extend the one second. The timer
    /// advances only in Move's walking branch, so only angry monsters recover from it.
    /// </summary>
    public void OnSlow()
    {
        if (bSlow)
            return;

        bSlow = true;
        fSlowTime = 0.0f;
    }

    bool bBoss;
    bool bGold;
    bool bItemDrop;
    public void SetBoss(bool _boss, bool _gold)
    {
        bBoss = _boss;
        bGold = _gold;
    }
    public int GetHp()
    {
        return currnetHp;
    }
    
    /// <summary>
    /// Stopping first makes attack01 restart even if it is still playing. move01 speed is
    /// overridden to 0.5 while slowed or 3 while boosted, regardless of _speed.
    /// </summary>
    void Ani(string name, float _speed = 1)
    {
        AniObj.animation[name].speed = _speed;

        if (name == "attack01")
        {
            AniObj.animation.Stop();
        }

        if (name == "move01")
        {
            if (bSlow)
            {
                AniObj.animation["move01"].speed = 0.5f;

            }
            else if (bRunSpeedUp)
            {
                AniObj.animation["move01"].speed = 3.0f;

            }
        }

        AniObj.animation.Play(name);
    }
    Vector3 ThiefPos;
    /// <summary>
    /// Turns smoothly toward ThiefPos and walks forward at RunSpeed, like the chase in Move.
    /// </summary>
    void Move_Thief()
    {
        Quaternion lookrot = Quaternion.LookRotation(ThiefPos - transform.position, new Vector3(0, 1, 0));
        transform.rotation = Quaternion.Slerp(transform.rotation, lookrot, Time.deltaTime * 10.0f);

        transform.Translate(0, 0, RunSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Picks a random ground point for Move_Thief and also puts the Player into its move state.
    /// </summary>
    void MoveTagetPos()
    {
        float x, y;

        x = Random.Range(Manager.Instance.GroundMin.x, Manager.Instance.GroundMax.x);
        y = Random.Range(Manager.Instance.GroundMin.y, Manager.Instance.GroundMax.y);

        ThiefPos = new Vector3(x, 0, y);

        Player.Instance.State = Player.STATE.move;
        Player.Instance.AnimationUpdate();
    }

    /// <summary>
    /// Steers toward the target with a Slerp each frame and walks along local forward. During
    /// knockback only a spear charge keeps moving.
    /// </summary>
    void Move()
    {
        if (State == STATE.attack || State == STATE.stop)
            return;

        if (b_damaegMove)
        {
            if(State != STATE.spearattack)
                return;
        }

        if (Type == TYPE.angry)
        {
            if(State != STATE.spearattack)
                Ani("move01", 1);

            // The chase target defaults to the player. A dead TargetMob is dropped here so the
            // chase switches back at once.
            GameObject Target_ = Player.Instance.gameObject;
            if (TargetMob != null)
            {
                if (TargetMob.GetComponent<Partner>().GetHp() <= 0)
                {
                    TargetMob = null;
                }
                else
                {
                    Target_ = TargetMob;
                }
            }

            if (State != STATE.spearattack)
            {
                Quaternion lookrot = Quaternion.LookRotation(Target_.transform.position - transform.position, new Vector3(0, 1, 0));
                transform.rotation = Quaternion.Slerp(transform.rotation, lookrot, Time.deltaTime * 10.0f);

                if (bSlow)
                {
                    fSlowTime += Time.deltaTime;
                    transform.Translate(0, 0, (RunSpeed * 0.5f) * Time.deltaTime);

                    if (fSlowTime > 1.0f)
                    {
                        bSlow = false;

                    }
                }
                else
                {
                    transform.Translate(0, 0, RunSpeed * Time.deltaTime);
                }
            }
            else
            {
                // The charge keeps the heading fixed by LookAt in IE_AttackSpearStart and does not
                // turn.
                transform.Translate(0, 0, SpearAttackSpeed * Time.deltaTime);
            }

        }
    }
    float Atk_deley;
    float Atk_Hit;
    bool bAtk_On;
    /// <summary>
    /// Arms one pending melee hit that fires after _hit seconds. A new call restarts the timer, and
    /// Damage clears bAtk_On, so being hit cancels a swing in progress.
    /// </summary>
    void OnDeleyAttack(float _hit)
    {
        bAtk_On = true;
        Atk_Hit = _hit;
        Atk_deley = 0;


    }

    /// <summary>
    /// Only knight and bomb deal damage when the timer passes; for other types the flag is just
    /// cleared.
    /// </summary>
    void isDeleyAttack()
    {
        if (bAtk_On)
        {
            Atk_deley += Time.deltaTime;
            if (Atk_Hit < Atk_deley)
            {
                switch (AttackType)
                {
                    case ATTACKTYPE.knight:
                    case ATTACKTYPE.bomb:
                        Knight_Attack();
                        break;
                }

                bAtk_On = false;
            }
        }
    }

    /// <summary>
    /// Once the cooldown ends, State drops to idle every frame so Move can chase. An attack starts
    /// only when the target is within AttackDist and, for a TargetMob, still alive.
    /// </summary>
    void Attack()
    {
        if(b_damaegMove)
            return;

        if (AttackType == ATTACKTYPE.spear)
        {
            if (State == STATE.stop || State == STATE.spearattack)
                return;


        }

        attackT += Time.deltaTime;

        // During cooldown the attack pose returns to idle once its clip finishes.
        if (attackT < attackDeley)
        {
            if (State == STATE.attack)
            {
                if (!AniObj.animation.isPlaying)
                {
                    Ani("idle01", 1.0f);
                }
            }

            return;
        }

        State = STATE.idle;
        if (AttackDist < Dist)
        {
            return;
        }

        if (TargetMob != null)
        {
            if (TargetMob.GetComponent<Partner>().GetHp() <= 0)
            {
                TargetMob = null;
                return;
            }
        }

        Ani("attack01", 1);
        attackT = 0;
        State = STATE.attack;

        switch (AttackType)
        {
            case ATTACKTYPE.knight:
                {
                    OnDeleyAttack(HitTime);
                }
                break;
            case ATTACKTYPE.archer:
                if (TargetMob != null)
                {
                    if (TargetMob.GetComponent<Partner>().GetHp() > 0)
                        StartCoroutine(IE_AttackThrow(HitTime, TargetMob.transform.position));
                    else
                        StartCoroutine(IE_AttackThrow(HitTime, Player.Instance.gameObject.transform.position));
                }
                else
                {
                    StartCoroutine(IE_AttackThrow(HitTime, Player.Instance.gameObject.transform.position));
                }
                break;
            case ATTACKTYPE.spear:
                StartCoroutine(IE_AttackSpearStart(SpearAttackTime.x, SpearAttackTime.y, SpearAttackTime.z));
                bNoDamageAni = true;
                break;
            case ATTACKTYPE.bomb:
                {
                    // A bomb hits at 0.3 s, shows its explosion at 0.3 s and hides itself at 0.4 s
                    // through IE_DeathHide, without Death, so it drops no items.
                    OnDeleyAttack(0.3f);

                    StartCoroutine(IE_DeathHide(0.4f));
                    FX.Instance.DeleySpawn(transform.position, "fx_bomb01", 0.3f);
                    break;
                }
            case ATTACKTYPE.shaman:
                if (TargetMob != null)
                {
                    if (TargetMob.GetComponent<Partner>().GetHp() > 0)
                        StartCoroutine(IE_AttackThrow(HitTime, TargetMob.transform.position));
                    else
                        StartCoroutine(IE_AttackThrow(HitTime, Player.Instance.gameObject.transform.position));
                }
                else
                {
                    StartCoroutine(IE_AttackThrow(HitTime, Player.Instance.gameObject.transform.position));
                }
                break;

        }

        // Starting an attack ends RunSpeedUp and restores the base speed and colour.
        if (bRunSpeedUp)
        {
            bRunSpeedUp = false;
            Mtl.color = new Color(1, 1, 1);
            RunSpeed = RunSpeedClone;

        }

        // Snaps to face the target at once; Move turns gradually instead.
        if (TargetMob == null)
        {
            transform.LookAt(Player.Instance.transform.position);
        }
        else
        {
            transform.LookAt(TargetMob.transform.position);
        }

    }

    /// <summary>
    /// Starts in stop so Move and Attack pause during the wind-up. Each phase waits the difference
    /// from the previous time, and the return to move clears bNoDamageAni.
    /// </summary>
    IEnumerator IE_AttackSpearStart( float _start, float _ing, float _end)
    {
        State = STATE.stop;

        GameObject Target_ = Player.Instance.gameObject;
        if (TargetMob != null)
        {
            if (TargetMob.GetComponent<Partner>().GetHp() <= 0)
            {
                TargetMob = null;
            }
            else
            {
                Target_ = TargetMob;
            }
        }

        transform.LookAt(Target_.transform);
        yield return new WaitForSeconds(_start);

        // These checks keep a monster killed mid-charge from changing state or collider; Death
        // turns the collider off for spear types.
        if (currnetHp > 0)
        {
            tm_AttackPoint.GetComponent<BoxCollider>().enabled = true;
            State = STATE.spearattack;
        }
        yield return new WaitForSeconds(_ing - _start);
        if (currnetHp > 0)
        {
            tm_AttackPoint.GetComponent<BoxCollider>().enabled = false;
            State = STATE.stop;
        }
        yield return new WaitForSeconds(_end - _ing);
        if (currnetHp > 0)
        {
            State = STATE.move;
            Ani("idle01", 1);
            bNoDamageAni = false;
        }
    }

    /// <summary>
    /// The target position is captured when the attack starts, so the projectile flies to where the
    /// target was, not where it is on landing.
    /// </summary>
    IEnumerator IE_AttackThrow(float deley, Vector3 _targetpos)
    {
        yield return new WaitForSeconds(deley);
        if (currnetHp > 0)
        {
            GameObject throw_ = Instantiate(Throw, TM_ThrowPoint.position, Quaternion.identity) as GameObject;
            throw_.GetComponent<ThrowWeapon>().TargetPos = _targetpos;
            throw_.GetComponent<ThrowWeapon>().Power = Power;
        }
    }

    /// <summary>
    /// Damages every USER-tagged object within AttackArea of tm_AttackPoint. Objects without a
    /// Partner component each cause one Player.Instance.Damage call, and a TargetMob killed here is
    /// dropped.
    /// </summary>
    void Knight_Attack()
    {
        if (currnetHp > 0)
        {
            GameObject[] AtkList = GameObject.FindGameObjectsWithTag("USER");

            foreach (GameObject go in AtkList)
            {
                if (AttackArea > Vector3.Distance(tm_AttackPoint.position, go.transform.position))
                {
                    if (go.GetComponent<Partner>() != null)
                    {
                        bool bLive = go.GetComponent<Partner>().Damage(Power, 0);
                        if (!bLive && go == TargetMob)
                            TargetMob = null;
                    }
                    else
                    {
                        Player.Instance.Damage(Power, 0);
                    }

                    if (TM_FxHitPoint != null)
                    {
                        if (fx_HitName != string.Empty)
                            FX.Instance.Spawn(TM_FxHitPoint.position, fx_HitName);
                    }

                    FX.Instance.Spawn(transform.position, FX.FXList.hit01);
                }
                
            }
        }

    }

    bool b_damageColor;
    float damageColorEndTime;
    Material Mtl;
    /// <summary>
    /// Tints the body red for 0.3 s. The flag blocks overlapping coroutines, and the tint is
    /// skipped while the RunSpeedUp black tint is showing.
    /// </summary>
    void DamageColor()
    {
        if (b_damageColor)
            return;

        if (bRunSpeedUp)
            return;

        b_damageColor = true;
        damageColorEndTime = Time.time;
        Mtl.color = new Color(1, 0.5f, 0.5f, 1);

        StartCoroutine(IE_DamageColor(0.3f));
    }

    void DamageColorReset()
    {
        Mtl.color = new Color(1, 1, 1);

    }

    IEnumerator IE_DamageColor(float deley)
    {
        yield return new WaitForSeconds(deley);
        Mtl.color = new Color(1, 1, 1);
        b_damageColor = false;
    }


    float DamageMoveValueClone;
    public float DamageMoveValue = 1.0f;
    float damageMoveT;
    bool b_damaegMove;
    
    /// <summary>
    /// damageMoveT rises 10 per second. For the first 0.1 s the monster backs up at RunSpeed plus a
    /// push that eases from DamageMoveValue to 0; then it stays put until 0.3 s. With RunSpeed 1
    /// and DamageMoveValue 1, at 0.05 s it moves back at 1.5 units per second. Names containing
    /// _big skip knockback.
    /// </summary>
    void DamageMove()
    {
        if (b_damaegMove)
        {
            if (gameObject.name.IndexOf("_big") != -1)
            {
                b_damaegMove = false;
                return;
            }
            damageMoveT += Time.deltaTime * 10;
            float Move = 0.0f;

            Move = Mathf.Lerp(DamageMoveValue, 0, damageMoveT);
            if (damageMoveT > 3)
            {
                b_damaegMove = false;
                DamageMoveValue = DamageMoveValueClone;
                damageMoveT = 0;
                Move = 0;
            }
            else if (damageMoveT <= 1)
            {
                transform.Translate(0, 0, -(RunSpeed + Move) * Time.deltaTime);
            }

        }
    }

    bool bFlyMonster;
    float fFlyMonsterTime;
    int nFlyMonsterDist;
    /// <summary>
    /// The timer starts at a random value from -0.3 to 0.3 set in Reset and rises 3 per second. The
    /// slide starts at 0.1 and ends at 1. Speed eases from nFlyMonsterDist to 0, so with -8 at a
    /// timer of 0.5 the monster moves back at 4 units per second, away from the player it faces.
    /// </summary>
    private void FlyMonster()
    {
        if(!bFlyMonster)
            return;

        fFlyMonsterTime += Time.deltaTime * 3f;

        if(fFlyMonsterTime < 0.1f)
            return;

        float Move = 0;

        if (fFlyMonsterTime <= 1)
        {
            Move = Mathf.Lerp(nFlyMonsterDist, 0, fFlyMonsterTime);

        }
        else
        {
            bFlyMonster = false;
        }

        transform.Translate(0, 0, Move * Time.deltaTime);
    }



    public float DamageScaleValue = 0.7f;
    bool b_damageScale;
    float damageScaleT;
    /// <summary>
    /// damageScaleT rises 10 per second. Scale reaches 1 + DamageScaleValue at 0.05 s, holds until
    /// 0.1 s, eases back to 1 by 0.2 s and ends after 0.21 s. With 0.7, at 0.025 s the scale is
    /// 1.35. It writes a uniform scale, leaving localScale at 1.
    /// </summary>
    void DamageScale()
    {
        if (!b_damageScale)
            return;


        damageScaleT += Time.deltaTime * 10;
        float scale = 0.0f;
        if (damageScaleT <= 1)
        {
            scale = Mathf.Lerp(1, 1 + DamageScaleValue, damageScaleT * 2);
        }
        else
        {
            scale = Mathf.Lerp(1 + DamageScaleValue, 1, damageScaleT - 1);
        }
        
        if (damageScaleT > 2.1)
        {
                b_damageScale = false;
                damageScaleT = 0;
                scale = 1.0f;
        }

        transform.localScale = new Vector3(scale, scale, scale);
    }

    public GameObject go_Shadow;
    public bool bNoDeathCount;
    public bool bNoMoney;
    bool bNoDamageAni;

    /// <summary>
    /// Distance supplied from outside; it is ignored while a TargetMob is set, since Update
    /// measures that distance itself.
    /// </summary>
    public void SetDist(float n)
    {
        if (TargetMob != null)
            return;

        Dist = n;
    }

    void AnimationUpdate()
    {
        

    }

    int nCheckFrame_Target;

    int nDeamage;
    /// <summary>
    /// Returns false only when already dead. The damage text shows the raw _n, while the HP loss is
    /// _n minus Def with a floor of 10: 50 against Def 45 removes 10, and 100 against Def 20
    /// removes 80. _fxNum 0 to 6 picks a hit effect; other values play none.
    /// </summary>
    public bool Damage(int _n, GameObject _target, int _fxNum)
	{
        if (currnetHp <= 0)
            return false;

        if (TargetMob == null)
        {
            if (_target != null && _target.GetComponent<Partner>() != null)
                TargetMob = _target;
        }

        Manager.Instance.AddDamageText(transform.position, _n);

        int n = _n - Def < 10 ? 10 : _n - Def;

        csSound.Instance.Play(csSound.TYPE.hit01);
		currnetHp -= n;
        nDeamage = n;

        bAtk_On = false;

        DamageColor();

        switch(_fxNum)
        {
            case 0:
                FX.Instance.Play(transform.position, FX.LIST.MobHit01);
                break;
            case 1:
                FX.Instance.Play(transform.position, FX.LIST.MobHit02);
                break;
            case 2:
                FX.Instance.Play(transform.position, FX.LIST.MobHit03);
                break;
            case 3:
                FX.Instance.Play(transform.position, FX.LIST.MobHit04);
                break;
            case 4:
                FX.Instance.Play(transform.position, FX.LIST.MobHit05);
                break;
            case 5:
                FX.Instance.Play(transform.position, FX.LIST.MobHit06);
                break;
            case 6:
                FX.Instance.Play(transform.position, FX.LIST.MobHit07);
                break;

        }
        
        // Counted deaths go to Manager.AddMonsterDeath. Uncounted ones, such as skill spawns, call
        // Death directly. Untagging removes the monster from MOB searches either way.
        if (currnetHp <= 0)
		{
            if (!bNoDeathCount)
            {
                Manager.Instance.AddMonsterDeath(gameObject);
               
            }
            else
            {
                Death();
            }

            transform.tag = "Untagged";

		}
        else
        {
            // The hit reaction is skipped for _big names and during RunSpeedUp. It turns the
            // monster up to 40 degrees, starts the scale pop and knockback, and plays damage01
            // unless a spear charge is running.
            if (transform.name.IndexOf("_big") == -1 && !bRunSpeedUp)
            {            
                transform.Rotate(0, Random.Range(-40, 40), 0);

                if(!b_damageScale)
                    b_damageScale = true;

                if (!b_damaegMove)
                    b_damaegMove = true;

                if (!bNoDamageAni)
                    Ani("damage01", 1);


            }

        }

		return true;
	}



    /// <summary>
    /// Always returns true because the real Damage result is known only after the delay.
    /// </summary>
    public bool Damage(int _n, float _deley, GameObject _target, int _fxNum)
    {
        StartCoroutine(IE_Damage(_n, _deley, _target, _fxNum));
        return true;
    }
    
    IEnumerator IE_Damage(int _n, float _deley, GameObject _target, int _fxNum)
	{
		yield return new WaitForSeconds(_deley);
        Damage(_n, _target, _fxNum);
	}

    /// <summary>
    /// Deactivates, parks the monster at a fixed position and resets it for pooling. As Master, it
    /// sends the NetObjectNumber followed by a slash in a MobHide message.
    /// </summary>
    IEnumerator IE_DeathHide(float _deley)
	{
        yield return new WaitForSeconds(_deley);

		gameObject.SetActive(false);
        transform.position = new Vector3(1000, 0, 1001);
        Reset();

        if (Manager.Instance.MultyMode == Manager.MULTI.Master)
        {
            string data = gameObject.GetComponent<NetObjectNumber>().Num.ToString() + "/";
            N_Multiplay.Instance.SendMessage(data, N_Multiplay.PACKAGE.MobHide);

        }
    }

    IEnumerator IE_Hide(float _deley, GameObject _go)
    {
        yield return new WaitForSeconds(_deley);
        _go.SetActive(false);
    }

	/// <summary>
	/// Records the kill for stage missions, clears the player's lock on this monster and awards a
	/// crown for bosses. It then plays the death animation, recycles or destroys the object, starts
	/// the death slide and drops items.
	/// </summary>
	public void Death()
	{
        Manager.Instance.AddKey_StageMission(transform.name);

        if (Player.Instance.TargetMob == gameObject)
            Player.Instance.TargetMob = null;

		if(bBoss)
		{
			if(bGold)
			{
				csKey.AddCrownCount("gold");
                Manager.Instance.AddKey_StageMission("gold");

            }
			else
			{
				csKey.AddCrownCount("silver");
                Manager.Instance.AddKey_StageMission("silver");
            }

			bBoss = false;

            csSound.Instance.BGM(csSound.TYPE.BGM_BATTLE);

		}

        State = STATE.death;

        transform.LookAt(Player.Instance.transform, new Vector3(0, 1, 0));

        // Clearing this keeps a recycled skill spawn from staying uncounted in its next life.
        bNoDeathCount = false;

        Ani("death01", 1);
        if (Recycle)
        {
            go_Shadow.SetActive(false);

          StartCoroutine(IE_DeathHide(2.0f));
        }
        else
        {

            Destroy(go_Shadow);
            // Destruction waits for the death clip plus 0.2 s so the animation can finish.
            Destroy(gameObject, AniObj.animation.GetClip("death01").length + 0.2f);
        }

        if (transform.name.IndexOf("_big") == -1)
        {
            bFlyMonster = true;
        }

        FX.Instance.Play(transform.position, FX.LIST.MobHit01, transform);

        ItemDrop();

        if (AttackType == ATTACKTYPE.spear)
            tm_AttackPoint.GetComponent<BoxCollider>().enabled = false;

	}


    IEnumerator IE_Hide(GameObject go, float deley)
    {
        yield return new WaitForSeconds(deley);
        go.SetActive(false);
    }
    /// <summary>
    /// bItemDrop limits drops to once per life; Reset clears it. RanInt is 0 to 1999: below 5 drops
    /// both a rare box and cash, 5 to 9 cash only, 501 to 519 a magnet and 1201 to 1219 a potion.
    /// Every item also needs GetDropItemState.
    /// </summary>
    void ItemDrop()
    {
        if (!bItemDrop)
        {
            if (!bNoMoney)
                Manager.Instance.MoneyPoolList.Spawn(transform.position);


            int RanInt = Random.Range(0, 2000);
            if (RanInt < 5)
            {
                if (Manager.Instance.GetDropItemState())
                    Instantiate(Resources.Load("PREFAB/item_rareBox"), transform.position, Quaternion.identity);
            }

            if (RanInt < 10)
            {
                if (Manager.Instance.GetDropItemState())
                    Instantiate(Resources.Load("PREFAB/item_Cash"), transform.position, Quaternion.identity);
            }
            else if (500 < RanInt && RanInt < 520)
            {
                if (Manager.Instance.GetDropItemState())
                    Instantiate(Resources.Load("PREFAB/item_magnet"), transform.position, Quaternion.identity);
            }
            else if (1200 < RanInt && RanInt < 1220)
            {
                if (Manager.Instance.GetDropItemState())
                    Instantiate(Resources.Load("PREFAB/item_potion01"), transform.position, Quaternion.identity);
            }

            bItemDrop = true;
        }
    }

}
