/*
 * Drives one player character: input calls such as SetTargetPos, OnSkill, OnJump and OnClickScale,
 * and trigger contacts, set flags and targets, and Update then advances every timed effect in a
 * fixed order each frame. The shared fields State, ItemMode, TargetPos and TargetMob are what
 * movement, targeting, attacks and animation all read. Most effects are flag-plus-timer pairs
 * ticked by Update, while damage, shielding, flashing and delayed throws run as coroutines. Hits
 * arrive through Damage and are applied after a delay, so the shield and death checks are repeated
 * when the delay ends. GroundLimit runs last so that each frame's movement ends clamped to the
 * ground rectangle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Lazy singleton: the first read takes a Player already in the scene, or builds a new
    /// GameObject with a Player added if there is none, and caches it in instance_.
    /// </summary>
    private static Player instance_;  public static Player Instance{get{
        if(instance_ == null){instance_ = FindObjectOfType(typeof(Player)) as Player;if(instance_ == null){GameObject Con = new GameObject ("1_Player");instance_ = Con.AddComponent(typeof(Player)) as Player;}}return instance_;
    }}
    /// <summary>
    /// isMove rewrites this to move or idle on every frame unless it is dodge, death or change, so
    /// other states last only while those guards keep isMove from running.
    /// </summary>
    public STATE State;
    /// <summary>
    /// cart blocks damage, skills, magnet pickup and click squash, and it switches movement to
    /// forward driving; magnet is a timed mode that ItemMode_Magnet ends.
    /// </summary>
    public ITEMMODE ItemMode;

    public ATTACKTYPE AttackType;
    /// <summary>
    /// The current TargetMob is dropped once it is farther than this; mobs within TargetingArea + 1
    /// become candidates for the second throw target.
    /// </summary>
    public float TargetingArea = 1;
    /// <summary>
    /// A mob must be nearer than this to become a new TargetMob, and the archer only throws while
    /// its target stays within it.
    /// </summary>
    public float AttackDist = 1;
    /// <summary>
    /// Movement goal on the XZ plane; isMove ignores its y component.
    /// </summary>
    public Vector3 TargetPos;
    public GameObject TargetMob;
    /// <summary>
    /// Second throw target, chosen only while the doble stat is above zero; Targeting clears it
    /// again whenever a main target exists.
    /// </summary>
    public GameObject TargetMob_two;
    public float PlayerMoveSpeed = 3.5f;
    /// <summary>
    /// Walking speed copied in Start; isJump restores PlayerMoveSpeed to it when a jump ends.
    /// </summary>
    private float PlayerMoveSpeedClone = 0;
    public changePosition ChangeBone;
    public float changeValue = 0;

    /// <summary>
    /// Tinted together by DamageColor and DamageColorReset, so every entry must be a valid
    /// material; SetCostume replaces entries 1 and 2.
    /// </summary>
    public Material[] Mtl_Player;
    public GameObject go_Weapon;
    /// <summary>
    /// Weapon material saved by OnFinish and put back by IE_AttackThrowFinish.
    /// </summary>
    protected Material Mtl_Weapon;
    public GameObject[] ChrList;
    public Transform TM_AttackPoint;
    public Transform TM_ThrowPoint;
    /// <summary>
    /// SetCostume reads indices 0 and 1 of this array and of TM_R_Hand, so each needs at least two
    /// entries.
    /// </summary>
    public Transform[] TM_Head;
    public Transform[] TM_R_Hand;
    /// <summary>
    /// Archer cooldowns in seconds, used in turn: .5, .3, .3, .5, then the cycle starts again.
    /// </summary>
    protected float[] attackDeley = new float[] { .5f, .3f, .3f, .5f};
    /// <summary>
    /// Time.time of the last landed attack; OnTeleport moves it 2 s into the future, and the finish
    /// and crazy throws reset it to 0 so the next attack is not held back.
    /// </summary>
    protected float attackT = 1;
    protected int attackDeleyNum = 0;

    /// <summary>
    /// Seconds since the last heal tick or hit; Damage resets it, which restarts the heal wait.
    /// </summary>
    private float HpAutohealT = 0;
    public GameObject go_Camera;
    protected GameObject go_Cart;
    public Transform Forward;
    private Vector3 TargetDir;
    public int HP = 5;
    /// <summary>
    /// Stays at this value until SetHp with _init, OnRevival or SetCurrntHp_Sp sets it; any value
    /// of 0 or below halts Update.
    /// </summary>
    private int currentHp = 100000;
    private int SP = 100;
    private int currentSp = 100;
    /// <summary>
    /// Seconds without a hit before each heal tick in Autoheal.
    /// </summary>
    private int HpAutohealDeley = 5;
    /// <summary>
    /// Extra speed added in isMove: SetTargetPos sets it to 2 and it drops by 2 per second, so a
    /// new click starts at 3.5 + 2 = 5.5 and is back to 3.5 after one second.
    /// </summary>
    private float Booster = 5;
    /// <summary>
    /// Peak height of the hit bob in DamageMove.
    /// </summary>
    private float DamageMoveValue = 0.2f;
    /// <summary>
    /// Peak uniform scale of the hit pulse in DamageScale.
    /// </summary>
    private float DamageScaleValue = 1.3f;
    /// <summary>
    /// Amplitude of the click squash; OnClickScale overwrites it.
    /// </summary>
    private float ClickScaleSize = 0.3f;


    /// <summary>
    /// A dodge lasts 0.5 s, measured by tDodgeTime in DodgePlay.
    /// </summary>
    protected bool bDodge = false;
    protected float tDodgeTime = 0;


    /// <summary>
    /// Counts up while magnet mode is active and ends the mode above 10; item pickup starts it at
    /// 0, while OnCrazy starts it at 4, which leaves 6 s.
    /// </summary>
    protected float ItemModeTime_Maganet = 0;
    public GameObject ui_ItemMode_Magnet;
    /// <summary>
    /// Counts down from 15 set by CartIn; the warning blink starts under 3 and the cart is removed
    /// below 0.
    /// </summary>
    protected float ItemMode_CartTime;
    protected bool ItemMode_CartAlarm = false;
    protected float ItemMode_CartSpeed = 0;
    /// <summary>
    /// Runs from 0 to 0.5 during the move into the cart; CartChange doubles it to get a 0..1 lerp
    /// factor.
    /// </summary>
    protected float ItemMode_CartChangeTime = 0;
    /// <summary>
    /// Pose captured in CartIn and used as the start of the lerp into the cart.
    /// </summary>
    protected Vector3 ItemMode_CartOldPos;
    protected Quaternion ItemMode_CartOldRot;
    /// <summary>
    /// While set, hits are ignored, the base scale is 0.7 and isMove uses speed 4.5.
    /// </summary>
    private bool bShield = false;

    private bool b_damageColor = false;
    /// <summary>
    /// Holds the time the flash began, not its end; IE_DamageColor stops the flashing 2 s after it.
    /// </summary>
    private float damageColorEndTime = 0;

    private bool b_damageMove = false;
    private float damageMoveT = 0;

    /// <summary>
    /// Public flag that starts the hit pulse run by DamageScale; it clears itself when the pulse
    /// ends.
    /// </summary>
    public bool b_damageScale = false;
    private float damageScaleT = 0;


    /// <summary>
    /// Click squash state: progress ClickScaleT runs up to ClickScaleEndTime, and b_ClickPlayEnd
    /// marks the final bounce.
    /// </summary>
    private bool b_ClickScale = false;
    private bool b_ClickPlayEnd = false;
    private float ClickScaleT = 0;
    private float ClickScaleEndTime = 0;
    private float ClickScaleValue = 0;



    /// <summary>
    /// Set by OnFinish and cleared only by IE_AttackThrowFinish; while set, attacks, skills and
    /// cart pickup are blocked.
    /// </summary>
    protected bool b_Finish = false;

    protected bool b_Crazy = false;
    /// <summary>
    /// fCrazyTime is the start time and fCrazyEndTime the length in seconds; fCrazyAttackTime
    /// builds up between volleys.
    /// </summary>
    private float fCrazyTime = 0;
    private float fCrazyAttackTime = 0.4f;
    private float fCrazyEndTime = 0;
    private float fCrazyMoveSpeed = 0f;


    /// <summary>
    /// Costume_Num chooses the helmet, weapon and throw prefabs; the two color fields choose a
    /// material variant from 0 to 4.
    /// </summary>
    public int Costume_Num = 0;
    public int Costume_Color_A = 0;
    public int Costume_Color_W = 0;

    private bool bJump = false;
    private float jumpT = 0;
    /// <summary>
    /// A jump lasts jumpEndTime seconds and reaches jumpY units high.
    /// </summary>
    private float jumpEndTime = 0.5f;
    private float jumpY = 0.5f;


    private bool bBuff = false;
    /// <summary>
    /// Seconds since OnBuff; the buff ends after 30.
    /// </summary>
    private float fBuffTime = 0;

    /// <summary>
    /// Setting TargetPos to the current position stops isMove from walking on the first frame, and
    /// seeding oldPlayerPos stops isCameraMove from jumping the camera. Needs Forward, Mtl_Player
    /// and Manager.Instance.GameCamera to be assigned.
    /// </summary>
    private void Start ()
    {
        TargetPos = transform.position;        
        TargetDir = Vector3.Normalize(Forward.position - transform.position);
        transform.localScale = new Vector3(1, 1, 1);

        DamageColorReset();

        oldCameraPos =transform.position- Manager.Instance.GameCamera.transform.position;
        PlayerMoveSpeedClone = PlayerMoveSpeed;

        oldPlayerPos = transform.position;
    }

    protected virtual void Update()
    {
        // Runs before the death and mode checks, so the camera keeps following even while the
        // player is dead or paused.
        isCameraMove();

        if (State == STATE.death || currentHp <= 0) return;
        if (Manager.Instance.GameMode != Manager.GAMEMODE.Play &&
            Manager.Instance.GameMode != Manager.GAMEMODE.Clear &&
            Manager.Instance.GameMode != Manager.GAMEMODE.TutorialPlay) return;

        // The counter counts from 0 to 11, so targeting and attacking run on one frame in twelve;
        // this also caps how often Attack can fire.
        if (nCheckFrame_Target > 10)
        {
            // No normal attacks while crazy. With no target left, a pending knight lunge is turned
            // into a move to the attack point and its flag is cleared so normal walking resumes.
            if (Targeting() && !b_Crazy)
            {
                Attack();
            }
            else if (bKnight_attack)
            {
                SetTargetPos(TM_AttackPoint.position);
                bKnight_attack = false;
            }
            nCheckFrame_Target = 0;
        }
        else
        {
            nCheckFrame_Target++;
        }

        // The order matters: the dodge and cart transitions run before isMove changes State,
        // isJump writes the height after isMove has moved, and GroundLimit clamps what all of them
        // did.
        CartChange();
        Autoheal();
        DodgePlay();
        CrazyPlay();
        isHpCheck();
        isBuff();
        isMove();
        isMonsterSlow();
        FootPrint_Del();
        isClickScale();
        isJump();
        DamageScale();
        ItemMode_ChangePugg();
        ItemMode_Magnet();
        ItemMode_Cart();
        GroundLimit();
    }

    private int nCheckFrame_Target = 0;
    private Vector3 oldCameraPos;
    private Vector3 oldPlayerPos;

    /// <summary>
    /// Calling this again while the buff runs restarts the 30 s timer.
    /// </summary>
    public void OnBuff()
    {
        bBuff = true;
        fBuffTime = 0;
    }

    private void isBuff()
    {
        if (!bBuff) return;

        fBuffTime += Time.deltaTime;
        // Sends the 30 s length and the elapsed time to the UI every frame.
        Ngui.Instance.ui_BuffTimer(30, fBuffTime);
        if (fBuffTime > 30)
        {
            bBuff = false;
            PlayerState.Instance.OffBuff();
        }
    }


    /// <summary>
    /// The camera moves a tenth of the player's horizontal movement each frame: a step of 1 unit
    /// along x moves the camera 0.1, and height changes are ignored.
    /// </summary>
    private void isCameraMove()
    {
        Vector3 cameraPos_ = (transform.position - oldPlayerPos) * 0.1f;
        cameraPos_.y = 0;
        Manager.Instance.GameCamera.transform.position += cameraPos_;
        oldPlayerPos = transform.position;
    }

    public void TutoCostume()
    {
    }

    /// <summary>
    /// Outside preview, each tier is how far the weapon or armor level is above the costume's
    /// points, divided by 5 and clamped to 0..4: weapon level 23 against 5 points gives 18 / 5 = 3.
    /// Preview uses tier 0 with the given costume number. The old pieces are destroyed and new ones
    /// are built from resource paths using these numbers.
    /// </summary>
    public virtual void SetCostume(bool _preview = false, int _num = 0)
    {
        // 공격력 방어력에 따라서 
        if (!_preview)
        {
            int cos = csKey.GetSelectCostume();
            int costPoint = csKey.GetCostume(cos);

            int weaponeValue = csKey.GetWeapone_Lv() - costPoint;
            int armorValue = csKey.GetArmor_Lv() - costPoint;

            if (weaponeValue < 0) Costume_Color_W = 0;
            else
            {
                Costume_Color_W = weaponeValue / 5;
                if (Costume_Color_W > 4) Costume_Color_W = 4;
            }
            if (armorValue < 0) Costume_Color_A = 0;
            else
            {
                Costume_Color_A = armorValue / 5;
                if (Costume_Color_A > 4) Costume_Color_A = 4;
            }

            Costume_Num = cos;
        }
        else
        {
            Costume_Color_A = 0;
            Costume_Color_W = 0;
            Costume_Num = _num;
        }


            // 방어구, 무기 이전 것 있으면 지움.
            for (int i = 0; i < 2; i++)
            {
                // Destroy only takes effect at the end of the frame, so childCount does not change
                // during the loop and each old child is visited.
                for (int j = 0; j < TM_Head[i].childCount; j++)
                {
                    Destroy(TM_Head[i].GetChild(j).gameObject);
                }
                for (int j = 0; j < TM_R_Hand[i].childCount; j++)
                {
                    Destroy(TM_R_Hand[i].GetChild(j).gameObject);
                }
            }


        // Builds a helmet and a weapon for both rigs; only rig 0's materials go into Mtl_Player
        // and only its weapon becomes go_Weapon.
        for (int i = 0; i < 2; i++)
        {
            // 방어구
            GameObject Helmet = (GameObject)Instantiate(Resources.Load("PREFAB/Weapon/item_helmet" + Costume_Num), transform.position, Quaternion.identity);
            Helmet.transform.parent = TM_Head[i];
            Helmet.transform.localPosition = new Vector3(0, 0, 0);
            Helmet.transform.localRotation = new Quaternion(0, 0, 0, 1);
            Helmet.transform.localScale = new Vector3(1, 1, 1);


            // Reading renderer.material gives a per-renderer material instance, so later tinting
            // through Mtl_Player changes only this piece.
            Helmet.renderer.material = (Material)Resources.Load("FBX/item/Materials/Costume_" + Costume_Num + "_" + Costume_Color_A);
            if (i == 0)
            {
                Mtl_Player[1] = Helmet.renderer.material;
            }
            // 무기
            GameObject Weapon = (GameObject)Instantiate(Resources.Load("PREFAB/Weapon/item_weapon" + Costume_Num), transform.position, Quaternion.identity);
            Weapon.transform.parent = TM_R_Hand[i];
            Weapon.transform.localPosition = new Vector3(0, 0, 0);
            Weapon.transform.localRotation = new Quaternion(0, 0, 0, 1);
            Weapon.transform.localScale = new Vector3(1, 1, 1);
            Weapon.renderer.material = (Material)Resources.Load("FBX/item/Materials/Costume_" + Costume_Num + "_" + Costume_Color_W);
            if (i == 0)
            {
                go_Weapon = Weapon;

                Mtl_Player[2] = Weapon.renderer.material;
            }
        }


    }


    /// <summary>
    /// Once more than 5 s pass without a hit, adds the heal stat and clamps to HP: HP 50, current
    /// 40, heal 3 gives 43. At full HP it refills SP instead.
    /// </summary>
    public void Autoheal()
    {
        HpAutohealT += Time.deltaTime;
        if (currentHp < HP)
        {
            if (HpAutohealDeley < HpAutohealT)
            {
                currentHp += PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.heal);
                if (currentHp > HP) currentHp = HP;
                HpAutohealT = 0;
                Ngui.Instance.ui_HP(HP, currentHp);
            }            
        }
        else { currentSp = SP; }
    }

    public void OnRevival()
    {
        Manager.Instance.AddKey_StageMission("Ravival");

        // Cancels pending hits, the death timer, flashing and the shield timer. This is why
        // bShield is cleared by hand before a new 2 s shield starts.
        StopAllCoroutines();
        DamageColorReset();
        SkillChange.Instance.Initialize();
        SetHp(PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.hp), true);
        currentHp = HP;
        Ngui.Instance.ui_HP(HP, currentHp);
        State = STATE.idle;
        // Game mode goes back to Play both in Manager and in the saved key, and SkillChange is
        // reset and reactivated.
        Manager.Instance.GameMode = Manager.GAMEMODE.Play;
        csKey.SetInt("PP_GAMEMODE", (int)Manager.GAMEMODE.Play);
        AnimationUpdate();

        bShield = false;
        OnShield(2f);
        SkillChange.Instance.ui_Active();

    }

    /// <summary>
    /// Shrinks the player to 0.7 for the duration. Every call starts its own timer, and whichever
    /// timer ends first restores the scale and clears the flag.
    /// </summary>
    private void OnShield(float _time)
    {
        bShield = true;
        transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        StartCoroutine(IE_ShieldIng(_time));
    }

    private IEnumerator IE_ShieldIng(float deley)
    {
        yield return new WaitForSeconds(deley);

        transform.localScale = new Vector3(1, 1, 1);
        bShield = false;
    }

    /// <summary>
    /// Sets the values directly: no clamping to HP or SP and no UI update.
    /// </summary>
    public void SetCurrntHp_Sp(int _hp, int _sp)
    {
        currentHp = _hp;
        currentSp = _sp;
    }

    /// <summary>
    /// Gives "current HP/current SP", for example "40/100".
    /// </summary>
    public string GetCurrentHp_Sp()
    {
        return currentHp.ToString() + "/" + currentSp.ToString();        
    }


    /// <summary>
    /// With _init the player is set to full health; otherwise health is only clamped down: lowering
    /// HP from 100 to 80 with 95 current leaves 80.
    /// </summary>
    public void SetHp(int _n,bool _init)
    {
        HP = _n;
        if (_init)
        {
            currentHp = HP;
        }
        else
        {
            if (currentHp > HP) currentHp = HP;
        }
        Ngui.Instance.ui_HP(HP, currentHp);
    }

    public void SetSp(int _n)
    {
        SP = _n;
        currentSp = _n;
    }

    /// <summary>
    /// Does nothing once health is 0 or less, so potions cannot revive; healing is capped at HP.
    /// </summary>
    public void ItemMode_Potion(int _value)
    {
        if (currentHp <= 0) return;

        currentHp += _value;
        if (currentHp > HP) currentHp = HP;
        FX.Instance.Play(transform.position, FX.LIST.Heal,transform);
        Ngui.Instance.ui_HP(HP, currentHp);
    }

    /// <summary>
    /// GroundMin and GroundMax carry x in .x and z in .y; only x and z are clamped, so the height
    /// is left alone.
    /// </summary>
    private void GroundLimit()
    {
        float x_ = transform.position.x;
        float z_ = transform.position.z;

        if(x_ > Manager.Instance.GroundMax.x) x_ = Manager.Instance.GroundMax.x;
        if(x_ < Manager.Instance.GroundMin.x) x_ = Manager.Instance.GroundMin.x;
        if(z_ > Manager.Instance.GroundMax.y) z_ = Manager.Instance.GroundMax.y;
        if(z_ < Manager.Instance.GroundMin.y) z_ = Manager.Instance.GroundMin.y;

        transform.position = new Vector3(x_, transform.position.y,z_);
    }

    /// <summary>
    /// Only works while no finish is running. It saves the weapon material, gives it an orange
    /// finish look and attaches an effect at the weapon's first child. With _dummy the throw
    /// coroutine never starts, so b_Finish stays set.
    /// </summary>
    public void OnFinish(bool _dummy = false)
    {
        if (b_Finish) return;

        b_Finish = true;
        Mtl_Weapon = go_Weapon.renderer.materials[0];
        go_Weapon.renderer.material = (Material)Resources.Load("FBX/Materials/Mtl_Finish");
        go_Weapon.renderer.material.color = new Color(1, 0.494f, 0f);
        GameObject fx_ = (GameObject)Instantiate(Resources.Load("FX/fx_Finish_0"), go_Weapon.transform.GetChild(0).position, Quaternion.identity);
        fx_.transform.parent = go_Weapon.transform;

        if(!_dummy)StartCoroutine(IE_AttackThrowFinish());
    }


    /// <summary>
    /// Returns -1 when the player is blocked (cart, change, dodge, crazy, finish); otherwise it
    /// returns the selected number even if SkillChange refuses the skill, and in that case no skill
    /// runs. Number 4 has no action here.
    /// </summary>
    public int OnSkill()
    {
        if (ItemMode == ITEMMODE.cart || State == STATE.change) return -1;
        if (State == STATE.dodge || State == STATE.crazy) return -1;
        if (b_Finish) return -1;

        if (b_Crazy || b_Finish || bDodge) return -1;

        int skillNum = SkillChange.Instance.SelectSkillNum;
        if(SkillChange.Instance.OnSkill())
        {


            switch(skillNum)
            {
                // 구르기
                case 0:
                    OnDodge();
                    if (Manager.Instance.MultyMode != Manager.MULTI.None)
                    {
                        // Network payload "x/z/" of the current move target.
                        string pos_ = TargetPos.x + "/" + TargetPos.z + "/";
                        N_Multiplay.Instance.SendMessage(pos_, N_Multiplay.PACKAGE.PlayerDodgeStart);
                    }
                    break;
                case 1:
                    OnFinish();
                    if (Manager.Instance.MultyMode != Manager.MULTI.None)
                    {
                        string pos_ = TargetPos.x + "/" + TargetPos.z + "/";
                        N_Multiplay.Instance.SendMessage(pos_, N_Multiplay.PACKAGE.PlayerFinishStart);
                    }
                    break;
                // 휴식하기
                case 2:
                    OnHeal();
                    break;
                // 광란
                case 3:
                    OnCrazy();
                    break;
                // 순간이동
                case 5:
                    OnTeleport();
                    break; 
            }

        }

        return skillNum;
    }


    private void OnCrazy()
    {
        // fCrazyAttackTime starts at 1, above the 0.21 threshold, so the first volley fires on the
        // next CrazyPlay. With a magnet skill value above zero, 6 s of magnet mode are granted.
        b_Crazy = true;
        fCrazyTime = Time.time;
        fCrazyEndTime = 6;
        fCrazyAttackTime = 1f;
        ANI.Instance.OnCrazy();

        if (PlayerState.Instance.GetSkillValue(PlayerState.SKILLVALUE.magnet) > 0)
        {
            ItemModeTime_Maganet = 4;
            ItemMode = ITEMMODE.magnet;
            ui_ItemMode_Magnet.SetActive(true);
        }
    }
    /// <summary>
    /// Heals by the heal skill value plus SkillPower02 through ItemMode_Potion, so the cap and the
    /// dead check still apply.
    /// </summary>
    private void OnHeal(){
        ItemMode_Potion(PlayerState.Instance.GetSkillValue(PlayerState.SKILLVALUE.heal) + PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.SkillPower02));
    }


    protected Vector3 vTeleportPos;

    /// <summary>
    /// Has to be called before skill 5 is used; if it never was, OnTeleport moves to Vector3.zero.
    /// </summary>
    public void TeleportPos(Vector3 _pos)
    {
        vTeleportPos = _pos;
    }
    /// <summary>
    /// Moves the player to the stored point and resets the move target so isMove does not walk
    /// back. It hits every MOB-tagged object within 12 units, and attackT set 2 s ahead blocks
    /// normal attacks: a knight then waits 2.4 s.
    /// </summary>
    protected virtual void OnTeleport()
    {
        transform.position = vTeleportPos;
        SetTargetPos(vTeleportPos);

        Instantiate(Resources.Load("FX/fx_Teleport01"), transform.position, Quaternion.identity);
        Manager.Instance.OnCameraShake(0.3f, 0.6f);

        attackT = Time.time + 2;

        foreach (GameObject go_ in GameObject.FindGameObjectsWithTag("MOB"))
        {
            float dist = Vector3.Distance(go_.transform.position, transform.position);
            if (dist < 12)
            {
                go_.GetComponent<Monster>().Damage(PlayerState.Instance.GetSkillValue(PlayerState.SKILLVALUE.str) + PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.SkillPower05), this.gameObject, 5);
            }
        }
    }

    /// <summary>
    /// For 6 s from the start it fires a volley of two throws, 0.1 s and 0.2 s later, each time the
    /// build-up passes 0.21 s, then stops the crazy animation.
    /// </summary>
    protected void CrazyPlay()
    {
        if (!b_Crazy) return;
        if (Time.time - fCrazyTime < fCrazyEndTime)
        {
            fCrazyAttackTime += Time.deltaTime;

            if (fCrazyAttackTime > 0.21f)
            {
                StartCoroutine(IE_AttackThrowCrazy(0.1f));
                StartCoroutine(IE_AttackThrowCrazy(0.2f));
                fCrazyAttackTime = 0f;

                Manager.Instance.OnCameraShake(0.1f, 0.1f);
            }
        }
        else
        {
            b_Crazy = false;
            ANI.Instance.StopCrazy();
        }
    }


    /// <summary>
    /// Faces and locks the dash direction toward TargetPos. If TargetPos equals the position,
    /// Normalize gives a zero vector and the dodge does not move.
    /// </summary>
    public virtual void OnDodge()
    {
        if (bDodge) return;
        tDodgeTime = 0;
        bDodge = true;
        State = STATE.dodge;
        AnimationUpdate();
        TargetDir = Vector3.Normalize(TargetPos - transform.position);
        transform.LookAt(transform.position + TargetDir, Vector3.up);

        GameObject go_ = (GameObject)Instantiate(Resources.Load("FX/fx_Skill01"), transform.position, transform.rotation);
        go_.transform.parent = transform;
    }

    /// <summary>
    /// Moves 13 units/s for 0.5 s, about 6.5 units. At the end, TargetPos becomes the landing spot
    /// so isMove does not walk back, and the player turns to Forward. _dummy stops the end packet
    /// from being sent.
    /// </summary>
    protected virtual void DodgePlay(bool _dummy = false)
    {
        if (!bDodge) return;
        tDodgeTime += Time.deltaTime;
        if (tDodgeTime > 0.5f) 
        { 
            bDodge = false;
            TargetPos = transform.position;
            transform.LookAt(Forward.position, Vector3.up);
            State = STATE.idle;
            AnimationUpdate();

            if (Manager.Instance.MultyMode != Manager.MULTI.None && !_dummy)
            {
                string pos_ = transform.position.x + "/" + transform.position.z + "/";
                N_Multiplay.Instance.SendMessage(pos_, N_Multiplay.PACKAGE.PlayerDodgeEnd);
            }
        }
        else
        {
            transform.position += TargetDir * (13f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Removes each FOOTPRINT-tagged object within 0.5 units of the player.
    /// </summary>
    private void FootPrint_Del()
    {
        foreach (GameObject go_ in GameObject.FindGameObjectsWithTag("FOOTPRINT"))
        {
            float dist = Vector3.Distance(go_.transform.position, transform.position);
            if (dist < 0.5f)
            {
                Destroy(go_);
            }
        }
    }

    /// <summary>
    /// Ignored during dodge, death and the cart change. A new goal cancels a knight lunge and sets
    /// Booster to 2.
    /// </summary>
    public void SetTargetPos(Vector3 _pos)
    {
        if (State == STATE.dodge || State == STATE.death || State == STATE.change) return;

        if (bKnight_attack)
        {
            bKnight_attack = false;
        }

        Booster = 2;
        TargetPos = _pos;
        if (State != STATE.attack)
        {
            if (ItemMode == ITEMMODE.cart) ItemMode_CartSpeed = 10;
        }
    }

    // 랜덤 목표 위치 설정
    private void MoveTagetPos()
    {
        float rx_ = Random.Range(Manager.Instance.GroundMin.x, Manager.Instance.GroundMax.x);
        float rz_ = Random.Range(Manager.Instance.GroundMin.y, Manager.Instance.GroundMax.y);

        TargetPos = new Vector3(rx_, 0, rz_);

        State = STATE.move;

        AnimationUpdate();
    }

    /// <summary>
    /// First chooses the facing (cart steering, knight facing its target, crazy spinning at 500°/s,
    /// or turning toward the goal or target). Then it moves by the matching rule, and last it sets
    /// move or idle by the distance left.
    /// </summary>
    public void isMove()
    {
        if (State == STATE.dodge || State == STATE.death || State == STATE.change) return;


        // 크레이지 일 시 지속 방향 회전
        // 목표 위치를 바라본다.

        // 목표 위치.
        Vector3 PlayerPos = new Vector3(transform.position.x, 0, transform.position.z);
        Vector3 Target = new Vector3(TargetPos.x, 0, TargetPos.z);

        float moveSpeed_ = PlayerMoveSpeed;
        if (bShield) moveSpeed_ = 4.5f;





        // 목표 좌표로부터 어느만큼 떨어졌냐
        float distance = Vector3.Distance(PlayerPos, Target);
        // 목표 회전

        Quaternion rot;
        // The cart turns smoothly toward the goal and then drives straight ahead along its facing.
        if (ItemMode == ITEMMODE.cart)
        {
            rot = Quaternion.LookRotation(Target - PlayerPos, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * (moveSpeed_ * 2));
        }
        else
        {
            if (bKnight_attack)
            {
                if (TargetMob != null) transform.LookAt(TargetMob.transform.position);
            }            
            else if (b_Crazy)
            {
                transform.Rotate(0, 500 * Time.deltaTime, 0);
            }
            else
            {
                // With a target set, the player keeps facing the mob while walking toward
                // TargetPos.
                if (TargetMob == null)
                    rot = Quaternion.LookRotation(Target - PlayerPos, Vector3.up);
                else
                    rot = Quaternion.LookRotation(TargetMob.transform.position - PlayerPos, Vector3.up);
                transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * (moveSpeed_ * 2));
            }
        }


        // 목표 위치까지의 거리가 설정된 보폭보다 클 경우.
        // 캐릭터가 회피중일 경우 이동하지 않음
        if (ItemMode == ITEMMODE.cart)
        {
            // Drives at 8 units/s until within 1 unit; the height is part of this distance.
            if (Vector3.Distance(Target, transform.position) > 1)
            {
                transform.Translate(0, 0, 8 * Time.deltaTime);
            }
        }
        else
        {
            // The knight lunge moves 5 units/s only during the first 0.15 s of each 0.33 s cycle,
            // and only while more than 0.5 from the mob, which gives short steps.
            if (bKnight_attack)
            {
                if (TargetMob != null && Vector3.Distance(TargetMob.transform.position, transform.position) > 0.5f)
                {
                    Knight_attackT += Time.deltaTime;
                    if (Knight_attackT < 0.15f)
                    {
                        transform.Translate(0, 0, 5 * Time.deltaTime);
                    }

                    if (Knight_attackT > 0.33f)
                    {
                        Knight_attackT = 0;
                    }
                }
            }
            else
            {
                if (Vector3.Distance(Target, transform.position) > 0.5f)
                {
                    // Walks at speed plus Booster until within 0.5; for example 3.5 + 2 on the
                    // first frame after a click.
                    TargetDir = Vector3.Normalize(Target - transform.position);

                    Booster -= Time.deltaTime * 2;
                    if (Booster < 0) Booster = 0;

                    Vector3 mvValue = TargetDir * (moveSpeed_ + Booster) * Time.deltaTime;
                    transform.position += mvValue;
                }
            }
        }        

        // Measured in 3D against a goal at height 0, so a jump or a hit bob adds to the distance.
        if (Vector3.Distance(Target, transform.position) > 0.5f)
        {
            State = STATE.move;
        }
        else
        {
            State = STATE.idle;
        }

        AnimationUpdate();
    }

    // 근처 적 대상 삼기
    public bool Targeting()
    {
        if (State == STATE.dodge || State == STATE.death) return false;

        if (TargetMob != null)
        {
            if (Vector3.Distance(TargetMob.transform.position, transform.position) > TargetingArea)
            {
                TargetMob = null;
            }
            else if (!TargetMob.activeSelf)
            {
                TargetMob = null;
            }
        }

        GameObject nearestGo = null;
        List<GameObject> nearestList = new List<GameObject>();

        // Sets a ceiling of 100 on the nearest-distance search.
        float orgDist = 100;
        foreach (GameObject mob in GameObject.FindGameObjectsWithTag("MOB"))
        {
            // 그라운드 밖에 것들은 빼야됨.
            bool inGround_ = false;
            float mobPos_x = mob.transform.position.x;
            float mobPos_z = mob.transform.position.z;
            float distVec_ = 0;

            if (AttackType == ATTACKTYPE.archer)
            {
                distVec_ = Vector3.Distance(mob.transform.position, transform.position);
            }
            else if(AttackType == ATTACKTYPE.knight)
            {
                distVec_ = Vector3.Distance(mob.transform.position, transform.position);
            }
            // Each mob is given its distance to the player on every scan, even mobs outside the
            // ground.
            mob.GetComponent<Monster>().SetDist(distVec_);

            if(mobPos_x < Manager.Instance.GroundMax.x && mobPos_x > Manager.Instance.GroundMin.x &&
                mobPos_z < Manager.Instance.GroundMax.y && mobPos_z > Manager.Instance.GroundMin.y)
            {
                inGround_ = true;
            }

            if (inGround_)
            {
                if (distVec_ < AttackDist && TargetMob == null && distVec_ < orgDist) { orgDist = distVec_; nearestGo = mob; }

                if (distVec_ < (TargetingArea + 1)) nearestList.Add(mob);
            }
        }

        if (nearestGo != null) TargetMob = nearestGo;

        if (TargetMob != null)
        {
            TargetMob_two = null;
            // Needs at least one more candidate and the doble stat. It picks the candidate with
            // the largest angle from the main target that is still under 90°: at 30° and 80°, the
            // one at 80° wins.
            if(nearestList.Count > 1 && PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.doble) > 0)
            {
                nearestList.Remove(TargetMob);

                float maxAngle_ = 0;
                GameObject secondMob_ = null;
                foreach(GameObject mob_ in nearestList) {

                    float angle_ = Vector3.Angle(TargetMob.transform.position - transform.position, mob_.transform.position - transform.position);

                    if(angle_ < 90 && angle_ > maxAngle_)
                    {
                        secondMob_ = mob_;
                        maxAngle_ = angle_;
                    }
                }
                if (secondMob_ != null) TargetMob_two = secondMob_;
            }

            // An idle archer turns toward its target at three times the move speed; knights and
            // carts are left as they are.
            if (ItemMode != ITEMMODE.cart && State == STATE.idle && AttackType != ATTACKTYPE.knight)
            {
                Quaternion rot = Quaternion.LookRotation(TargetMob.transform.position - transform.position, Vector3.up);
                transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * (PlayerMoveSpeed * 3));
            }
            return true;
        }
        return false;
    }

	private void LateUpdate()
	{
	}

    /// <summary>
    /// For 0.5 s it blends the position and rotation toward the cart and the scale from 1 toward
    /// 1.3. After that it snaps to the cart, attaches the cart as a child, sets the goal at Forward
    /// and returns to idle.
    /// </summary>
    protected void CartChange()
    {
        if (State != STATE.change) { return; }

        ItemMode_CartChangeTime += Time.deltaTime;
        if (ItemMode_CartChangeTime > 0.5f)
        {
            transform.position = go_Cart.transform.position;
            Ngui.Instance.ui_CartInHide();
            go_Cart.transform.parent = transform;
            TargetPos = Forward.position;
            State = STATE.idle;
        }
        else
        {
            transform.position = Vector3.Lerp(ItemMode_CartOldPos, go_Cart.transform.position, ItemMode_CartChangeTime * 2);
            transform.rotation = Quaternion.Lerp(ItemMode_CartOldRot, go_Cart.transform.rotation, ItemMode_CartChangeTime * 2f);
            transform.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(1.3f, 1.3f, 1.3f), ItemMode_CartChangeTime * 2);
        }
    }

    /// <summary>
    /// Taking the tag off the cart stops it from triggering again. The cart lasts 15 s, and magnet
    /// mode is replaced by cart mode.
    /// </summary>
    private void CartIn(GameObject _cart)
    {
        if (ItemMode != ITEMMODE.cart && State != STATE.change)
        {
            ui_ItemMode_Magnet.SetActive(false);
            ItemMode_CartOldPos = transform.position;
            ItemMode_CartOldRot = transform.rotation;
            ItemMode = ITEMMODE.cart;
            State = STATE.change;
            go_Cart = _cart;
            _cart.tag = "Untagged";
            ItemMode_CartTime = 15;
            ItemMode_CartAlarm = false;
            ItemMode_CartChangeTime = 0;
        }
    }

    /// <summary>
    /// The tag is removed before opening so that later trigger calls cannot open the box twice.
    /// </summary>
    public void CollBonusBox(Transform _coll)
    {
        _coll.tag = "Untagged";
        _coll.GetComponent<BonusItem>().ItemOpen();
    }


    // 아이템 수집
    public void CollItem(Transform _coll)
    {
        Item.TYPE type = _coll.GetComponent<Item>().On();

        switch (type)
        {
            case Item.TYPE.money:
                break;
            case Item.TYPE.magnet:
                if (ItemMode == ITEMMODE.cart || State == STATE.change) return;
                ItemModeTime_Maganet = 0;
                ItemMode = ITEMMODE.magnet;
                ui_ItemMode_Magnet.SetActive(true);
                break;
            case Item.TYPE.hp_potion:
                _coll.transform.parent = transform;
                ItemMode_Potion((int)(HP * 0.333f));
                break;
            case Item.TYPE.sp_potion:
                _coll.transform.parent = transform;
                break;
            case Item.TYPE.rarebox:
                break;
            case Item.TYPE.puggbox:
                OnItemMode_ChangePugg();
                break;
        }
    }

    /// <summary>
    /// In the cart, a mob whose name lacks "_big" takes 99999 and a big mob takes the strength
    /// stat. A dodge hit deals skill strength plus SkillPower00 and triples the mob's knockback
    /// value first. ATTACKPOINT colliders deal the Power of their parent Monster.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == "MOB")
        {
            if (ItemMode == ITEMMODE.cart)
            {
                if (col.transform.name.IndexOf("_big") == -1)
                {
                    col.GetComponent<Monster>().Damage(99999, this.gameObject, 0);
                }
                else
                {
                    int power_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str);
                    col.GetComponent<Monster>().Damage(power_, this.gameObject,0);
                }
                
                Manager.Instance.OnCameraShake(0.05f, 0.05f);
            }

            if (State == STATE.dodge)
            {
                int power_ = PlayerState.Instance.GetSkillValue(PlayerState.SKILLVALUE.str) + PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.SkillPower00);
                Monster mob_ = col.GetComponent<Monster>();
                mob_.DamageMoveValue *= 3;
                mob_.Damage(power_, 0f, this.gameObject,1);
                Manager.Instance.AddDamageText(col.transform.position, power_);
                Manager.Instance.OnCameraShake(0.2f, 0.2f);
            }
        }
        else if (col.tag == "CART")
        {
            // A cart can only be boarded when no cart, change, crazy, finish or dodge is active;
            // its DestroyTime is disabled so it stays while in use.
            if (ItemMode == ITEMMODE.cart || State == STATE.change) return;
            if (b_Crazy || b_Finish || bDodge) return;

            ANI.Instance.SetCart(true);
            col.GetComponent<DestroyTime>().enabled = false;
            CartIn(col.gameObject);
        }
        else if (col.tag == "ITEM")
        {
            CollItem(col.transform);
        }
        else if(col.tag == "BONUSBOX")
        {
            CollBonusBox(col.transform);
        }
        else if (col.tag == "ATTACKPOINT")
        {
            Damage(col.transform.parent.GetComponent<Monster>().Power, 0);
        }
    }

    /// <summary>
    /// Standing in a slow debuff sets speed to 1. Speed returns to 3.5 only when a later stay call
    /// comes from a collider that is not a debuff while speed is exactly 1.
    /// </summary>
    private void OnTriggerStay(Collider collision)
    {
        bool debuff = false;
        if (collision.tag == "DEBUFF" && ItemMode != ITEMMODE.cart)
        {
            debuff = true;
            if (collision.GetComponent<Debuff>().Type == Debuff.TYPE.slow) PlayerMoveSpeed = 1;
        }
        if (!debuff && ItemMode != ITEMMODE.cart && PlayerMoveSpeed == 1)
        {
            PlayerMoveSpeed = 3.5f;
        }
    }

    /// <summary>
    /// slow gives 1 s at speed 1 and then sets 3.5 outright; full does nothing.
    /// </summary>
    private void OnDebuff(Debuff.TYPE _type)
    {
        switch (_type)
        {
            case Debuff.TYPE.slow:
                StartCoroutine(IE_Debuff_Slow(1));
                break;
            case Debuff.TYPE.full:
                break;
        }

    }

    private IEnumerator IE_Debuff_Slow(float deley)
    {
        PlayerMoveSpeed = 1;
        yield return new WaitForSeconds(deley);
        PlayerMoveSpeed = 3.5f;
    }


    /// <summary>
    /// Blinks the object on and off with gaps shrinking by 0.02 s: 0.3, 0.28, 0.26 and so on down
    /// to a floor of 0.2. It stops once the object is destroyed, because Unity's null check then
    /// fails.
    /// </summary>
    private IEnumerator IE_Alarm(GameObject _go, float deley)
    {
        yield return new WaitForSeconds(deley);

        if (_go != null)
        {
            _go.SetActive(!_go.activeSelf);
            float v_ = deley - 0.02f;
            if (v_ < 0.2f) v_ = 0.2f;
            StartCoroutine(IE_Alarm(_go, v_));
        }
    }


    /// <summary>
    /// Progress grows 20 per second: it rises to DamageMoveValue over the first 0.05 s, falls back
    /// over the next 0.05 s and ends past 2.1. It sets the absolute height, not an offset.
    /// </summary>
    private void DamageMove()
    {
        if (b_damageMove)
        {
            damageMoveT += Time.deltaTime * 20;
            float y = 0;

            if (damageMoveT <= 1)
            {
                y = Mathf.Lerp(0, DamageMoveValue, damageMoveT);
            }
            else
            {
                y = Mathf.Lerp(DamageMoveValue, 0, damageMoveT - 1);
            }

            if (damageMoveT > 2.1)
            {
                b_damageMove = false;
                damageMoveT = 0;
                y = 0;
            }
            transform.position = new Vector3(transform.position.x, y, transform.position.z);
        }        
    }

    /// <summary>
    /// Ignored in cart mode. Every call restarts the squash from zero with the given length, size
    /// and bounce flag.
    /// </summary>
    public void OnClickScale(float _endTime, bool _playEnd ,float _size)
    {
        if (ItemMode == ITEMMODE.cart || State == STATE.change) return;

        

        if (b_ClickScale)
        {
            ClickScaleEndTime = ClickScaleEndTime * 0.5f;
        }



        b_ClickScale = true;
        ClickScaleSize = _size;
        ClickScaleEndTime = _endTime;
        b_ClickPlayEnd = _playEnd;
        ClickScaleT = 0;
    }

    /// <summary>
    /// Progress grows 5 per second. With _endTime 1, y rises over progress 0..0.5 and falls over
    /// 0.5..1. A first squash that ends starts a second one at 0.4 times the size with the bounce
    /// flag set, so one click gives two bounces.
    /// </summary>
    private void isClickScale()
    {
        if (b_ClickScale)
        {
            ClickScaleT += Time.deltaTime * 5;
            float y = 0;
            if (ClickScaleT < ClickScaleEndTime * 0.5f)
            {
                y = Mathf.Lerp(0, ClickScaleSize, ClickScaleT * 3);
            }
            else if (ClickScaleT < ClickScaleEndTime)
            {
                y = Mathf.Lerp(ClickScaleSize, 0, (ClickScaleT - (ClickScaleEndTime * 0.5f)) * 2);
            }

            if (ClickScaleT > ClickScaleEndTime)
            {
                b_ClickScale = false;
                ClickScaleT = 0;
                ClickScaleValue = 0;
                y = 0;

                if (!b_ClickPlayEnd)
                {
                    OnClickScale(ClickScaleEndTime, true, ClickScaleSize*0.4f);
                }
            }

            if (bShield)
            {
                transform.localScale = new Vector3(0.7f + y, 0.7f - y,0.7f + y);
            }
            else
            {
                // Widens by y and shortens by 1.3·y: y = 0.3 gives scale (1.3, 0.61, 1.3). Under a
                // shield the base is 0.7 and height shrinks by only y.
                transform.localScale = new Vector3(1f + y, 1f - (y * 1.3f), 1f + y);
            }
        }
    }



    /// <summary>
    /// Starting at 3 means the first slow happens as soon as the slow stat is above zero; after
    /// that, once every 3 s.
    /// </summary>
    private float fMonsterSlowDeley = 3f;
    private void isMonsterSlow()
    {
        int power_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.slow);
        if (power_ <= 0) return;

        fMonsterSlowDeley += Time.deltaTime;
        if (fMonsterSlowDeley < 3)
        {
            return;
        }
        else
        {
            fMonsterSlowDeley = 0f;
        }
        

        for(int i = 0; i < GameObject.FindGameObjectsWithTag("MOB").Length; i++)
        {
            // Slows indices 0 through (int)(power·0.5), both included: power 4 slows 3 mobs and
            // attaches an effect 0.5 above each.
            if (i > (int)(power_ * 0.5f)) break;
            else
            {
                GameObject.FindGameObjectsWithTag("MOB")[i].GetComponent<Monster>().OnSlow();
                GameObject go_ = (GameObject)Instantiate(Resources.Load("FX/fx_Slow01"), Vector3.zero, Quaternion.identity);
                go_.transform.parent = GameObject.FindGameObjectsWithTag("MOB")[i].transform;
                go_.transform.localPosition = new Vector3(0, 0.5f, 0);
            }
        }
    }

    private float fChangePuggTime = 0f;
    private float fChangePuggDeley = 0f;

    /// <summary>
    /// Ignored while a jump is running; OnJump does not check any other state.
    /// </summary>
    public void OnJump()
    {
        if (bJump) return;
        bJump = true;
        jumpT = 0;
    }

    private void isJump()
    {
        if (!bJump) return;

        jumpT += Time.deltaTime;
        // The height follows sin(π·t/0.5): it peaks at t = 0.25 with 0.5 units and comes back to 0
        // at 0.5 s. Speed gets a bonus of 0.5 − t, for example +0.25 at the peak.
        float ang = jumpT * (180 / jumpEndTime);
        float y = Mathf.Sin(Mathf.PI * (ang / 180f));
        if (y <= 0) y = 0;

        if (jumpT < jumpEndTime)
        {
            PlayerMoveSpeed = PlayerMoveSpeedClone + (jumpEndTime * 1 - jumpT);
            transform.position = new Vector3(transform.position.x, y * jumpY, transform.position.z);
        }
        else
        {
            bJump = false;
            PlayerMoveSpeed = PlayerMoveSpeedClone;
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }
    }

    /// <summary>
    /// Progress grows 10 per second: the scale rises 1 → 1.3 over 0.1 s, falls back over 0.1 s, and
    /// once it passes 2.1 the flag clears and the scale is set to 1.
    /// </summary>
    private void DamageScale()
    {
        if (b_damageScale)
        {
            damageScaleT += Time.deltaTime * 10;
            float y = 0;

            if (damageScaleT <= 1)
            {
                y = Mathf.Lerp(1, DamageScaleValue, damageScaleT);
            }
            else
            {
                y = Mathf.Lerp(DamageScaleValue, 1, damageScaleT - 1);
            }

            if (damageScaleT > 2.1)
            {
                b_damageScale = false;
                damageScaleT = 0;
                y = 1;
            }
            transform.localScale = new Vector3(y, y, y);
        }
    }

    /// <summary>
    /// Ignored while a flash is running. It tints all materials pink, and after 0.2 s
    /// IE_DamageColor takes over.
    /// </summary>
    private void DamageColor()
    {
        if (b_damageColor) return;
        b_damageColor = true;
        damageColorEndTime = Time.time;
        for (int i = 0; i < Mtl_Player.Length; i++)
        {
            Mtl_Player[i].color = new Color(1, 0.7f, 0.7f ,1);
        }
        StartCoroutine(IE_DamageColor(0.2f));
    }
    public void DamageColorReset()
    {
        for (int i = 0; i < Mtl_Player.Length; i++)
        {
            Mtl_Player[i].color = new Color(1, 1, 1);
        }
    }

    private IEnumerator IE_DamageColor(float deley)
    {
        yield return new WaitForSeconds(deley);
        // Switches between red and white by checking whether green is exactly 0.3, and stops about
        // 2 s after the flash began with white and the flag cleared.
        bool red = Mtl_Player[0].color.g == 0.3f ? false : true;
        for (int i = 0; i < Mtl_Player.Length; i++)
        {
            if (red) Mtl_Player[i].color = new Color(1, 0.3f, 0.3f, 1);
            else Mtl_Player[i].color = new Color(1, 1, 1,1);
        }
        if (Time.time - damageColorEndTime > 2)
        {
            for (int i = 0; i < Mtl_Player.Length; i++)
            {
                Mtl_Player[i].color = new Color(1, 1, 1);
            }
            b_damageColor = false;
        }
        else
        {
            StartCoroutine(IE_DamageColor(deley));
        }
    }

    /// <summary>
    /// Starts blinking the cart when under 3 s remain. When time runs out it restores the scale,
    /// ends the cart animation, clears the item mode and destroys the cart.
    /// </summary>
    protected virtual void ItemMode_Cart()
    {
        if (ItemMode == ITEMMODE.cart)
        {
            ItemMode_CartTime -= Time.deltaTime;
            if (ItemMode_CartTime < 3 && !ItemMode_CartAlarm)
            {
                ItemMode_CartAlarm = true;
                StartCoroutine(IE_Alarm(go_Cart, 0.3f));
            }
            if (ItemMode_CartTime < 0)
            {
                transform.localScale = new Vector3(1, 1, 1);
                ANI.Instance.SetCart(false);
                ItemMode = ITEMMODE.none;
                Destroy(go_Cart);
                FX.Instance.Spawn(transform.position, FX.FXList.partnerDeath);
            }
        }
    }

    /// <summary>
    /// Opens a 3 s window, counted by ItemMode_ChangePugg.
    /// </summary>
    private void OnItemMode_ChangePugg()
    {
        bChangePugg = true;
        fChangePuggTime = 0;
        fChangePuggDeley = 0;
    }
    private bool bChangePugg = false;
    /// <summary>
    /// Every 0.1 s it converts at most one mob whose name lacks both "mob_Pugg01" and "_big": it
    /// hides the mob, spawns a replacement at the same spot under the mob parent with Recycle off,
    /// and adds smoke. That is at most about 30 conversions in the window.
    /// </summary>
    private void ItemMode_ChangePugg()
    {
        if (!bChangePugg) return;

        fChangePuggTime += Time.deltaTime;
        fChangePuggDeley += Time.deltaTime;

        if (fChangePuggTime > 3)
        {
            bChangePugg = false;
            return;
        }
        else
        {
            if (fChangePuggDeley > 0.1f)
            {
                fChangePuggDeley = 0;
                foreach (GameObject go_ in GameObject.FindGameObjectsWithTag("MOB"))
                {
                    if (go_.name.IndexOf("mob_Pugg01") == -1 && go_.name.IndexOf("_big") == -1)
                    {
                        Vector3 pos_ = go_.transform.position;
                        go_.SetActive(false);
                        GameObject go = (GameObject)Instantiate(Resources.Load("PREFAB/mob_Pugg01_stupid"), pos_, Quaternion.identity);
                        go.transform.parent = Manager.Instance.go_MobParent;
                        go.GetComponent<Monster>().Recycle = false;

                        Instantiate(Resources.Load("FX/fx_Smoke01"), pos_, Quaternion.identity);

                        return;
                    }
                }
            }
            return;            
        }
    }

    /// <summary>
    /// Magnet mode ends once its timer passes 10 and hides its UI.
    /// </summary>
    protected virtual void ItemMode_Magnet()
    {
        if (ItemMode == ITEMMODE.magnet)
        {
            ItemModeTime_Maganet += Time.deltaTime;
            if (ItemModeTime_Maganet > 10)
            {
                ui_ItemMode_Magnet.SetActive(false);
                ItemMode = ITEMMODE.none;
                return;
            }            
        }
    }

    /// <summary>
    /// Only in Play mode: the warning background shows below 30% of HP, so HP 100 with 29 current
    /// shows it.
    /// </summary>
    private void isHpCheck()
    {
        if (Manager.Instance.GameMode != Manager.GAMEMODE.Play) return;

        if (currentHp < HP * 0.3f)
        {
            Ngui.Instance.ui_DamageBG(true);
        }
        else
        {
            Ngui.Instance.ui_DamageBG(false);
        }
    }

    /// <summary>
    /// Hits are ignored in the lobby, in the cart, under a shield, while dead or while dodging.
    /// Damage is reduced by defense with a floor of 1: 10 against 3 gives 7, and 5 against 7 gives
    /// 1. The heal timer resets now and health falls after the delay.
    /// </summary>
    public void Damage(int n, float deley)
    {
        if (Manager.Instance.GameMode == Manager.GAMEMODE.Lobby) return;
        if (ItemMode == ITEMMODE.cart) return;
        if (bShield) return;
        if (State == STATE.death || State == STATE.dodge) return;



        int power_ = n - PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.def) <= 0 ? 1 : n - PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.def);

        HpAutohealT = 0;
        StartCoroutine(IE_Damage(power_, deley));
    }

    private IEnumerator IE_Damage(int n, float deley)
    {
        // The shield and death are checked again after the delay, because either may have changed
        // while waiting.
        yield return new WaitForSeconds(deley);
        if (!bShield && State != STATE.death)
        {
            currentHp -= n;
            // Tutorial play never lets health drop below 10, so the player cannot die there.
            if (Manager.Instance.GameMode == Manager.GAMEMODE.TutorialPlay && currentHp < 10) currentHp = 10;
            // 플레이어 피격로직
            DamageColor();
            Ngui.Instance.ui_HP(HP, currentHp);

            // 충격파
            Manager.Instance.OnCameraShake(0.2f, 0.4f);

            FX.Instance.Spawn(transform.position, "fx_HitMonster02");

            Vector3 dmgPos_ = transform.position;
            dmgPos_.y += 1;
            GameObject dmg_ = (GameObject)Instantiate(Resources.Load("PREFAB/ui_PlayerdamageText"), dmgPos_, Quaternion.identity);

            dmg_.GetComponent<FollowText>().Pos_Target = dmgPos_;
            dmg_.transform.localRotation = new Quaternion(1f, 0, 0, 1);
            dmg_.transform.GetChild(0).GetComponent<UILabel>().text = "-" + n;
            dmg_.GetComponent<FollowText>().gameCamera = Manager.Instance.GameCamera.camera;

            // 사망 .. 및 사망 후 로 직
            if (currentHp <= 0)
            {
                Ngui.Instance.ui_ShowGameText(Ngui.GAMETEXT.gameover, -1); 
                Manager.Instance.AddKey_StageInfo();
                Manager.Instance.SendData(Manager.SEND.Death);
                csKey.Set_MissionData("Death");

                // 플레이어 사망처리 실행
                DamageColorReset();
                StartCoroutine(IE_Death(2));
                csKey.SetCurrentStage(0);
                State = STATE.death;
                ANI.Instance.Play(ANI.AniList.death);
                AnimationUpdate();
            }
            else
            {
                OnShield(1f);
            }
        }
    }

    /// <summary>
    /// After 2 s, if the player is still dead and not yet in Death mode, it opens the revival
    /// window and saves win_Revival as the mode.
    /// </summary>
    private IEnumerator IE_Death(float deley)
    {
        yield return new WaitForSeconds(deley);

        if (currentHp <= 0 && Manager.Instance.GameMode != Manager.GAMEMODE.Death)
        {
            Manager.Instance.GameMode = Manager.GAMEMODE.Death;
            csKey.SetInt("PP_GAMEMODE", (int)Manager.GAMEMODE.win_Revival);
            Ngui.Instance.win_RevivalOpen();
        }
    }

    /// <summary>
    /// Set when a knight attacks, and cleared by SetTargetPos or by Update once no target is left;
    /// Knight_attackT times the lunge steps in isMove.
    /// </summary>
    bool bKnight_attack = false;
    float Knight_attackT = 0;
    int Knight_Combo = 0;


    // 광역 베기에 해당하는 것.
    // 근접 공격.
    protected virtual void Attack()
	{
        // The knight needs 0.4 s since the last landed attack. The archer uses the next delay in
        // its cycle, and the index moves on even if the throw does not happen afterward.
        if (b_Finish) return;
		if (ItemMode == ITEMMODE.cart || State == STATE.change || State == STATE.death) return;

        bool bAttack = false;

        // Wraps the index before it is read, so attackDeley[attackDeleyNum] never goes past the
        // end.
        if (attackDeleyNum >= attackDeley.Length) attackDeleyNum = 0;

        if (AttackType == ATTACKTYPE.knight)
        {
            if(Time.time - attackT < 0.4f) return;
        }
        else if (AttackType == ATTACKTYPE.archer)
        {
            if (Time.time - attackT < attackDeley[attackDeleyNum]) return;
			attackDeleyNum++;
        }
		int damageDoubleNum = 0;
        if (AttackType == ATTACKTYPE.knight)
		{
			bKnight_attack = true;

			// With the area stat above zero, 1 is passed to each knight hit instead of 0.
			if(PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.area) > 0)
			{
				damageDoubleNum = 1;
			}

			// 일반 몬스터 공격
			foreach (GameObject mob in GameObject.FindGameObjectsWithTag("MOB"))
			{
				float dist = Vector3.Distance(mob.transform.position, TM_AttackPoint.position);
				// Hits every mob within 2 units of the attack point, not just TargetMob, with an
				// effect and animation for each hit.
				if (dist < 2)
				{
					Instantiate(Resources.Load("FX/Hit01"), transform.position, transform.rotation);
					Monster mobMonster_ = mob.GetComponent<Monster>();

					mobMonster_.Damage(PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str), 0.2f, this.gameObject, damageDoubleNum);
					

					bAttack = true;
					ANI.Instance.Attack(AttackType, 1);
				}
			}

        }
        else if (AttackType == ATTACKTYPE.archer)
        {
            if (TargetMob == null)
            {
                return;
            }

            // 원거리 공격
            float dist = Vector3.Distance(TargetMob.transform.position, transform.position);
            if (dist < AttackDist)
            {
                StartCoroutine(IE_AttackThrow("throw_pickax01",0.12f));
				
                ANI.Instance.Attack(AttackType);

                bAttack = true;
            }
        }

		// attackT only moves forward when something was hit, so a miss leaves the next targeting
		// frame free to try again.
		if (bAttack)
		{
			attackT = Time.time;

			if (Manager.Instance.MultyMode != Manager.MULTI.None)
			{
				N_Multiplay.Instance.SendMessage("", N_Multiplay.PACKAGE.PlayerAttackMotion);
			}
		}

    }

    /// <summary>
    /// Applies strength damage after the delay and then triples the mob's knockback value.
    /// </summary>
    private IEnumerator IE_Attack(Monster _mob, float deley, int _fxNum)
    {
        yield return new WaitForSeconds(deley);
        _mob.Damage(PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str), 0.2f, this.gameObject, _fxNum);
        _mob.DamageMoveValue *= 3;
    }


    private IEnumerator IE_AttackThrow(string obj, float deley)
    {
        yield return new WaitForSeconds(deley);

        int area_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.area);
        int doble_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.doble);
        int power_ = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str);
        // Rolls 0..99 against the area stat: with area 25 there is a 25% chance of radius 2.2 with
        // effect 6 instead of 1.3 with effect 0.
        int area_r = Random.Range(0, 100);

        int fxNum_ = 0;
        float attackArea_ = 1.3f;
        if ( area_r < area_ )
        {
            attackArea_ = attackArea_ + 0.9f;
            fxNum_ = 6;
        }

        GameObject throw_ = (GameObject)Instantiate(Resources.Load("PREFAB/throw_pickax" + Costume_Num), TM_ThrowPoint.position, Quaternion.identity);
        ThrowWeapon tw_ = throw_.GetComponent<ThrowWeapon>();
        tw_.Target = TargetMob;
        tw_.Power = power_;
        tw_.AttackArea = attackArea_;
        tw_.Weapon.renderer.material = (Material)Resources.Load("FBX/item/Materials/Costume_" + Costume_Num + "_" + Costume_Color_W);
        tw_.FxNum = fxNum_;

        if (Manager.Instance.MultyMode != Manager.MULTI.None)
        {
            // In multiplayer each throw is registered as a net object and its number is sent as
            // "number/1".
            int netNum_ = Manager.Instance.AddNetObject(throw_, 0);
            string data_ = netNum_ + "/1";
            N_Multiplay.Instance.SendMessage(data_, N_Multiplay.PACKAGE.PlayerAttackStart);
        }


        if (TargetMob_two != null && doble_ > 0)
        {
            GameObject throw_two = (GameObject)Instantiate(Resources.Load("PREFAB/throw_pickax" + Costume_Num), TM_ThrowPoint.position, Quaternion.identity);
            ThrowWeapon ttw_ = throw_two.GetComponent<ThrowWeapon>();
            ttw_.Target = TargetMob_two;
            // The second throw deals a tenth of the strength, truncated, times the doble stat:
            // strength 57 with doble 2 gives 5·2 = 10.
            ttw_.Power = (int)(power_ * 0.1f) * PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.doble);
            ttw_.AttackArea = attackArea_;
            ttw_.Weapon.renderer.material = (Material)Resources.Load("FBX/item/Materials/Costume_" + Costume_Num + "_" + Costume_Color_W);
            ttw_.FxNum = 6;

            if (Manager.Instance.MultyMode != Manager.MULTI.None)
            {
                N_Multiplay.Instance.SendMessage(Manager.Instance.AddNetObject(throw_two, 0) + "/1", N_Multiplay.PACKAGE.PlayerAttackStart);
            }
        }            
    }

    /// <summary>
    /// Waits 1 s, plays the attack, waits 0.2 s, restores the weapon and clears the finish. It then
    /// throws a 1.5× pickaxe at a point 10 units along Forward, with skill strength plus
    /// SkillPower01 and area equal to a tenth of the area skill value.
    /// </summary>
    private IEnumerator IE_AttackThrowFinish()
    {
        yield return new WaitForSeconds(1f);
        ANI.Instance.Attack(AttackType);
        yield return new WaitForSeconds(0.2f);
        go_Weapon.renderer.material = Mtl_Weapon;
        b_Finish = false;
        attackT = 0;

        {
            Vector3 dir_ = Vector3.Normalize(Forward.position - transform.position);

            GameObject throw_ = (GameObject)Instantiate(Resources.Load("PREFAB/throw_pickax" + Costume_Num), TM_ThrowPoint.position, Quaternion.identity);
			throw_.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            ThrowWeapon tw_ = throw_.GetComponent<ThrowWeapon>();
            tw_.TargetPos = transform.position + dir_ * 10;
            tw_.Power = PlayerState.Instance.GetSkillValue(PlayerState.SKILLVALUE.str) + PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.SkillPower01);
			
			tw_.AttackArea = PlayerState.Instance.GetSkillValue(PlayerState.SKILLVALUE.area)* 0.1f;
            tw_.bFinish = true;
			tw_.Weapon.renderer.material = (Material)Resources.Load("FBX/Materials/Mtl_Finish");
            tw_.FxNum = 2;

            GameObject fx_ = (GameObject)Instantiate(Resources.Load("FX/fx_Finish_0"), throw_.transform.GetChild(0).position, Quaternion.identity);
            fx_.transform.parent = throw_.transform;
            tw_.Weapon.renderer.material.color = new Color(1, 0.494f, 0f);

            if (Manager.Instance.MultyMode != Manager.MULTI.None)
            {
                string pos_ = tw_.TargetPos.x + "/" + tw_.TargetPos.z + "/";
                N_Multiplay.Instance.SendMessage(pos_, N_Multiplay.PACKAGE.PlayerFinishEnd);
            }
        }
    }

    /// <summary>
    /// The direction comes from Forward when the throw fires. Since crazy mode spins the player at
    /// 500°/s, throws in one volley go in different directions; an area roll doubles the radius
    /// from 1.1 to 2.2.
    /// </summary>
    private IEnumerator IE_AttackThrowCrazy(float _deley)
    {
        yield return new WaitForSeconds(_deley);

        // 공격 처리.
        {
            attackT = 0;

            Vector3 dir_ = Vector3.Normalize(Forward.position - transform.position);

            int power_ = PlayerState.Instance.GetSkillValue(PlayerState.SKILLVALUE.str) + PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.SkillPower03);
            int area_r = Random.Range(0, 100);

            float attackArea_ = 1.1f;
            if (area_r < PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.area))
            {
                attackArea_ = attackArea_ + attackArea_;
            }

            GameObject throw_ = (GameObject)Instantiate(Resources.Load("PREFAB/throw_pickax" + Costume_Num), TM_ThrowPoint.position, Quaternion.identity);
            ThrowWeapon tw_ = throw_.GetComponent<ThrowWeapon>();
            tw_.TargetPos = transform.position + dir_ * 10;
            tw_.Power = power_;
            tw_.AttackArea = attackArea_;
            tw_.bFinish = true;
            tw_.Weapon.renderer.material = (Material)Resources.Load("FBX/item/Materials/Costume_" + Costume_Num + "_" + Costume_Color_W);
            tw_.FxNum = 3;
        }
    }


    /// <summary>
    /// Idle and move also drive the cart's own animation in cart mode, which needs go_Cart to be
    /// set; change, crazy and stop play nothing.
    /// </summary>
    public virtual void AnimationUpdate()
    {
        switch (State)
        {
            case STATE.idle:
                if (ItemMode == ITEMMODE.cart) go_Cart.transform.GetComponent<Item>().Play("cart_idle01");
                ANI.Instance.Play(ANI.AniList.idle); break;
            case STATE.move:
                if (ItemMode == ITEMMODE.cart) go_Cart.transform.GetComponent<Item>().Play("cart_move01");
                ANI.Instance.Play(ANI.AniList.move); break;
            case STATE.attack: ANI.Instance.Play(ANI.AniList.attack); break;
            case STATE.collection: ANI.Instance.Play(ANI.AniList.collection); break;
            case STATE.death: ANI.Instance.Play(ANI.AniList.death); break;
            case STATE.dodge: ANI.Instance.Play(ANI.AniList.dodge); break;
        }
    }

    /// <summary>
    /// change covers the blend into a cart; dodge, death and change stop isMove and SetTargetPos.
    /// </summary>
    public enum STATE
    {
        idle,
        move,
        attack,
        death,
        collection,

        dodge,
        change,
        crazy,

        stop,
    }

    /// <summary>
    /// Picks melee sweeps with lunges (knight) or thrown pickaxes (archer) in Attack and Targeting.
    /// </summary>
    public enum ATTACKTYPE
    {
        knight,
        archer
    }

    public enum ITEMMODE
    {
        none,
        magnet,
        cart,
    }

    public enum MOUSE
    {
        none,
        down,
        up,
    }
}
