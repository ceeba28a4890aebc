/*
 * Runs one play scene through a singleton that is found lazily. It reads saved progress and spawn
 * tables from XML resources, spawns pooled mobs and bosses each frame, and writes results back
 * when a stage group is cleared. Start reads a saved game-mode number and either stays in the
 * lobby or calls Initialize, whose Init refills StageSpawnInfo and the object pools for the
 * current level group. Update drains the queued prefab spawns, monster deaths and damage texts a
 * few per frame, handles touch while playing and, except for a multiplayer guest, advances
 * spawning from the head of StageSpawnInfo. When that queue is spent and no MOB remains, the mode
 * switches to Clear and ClearBouns commits money, level and next stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using System;
using System.IO;

public class Manager : MonoBehaviour {

    public enum ALRAM { petmoney, gift }
    /// <summary>
    /// Retry is given 5, the same value as EnemyMenu, and win_Revival is given 2, the same as
    /// TutorialWait, so a comparison against either name matches both.
    /// </summary>
    public enum GAMEMODE { Play, StageJump, TutorialWait, TutorialPlay, Enemy, EnemyMenu, Lobby, Death, Pause, Clear, RndPet, Loading, Retry = 5, win_Revival = 2 }
    public enum SEND { Death, Clear }
    public enum MULTI { None, Master, Guest }

    private static Manager instance_;

    // 인스턴스를 가져오는 프로퍼티
    public static Manager Instance
    {
        // The first access searches the scene for a Manager; if there is none, it creates a
        // "0_Manager" object with a new component. Later accesses return the cached reference.
        get
        {
            if (instance_ == null)
            {
                instance_ = FindObjectOfType(typeof(Manager)) as Manager;
                if (instance_ == null)
                {
                    GameObject container = new GameObject("0_Manager");
                    instance_ = container.AddComponent(typeof(Manager)) as Manager;
                }
            }

            return instance_;
        }
    }

    public GameObject UI_EditModeSave;


    #region 네트워크 오브젝트 관리
    /// <summary>
    /// The id counter runs upward from 1 on the master and downward from -1 otherwise, so master
    /// ids are positive and all other ids are negative.
    /// </summary>
    private int NetObjectNum = 0;
    /// <summary>
    /// The dictionary is static, so it outlives scene loads; Start resets it together with
    /// NetObjectNum.
    /// </summary>
    public static Dictionary<int, GameObject> NetObject = new Dictionary<int, GameObject>();
    /// <summary>
    /// With _set false a fresh id is taken from the counter (a master's first calls return 1, 2,
    /// ...; otherwise -1, -2, ...). With _set true, _n is used exactly as passed. The object needs
    /// a NetObjectNumber component, and Dictionary.Add throws if the id is already registered.
    /// </summary>
    public int AddNetObject(GameObject _go, int _n = 0, bool _set = false)
    {
        int netNum_ = _n;
        if (_set == false)
        {
            if (MultyMode == MULTI.Master)
                netNum_ = ++NetObjectNum;
            else
                netNum_ = --NetObjectNum;
        }

        Debug.Log(_go.name);
        _go.GetComponent<NetObjectNumber>().Num = netNum_;
        NetObject.Add(netNum_, _go);
        
        return netNum_;
    }
    public GameObject GetNetObject(int _num)
    {
        // The dictionary indexer throws KeyNotFoundException for an id that was never added or was
        // already deleted.
        return NetObject[_num];
    }
    public void DelNetObject(int _num)
    {
        Destroy(NetObject[_num]);
        NetObject.Remove(_num);
    }
    #endregion

    /// <summary>
    /// Pools are keyed by full resource path, such as "PREFAB/" plus a mob name. ObjectPool_Create
    /// fills the dictionary and Init clears it.
    /// </summary>
    public static Dictionary<string, ObjectPool> ObjectPoolList = new Dictionary<string,ObjectPool>();
    public ObjectPool MoneyPoolList;
    public GameObject[] go_DamageText;
    /// <summary>
    /// Round-robin index into go_DamageText; isDamageText wraps it back to 0 after the last label.
    /// </summary>
    private int nDamageTextNum = 0;

    public GameObject[] GroundMap;
    public GameObject go_BGmap;
    public Transform go_MobParent;
    public GameObject TouchPoint;
    public GameObject go_Player;
    public MULTI MultyMode = MULTI.None;
    public GameObject GameCamera;

    public int PlayerNum = 0;
    public int currentStage = 0;
    public int currentLevel = 0;
    public int hightLevel = 0;

    private bool bStageEnd = false;

    /// <summary>
    /// GroundMin and GroundMax hold the playfield bounds, with x in x and world z in y; they are
    /// used for damage-text culling and for the decoration grid in MapObj.
    /// </summary>
    public Vector2 GroundMin = new Vector2(2.0f, 0.7f);
    public Vector2 GroundMax = new Vector2(16.0f, 10.4f);
    //--------------------------------- 몬스터 스폰
    public GAMEMODE GameMode = GAMEMODE.Lobby;
    public string[] StageMobSpawn_List;
    public float SpawnDeley = 1.0f;
    public float SpawnT = 0.0f;
    public Pet PET;
    public PetMenu cPetMenu;
    public int CurrentArmorNum = 0;
    public int CurrentWeaponNum = 0;
    public GameObject NguiRoot;

    private Vector3 ClickPos;
    
    // 직전 좌표
    private Vector3 oldClickPos = new Vector3(0, 0, 0);

    // 직전 좌표 대비 방향.
    private Vector3 ClickDir = new Vector3(0, 0, 0);

    private bool bSpawn = false;
    private bool bSpawnData = false;
    public Transform SpawnPoint;
    public int MobCount = 20;
    public int OneSpawnCount = 1;
    /// <summary>
    /// Mobs spawned in the current burst; MonsterSpawn resets it to 0 once it reaches the stage's
    /// OneSpawnCount.
    /// </summary>
    private int OneSpawnCount_num =0;
    public int SpawnMobLimitCount = 20;
    public int MobKillCount = 0;
    public int MobKillTotalCount = 0;
    public int TotalMoney = 0;
    public int StageMoney = 0;
    public int StageCash = 0;
    public string StageMission = "";

    private int SpawnMobCount = 0;
    private int SpawnBossCount = 0;
    /// <summary>
    /// Holds the boss prefab name; the pet box and ClearBouns take the part after its first
    /// underscore as the pet name.
    /// </summary>
    private string SpawnBossName = "";
    private int SpawnBossTiming = 0;
    private bool bGoldCrow = false;
    private int EnemyLevel = 0;
    private int[,] EnemyStat = new int[3, 2] { { 123, 108 }, { 145, 127 }, { 178, 140 } };      //순서 boss, midboss, mob  power,def

    private List<string> SpawnMobList = new List<string>();
    private List<int> SpawnEnemyCount = new List<int>();
    /// <summary>
    /// One entry per remaining stage of the group; index 0 is always the stage being spawned, and
    /// it is removed when its TotalSpawnCount runs out.
    /// </summary>
    private List<SPAWNDATA> StageSpawnInfo = new List<SPAWNDATA>();

    private int SpawnMobNum = 0;
    private int SpawnEnemyHelmetNum = 1;

    /// <summary>
    /// Money pickups counted toward the next bonus box (see ui_Bag_ItemEat).
    /// </summary>
    private int EatMoneyCount = 0;
    public GameObject ui_Bag;
    private Vector3 GroundClickPos = new Vector3(0, 0, 0);
    private float ClickTime = -1;

    //-----------★ 카메라 쉐이크
    private bool bCameraShake = false;
    private float fCameraShakeValue = 0.0f;
    private float fCameraShakeEndTime = 0.0f;
    private float fCameraShakeCurrentTime = 0.0f;

    //-----------
    private float LevelPlayerTime = 0.0f;

    /// <summary>
    /// Work queued by other objects and drained in Update at a capped rate per frame (one prefab,
    /// five deaths, three damage texts).
    /// </summary>
    private List<SpawnPrefab> SpawnPrefabList = new List<SpawnPrefab>();
    private List<GameObject> MonsterDeathList = new List<GameObject>();
    private List<Vector4> DamageTextList = new List<Vector4>();
    private List<int> VertsList = new List<int>();

    /// <summary>
    /// Multiplier on the bonus-box threshold; BounsBox raises it by one and caps it at 3, and
    /// LoadData restores it from the save.
    /// </summary>
    private int bounsLimit = 1;
    public int RevivalCount = 0;
    public int MonsterPowerUp = 0;
    /// <summary>
    /// Number of level groups per monster power tier; MonsterPowerUp is nCurrentGroup / 16, so
    /// groups 0 to 15 give 0 and groups 16 to 31 give 1.
    /// </summary>
    private int MonsterPowerUpBlock = 16;

    public Transform ClickFxParent;
    private float fDropTime = 0.0f;

    /* -------------------------------------------
    *  배경
    ----------------------------------------------*/
    public GameObject BG;
    private bool bBgShake = false;
    private float fBgShakeValue = 0.0f;
    private float fBgShakeEndTime = 0.0f;
    private float fBgShakeCurrentTime = 0.0f;
   

    /* -------------------------------------------
    *  카트모드
    ----------------------------------------------*/
    private bool bCartModeSpawn = false;
    /// <summary>
    /// Cart mode spawns from CartMode_SpawnMobName, indexed by the level group within its power
    /// tier; there are 16 names, one for each group in a tier.
    /// </summary>
    private bool bDropStage = true;
    private float fCartModeSpawnTime = 0.0f;
    private float fCartModeSpawnTimeEnd = 0.0f;
    private int nCartModeSpawnCount = 0;
    private string[] CartMode_SpawnMobName = new string[] { "mob_DevilkinW01", "mob_Pugg02", "mob_Pugg02", "mob_Thynnus02", "mob_DevilkinW02", "mob_Pugg03", "mob_GoblinW01", "mob_DevilkinW03", "mob_GoblinW01", "mob_Spider01", "mob_ArmorW01", "mob_Ghost03", "mob_GoblinW02", "mob_ArmorW02", "mob_Suri01", "mob_Suri02" };

    /* -------------------------------------------
    *  레벨그룹
    ----------------------------------------------*/
    public int nCurrentGroup;
    /// <summary>
    /// Stage index where the current level group ends, taken from Ngui.Xml_GetStageNum in Init.
    /// </summary>
    private int nCurrentGroupEndStage = 0;

    /* -------------------------------------------
    *  FrameStop
    ----------------------------------------------*/
    bool FrameStop = false;
    /// <summary>
    /// Blocks a second pet-box opening while the first open animation and coroutine are running.
    /// </summary>
    bool bBoxOpen = false;
    public GameObject go_PetBox;
    public Transform TM_PetFxPoint;
    GameObject go_inPet;

    /// <summary>
    /// Offset read from csKey.GetStageLevelUpBlock; it is subtracted wherever level numbers are
    /// turned into stage indexes.
    /// </summary>
    int UpBlock = 0;
    #region MonoBehaviour Functions

    public int GetMonsterUpBlock()
    {
        return MonsterPowerUpBlock;
    }

    /// <summary>
    /// A negative stored version skips the check. When the stored version is higher than the
    /// running one, the version window opens and the stored value is overwritten with the current
    /// version, so the window does not reopen until a higher value is stored again.
    /// </summary>
    private void VersionCheck()
    {
        int PostData = csKey.GetInt("PP_VERSION");
        if (PostData < 0)
            return;

        if( PostData > csStart.Instance.GetVersion() )
        {
            Ngui.Instance.winVersion.SetActive(true);
            csKey.SetInt("PP_VERSION",csStart.Instance.GetVersion());
        }
    }

    public void WebLog(string txt)
    {
        // Fire-and-forget post; the coroutine only waits for the request and never reads the
        // response.
        StartCoroutine(IE_Weblog(txt));
    }
    private IEnumerator IE_Weblog(string txt)
    {
        WWWForm wForm = new WWWForm();
        wForm.AddField("select", "weblog");
        wForm.AddField("txt", txt);

        WWW www = new WWW(csWeb.Instance.Getuser_Php(), wForm);

        yield return www;
    }
    void Awake()
    {
        // Awake runs before any Start, so the five key slots are set before Start reads encrypted
        // prefs.
        EncryptedPlayerPrefs.keys = new string[5];
        EncryptedPlayerPrefs.keys[0] = "PREFS_KEY_PLACEHOLDER_0";
        EncryptedPlayerPrefs.keys[1] = "PREFS_KEY_PLACEHOLDER_1";
        EncryptedPlayerPrefs.keys[2] = "PREFS_KEY_PLACEHOLDER_2";
        EncryptedPlayerPrefs.keys[3] = "PREFS_KEY_PLACEHOLDER_3";
        EncryptedPlayerPrefs.keys[4] = "PREFS_KEY_PLACEHOLDER_4";
    }
    // Use this for initialization

    bool bBackKeyDelay = false;

    void Start () 
    {
        // An existing placement is reused by requesting new content; otherwise a "Video" placement
        // is created and no request is made this time.
        if (csStart.Instance.directPlayPlacement != null)
            csStart.Instance.directPlayPlacement.RequestContent();
        else
            csStart.Instance.directPlayPlacement = TapjoyUnity.TJPlacement.CreatePlacement("Video");

        if (csStart.Instance.displayPlacement != null)
            csStart.Instance.displayPlacement.RequestContent();

        if (csStart.Instance.offerwelPlacement != null)
            csStart.Instance.offerwelPlacement.RequestContent();


        // Group 16 with story flag 3 resets the saved stage to 0 and shows the ending screen, and
        // the rest of Start continues.
        if (csKey.GetCurrentLevelGroup() == 16 && csKey.GetStory(3))
        {
            csKey.SetCurrentStage(0);
            csKey.SetStory(3, true);
            Ngui.Instance.go_END.SetActive(true);   // 최종보스
        }

        TapjoyUnity.Tapjoy.GetCurrencyBalance();
        csStart.Instance.ReadAd(csStart.AD.uniy);
        Ngui.Instance.OnSoundEffect(csKey.GetInt("PP_SOUNDEFFECT"));
        Ngui.Instance.OnSoundBgm(csKey.GetInt("PP_SOUNDBGM"));

        // The registry is static, so entries from a previous scene load must be dropped before new
        // network objects are numbered.
        NetObjectNum = 0;
        NetObject.Clear();
        PetCheck();
        ScoreSubmit(); // 점수 제출

        // Reloads TotalMoney from storage and zeroes the stage earnings before ui_Money redraws
        // the totals.
        StageKey_Reset();
        PutDamageTextList();
        Ngui.Instance.ui_Money();
        Ngui.Instance.ui_CashUpdate();
        Ngui.Instance.win_OptionClose();
        Ngui.Instance.win_UpgradeClose();
        Ngui.Instance.ui_ChrFbx.SetActive(false);
        Ngui.Instance.ui_NewUpgrade();
        Ngui.Instance.ui_NewOptionShow();
        Ngui.Instance.winMenuWindow[2].GetComponent<Mission>().Open();
        PresentCheck();

        CurrentArmorNum = csKey.GetArmorNum();
        CurrentWeaponNum = csKey.GetWeaponNum();

        PlayerNum = csKey.GetPlayerChr();
        SetPlayerFbx(PlayerNum);
        VersionCheck();

        Ngui.Instance.ui_inGameUi(false);
        // SetCostume must run first, because Costume_Num is read right after it to initialise
        // PlayerState.
        Player.Instance.SetCostume(false, 0);
        int costumeNum_ = Player.Instance.Costume_Num;
        PlayerState.Instance.Initialize(PlayerNum, costumeNum_);

        nCurrentGroup = csKey.GetCurrentLevelGroup();
        MapObj(nCurrentGroup);

        // A pool of 50 money pickups is created on each Start.
        MoneyPoolList = new ObjectPool();
        MoneyPoolList.Create("PREFAB/item_money", 50);

        // Saved mode 2 continues play: it closes the menu and falls through to Initialize. Modes 4
        // and 6 stay in the lobby with the stage-change button, and mode 5 starts a new game
        // through btn_start. Any other value also reaches Initialize, with GameMode left at Lobby.
        int gameMode = csKey.GetInt("PP_GAMEMODE");

        if (csKey.GetInt("PP_NEWPET") == 1)
            Ngui.Instance.ui_NewPet.SetActive(true);

        switch (gameMode)
        {
            case 2:
                GameMode = GAMEMODE.Play;
                Ngui.Instance.win_MenuClose();
                break;              // 이어하기
            case 4:
                FX.Instance.Initialize();   // Initialize() 전에 돌아가는 길: 로비에서도 FX 사용
                Ngui.Instance.ui_StageChangeBtn();
                GameMode = GAMEMODE.Lobby;
                return;             // 스테이지 이동
            case 5:
                FX.Instance.Initialize();
                Ngui.Instance.btn_start();
                PlayerState.Instance.Initialize(PlayerNum, costumeNum_);
                return;             // 새로 시작하기
            case 6:
                FX.Instance.Initialize();
                Ngui.Instance.ui_StageChangeBtn();
                GameMode = GAMEMODE.Lobby;
                return;
        }
        
        Ngui.Instance.ui_inGameUi(true);
        Initialize();

    }
    /// <summary>
    /// Only characters 0 and 1 exist, so _chrNum must be 0 or 1. The chosen model becomes the
    /// animator source and the only active model, and both head and right-hand anchor slots are
    /// copied from its PlayerEtcTm.
    /// </summary>
    public void SetPlayerFbx(int _chrNum)
    {
        ANI.Instance.animator = Player.Instance.ChrList[_chrNum].GetComponent<Animator>();
        for (int i = 0; i < 2; i++)
        {
            if (i == _chrNum)
                Player.Instance.ChrList[i].SetActive(true);
            else
                Player.Instance.ChrList[i].SetActive(false);

            Player.Instance.TM_Head[i] = Player.Instance.ChrList[_chrNum].GetComponent<PlayerEtcTm>().TM_Head[i];
            Player.Instance.TM_R_Hand[i] = Player.Instance.ChrList[_chrNum].GetComponent<PlayerEtcTm>().TM_R_Hand[i];
        }
    }
    void OnNotificationIdLoaded(int notificationid)
    {
    }
    /// <summary>
    /// Each alarm kind has its own saved id slot (gift 0, petmoney 1). The old notification is
    /// cancelled before a new one is scheduled, so at most one per kind stays pending through this
    /// method. _time is passed to the scheduler unchanged.
    /// </summary>
    public void LocalNotification(ALRAM _alram,int _time)
    {
        int id = 0;
        switch (_alram)
        {
            case ALRAM.gift:
                id = csKey.GetNotificationId(0);
                SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(id, true);
                id = SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("날려라 몬스터!", "선물이 도착했습니다~!", _time);
                csKey.SetNotificationId(0, id);
                break;
            case ALRAM.petmoney:
                id = csKey.GetNotificationId(1);
                SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(id, true);
                id = SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("날려라 몬스터!", "펫들이 주워온 돈이 가득합니다!", _time);
                csKey.SetNotificationId(1, id);
                break;
        }
    }
    /// <summary>
    /// Checks run in a fixed order and the first match wins: an in-app choice, a pending stage
    /// reward for the high level divided by 3, the thief-present flag (which only records a server
    /// time), and finally the story and pet state.
    /// </summary>
    private void PresentCheck()
    {
        csWeb.Instance.GetTime();
        if (csKey.GetInappAtfChose())
        {
            Ngui.Instance.win_PresentOpen();
            return;
        }
        if (csKey.GetStageRewardActive(csKey.GetHightLevel() / 3))
        {
            Ngui.Instance.win_PresentOpen();
            return;
        }
        if (csKey.GetInt("PP_THIEF_PRESENT") == 1)
        {
            csWeb.Instance.SetTime(csWeb.SERVERTIME.present);
            return;
        }
        bool storyEnd = csKey.GetStory(2);
        bool petGet = csKey.GetPet(0);

        if (storyEnd && petGet)
        {
            Ngui.Instance.win_PresentOpen();
        }
        else
        {
            if (!storyEnd)
            {
                int presentTime = csKey.GetPresentTime();
                // Elapsed time is the server connect time plus seconds since launch, minus the
                // stored present time. For example 20000 + 3000 - 1000 = 22000, which is above
                // 21600 and opens the present window; a result of zero or less returns without
                // opening it.
                int nowTime = csWeb.Instance.ConnectTime + (int)Time.time;
                int elapsed = nowTime - presentTime;

                if (elapsed <= 0)
                    return;

                if (elapsed > 21600)
                {
                    Ngui.Instance.win_PresentOpen();
                }
            }
        }
    }
    /// <summary>
    /// Unity calls this on both pause and resume. During play the pause window opens in either
    /// case, but the server time refresh and lobby present check only run on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (GameMode == GAMEMODE.Play)
        {
            Ngui.Instance.win_PauseOpen();
        }
        if (pauseStatus)
            return;

        csWeb.Instance.GetTime();

        if (GameMode == GAMEMODE.Lobby)
            PresentCheck();
    }
    /// <summary>
    /// Only the first PET-tagged object is configured. An angry pet's power is upPower * (level +
    /// 1); for example an upPower of 5 at level 3 gives 20.
    /// </summary>
    void Put_PetInfo()
    {
        if (GameObject.FindGameObjectsWithTag("PET").Length != 0)
        {
            GameObject petTM = GameObject.FindGameObjectWithTag("PET");
            // 화내는펫이 등록
            if (csKey.GetPetAngry(petTM.name))
            {
                int plv = csKey.GetPetLv(petTM.name);
                int upPetPower = csKey.GetPetUpPower(petTM.name);
                petTM.GetComponent<Pet>().Power = upPetPower * plv + upPetPower;
                petTM.GetComponent<Pet>().Type = Pet.TYPE.angry;
            }
            else
            {
                petTM.GetComponent<Pet>().Type = Pet.TYPE.gentle;
            }
        }
    }
   
    void Init()
    {
        // When story flag 0 is set, every MOB is destroyed and the mode becomes TutorialWait
        // before the stage data below loads.
        if (csKey.GetStory(0))
        {
            GameObject[] mobs = GameObject.FindGameObjectsWithTag("MOB");
            foreach (GameObject _mob in mobs)
            {
                Destroy(_mob);
            }

            csStart.Instance.TapJoyTrackEvent("1 - Monster", 0);
            Ngui.Instance.ui_inGameUi(false);
            Ngui.Instance.win_TutorialOpen();
            csKey.SetStory(0, true);
            GameMode = GAMEMODE.TutorialWait;
        }
        csSound.Instance.BGM(csSound.TYPE.BGM_BATTLE);

        hightLevel = csKey.GetHightLevel();// 최고 레벨
        currentStage = csKey.GetCurrentStage();// 지금 스테이지
        nCurrentGroup = csKey.GetCurrentLevelGroup();
        UpBlock = csKey.GetStageLevelUpBlock();
        // Example: group 5 gives power tier 0 and group 20 gives tier 1.
        MonsterPowerUp = nCurrentGroup / MonsterPowerUpBlock;
        // Computed before Xml_SpawnMobsList, which uses it as the end stage when the group is
        // already fully unlocked. With UpBlock 0 and group 5, it asks for the stage number of
        // level 18.
        nCurrentGroupEndStage = Ngui.Xml_GetStageNum((nCurrentGroup + 1) * 3 - UpBlock);
        // Both collections are cleared right before Xml_SpawnMobsList refills them, so stale
        // stages or pools from the previous group never remain.
        StageSpawnInfo.Clear();
        ObjectPoolList.Clear();
        Xml_SpawnMobsList();
        FX.Instance.Initialize();
        StageKey_Reset();
        Player.Instance.SetTargetPos(Player.Instance.transform.position);
        // Counts mobs that already exist (tutorial mobs are destroyed above) before spawning
        // starts.
        MobCount = GameObject.FindGameObjectsWithTag("MOB").Length;
        PlayerNum = csKey.GetPlayerChr();

        SkillChange.Instance.Initialize();
        PlayerState.Instance.Initialize(PlayerNum, Player.Instance.Costume_Num);

        Ngui.Instance.ui_Money();
        Ngui.Instance.ui_KillMobMiddleBoss();
        Ngui.Instance.ui_MoneyBounsTiming(1, 0);
        // LoadData depends on currentStage, nCurrentGroup and UpBlock set above to decide whether
        // this is the group's first stage.
        LoadData();
        Xml_GetMonsterKillCountSpawnData();
        Put_PetInfo();
        Player.Instance.TargetingArea = PlayerState.GetChrTargetingArea(PlayerNum);
        Player.Instance.AttackDist = PlayerState.GetChrAttackDist(PlayerNum);
        // Both characters use the archer attack type.
        switch(PlayerNum)
        {
            case 0:     Player.Instance.AttackType = Player.ATTACKTYPE.archer;      break;
            case 1:     Player.Instance.AttackType = Player.ATTACKTYPE.archer;   break;
        }

        Ngui.Instance.ui_Deley.SetActive(false);
    }
    public void Initialize()
    {
        Ngui.Instance.ui_Deley.SetActive(true);
        Init();
    }


    /// <summary>
    /// Plays the open animation right away; the pet appears 1.1 seconds later from IE_PetBoxOpen.
    /// </summary>
    public void btn_PetBoxOpen()
    {
        if (bBoxOpen)
            return;

        bBoxOpen = true;
        go_PetBox.animation.Play("item_box_PetOpen");
        StartCoroutine(IE_PetBoxOpen(1.1f));
    }
    private IEnumerator IE_PetBoxOpen(float deley)
    {
        yield return new WaitForSeconds(deley);

        // Pet prefab name comes from the boss name: "boss_Pugg" gives "Pet_Pugg". The boss name
        // must contain an underscore or indexing [1] throws.
        string RndPetName = "Pet_" + SpawnBossName.Split('_')[1];
        go_PetBox.SetActive(false);

        Instantiate(Resources.Load("FX/fx_PetBox"), TM_PetFxPoint.position, Quaternion.identity);

        GameObject pet_ = Instantiate(Resources.Load("PREFAB/Pet/" + RndPetName), go_PetBox.transform.parent.position, Quaternion.identity) as GameObject;
        pet_.transform.parent = go_PetBox.transform.parent;
        pet_.transform.localPosition = Vector3.zero;
        pet_.transform.localRotation = Quaternion.identity;
        pet_.GetComponent<Pet>().State = Pet.STATE.PetMenu;
        
        csSound.Instance.Play(csSound.TYPE.Present);
        
        yield return new WaitForSeconds(0.2f);
        // Level within the group. For example, hightLevel 7, group 2 and UpBlock 0 give 1, and the
        // alarm shows 2.
        int groupLevel_ = hightLevel - (nCurrentGroup * 3) - UpBlock;
        Ngui.Instance.win_NextLevelAlramOpen(groupLevel_ + 1, true);
    }
    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ESC();
        }
        
        if (Input.GetKeyDown("q"))
        {
            Time.timeScale = 0.1f;
        }

        if (Input.GetKeyDown("e"))
        {
            Time.timeScale = 1.0f;
        }

        if (Input.GetKeyUp("x")) // 디버그용(스테이지
        {
            // The x key skips the current stage: it drops the head of the spawn queue, advances
            // the stage, reloads spawn data at once and saves currentStage - 2, as MonsterSpawn
            // does.
            StageSpawnInfo.RemoveAt(0);
            currentStage++;
            MonsterSpawnDataLoad(0.0f);
            csKey.SetCurrentStage(currentStage - 2);
        }

        if (Input.GetKeyUp("c")) // 몬스터 스폰용 XML 제작
        {
            Xml_SaveMonsterData();
        }

        // Queues are drained in every mode, so deaths and damage texts finish even in the lobby or
        // while paused.
        isSpawnPrefab();
        isMonsterDeath();
        isDamageText();

        if (GameMode == GAMEMODE.Play || GameMode == GAMEMODE.Clear || GameMode == GAMEMODE.TutorialPlay)
        {
            Touch();
            LevelPlayerTime += Time.deltaTime;
        }

        // These modes skip the spawn timer, click zoom, spawning and shaking.
        if (GameMode == GAMEMODE.Lobby || GameMode == GAMEMODE.TutorialWait || GameMode == GAMEMODE.TutorialPlay || GameMode == GAMEMODE.RndPet || GameMode == GAMEMODE.Loading)
            return;

        SpawnT += Time.deltaTime;
        isClickCameraZoom();


        // Only the master or a single-player game spawns; the master sends each spawn position and
        // id from MonsterSpawn.
        if (MultyMode != MULTI.Guest)
        {
            MonsterSpawn();
            MonsterSpawn_CartMode();
        }
        CameraShakeIng();
        BgShakeIng();
    }
    
    /// <summary>
    /// Zeroes the per-stage earnings and reloads the mission string and the money total from
    /// storage.
    /// </summary>
    private void StageKey_Reset()
    {
        StageCash = 0;
        StageMoney = 0;
        StageMission = csKey.GetString("PP_MISSION");
        TotalMoney = csKey.GetMoney();
    }
    /// <summary>
    /// Order matters: the angry pet gets StageMoney as experience, money and cash are added and the
    /// mission string is saved, and only then does StageKey_Reset zero the stage values.
    /// </summary>
    public void AddKey_StageInfo()
    {
        if (go_inPet != null)
        {
            if (csKey.GetPetAngry(go_inPet.name))
            {
                csKey.SetPetExp(go_inPet.name, StageMoney);
            }
        }
        csKey.AddMoney(StageMoney);
        csKey.AddCash(StageCash);
        csKey.SetString("PP_MISSION", StageMission);
        StageKey_Reset();
    }

    /// <summary>
    /// StageMission has the form "name_count/name_count/"; the trailing slash leaves an empty last
    /// part, which the Length - 1 loop skips. With code 0, "kill_3/jump_0/" becomes
    /// "kill_4/jump_0/". A code outside the list leaves the string unchanged.
    /// </summary>
    public void AddKey_StageMission(string _string)
    {
        int code = csKey.Get_MissionCodeNum(_string);

        string[] missions_ = StageMission.Split('/');
        string strResult = string.Empty;

        for (int i = 0; i < missions_.Length - 1; i++)
        {
            if (code == i)
            {
                int count_ = int.Parse(missions_[i].Split('_')[1]);
                count_++;
                strResult += missions_[i].Split('_')[0] + "_" + count_.ToString() + "/";
            }
            else
                strResult += missions_[i] + "/";
        }
        StageMission = strResult;
    }
	 /// <summary>
	 /// Score is gold crowns * 100 + silver crowns * 10; for example 2 gold and 3 silver submit
	 /// 230. Nothing is sent unless Google Play is connected.
	 /// </summary>
	 void ScoreSubmit(){
				if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
				{
					int goldCrown = csKey.GetCrownCount("gold")*100;
					int silvelCrown = csKey.GetCrownCount("silver")*10;
					SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(csKey.GetLeaderBoardID(),goldCrown+silvelCrown);
				}
	}
	/// <summary>
	/// A pet is created only when no PET-tagged object exists and the saved name is longer than 4
	/// characters. When a pet is already in the scene, go_inPet is cleared and PET is left as it
	/// was.
	/// </summary>
	void PetCheck()
    {
        if (GameObject.FindGameObjectsWithTag("PET").Length <= 0)
        {
            string pet_ = csKey.GetSelectPet();
            if (pet_.Length > 4)
            {
                GameObject pt = Instantiate(Resources.Load("PREFAB/Pet/" + pet_), Player.Instance.transform.position, Quaternion.identity) as GameObject;
                pt.name = pet_;
                go_inPet = pt;
                PET = pt.GetComponent<Pet>();
            }
        }
        else
            go_inPet = null;
    }
    /// <summary>
    /// The loop body runs once, so at most one queued prefab is created per frame.
    /// </summary>
    void isSpawnPrefab()
    {
        if (SpawnPrefabList.Count <= 0)
            return;

        for (int i = 0; i < 1; i++)
        {
            if (SpawnPrefabList.Count <= 0)
                return;
            Instantiate(Resources.Load(SpawnPrefabList[0].Path), SpawnPrefabList[0].Pos, Quaternion.identity);
            SpawnPrefabList.Remove(SpawnPrefabList[0]);
        }
    }
    public void AddSpawnPrefab(string _path, Vector3 _pos)
    {
        SpawnPrefab sp = new SpawnPrefab();
        sp.Path = _path;
        sp.Pos = _pos;
        SpawnPrefabList.Add(sp);
    }
    public void AddMonsterDeath(GameObject _go)
    {
        MonsterDeathList.Add(_go);
    }
    /// <summary>
    /// Queue size picks the shake: more than 5 pending shakes for 0.2 s, 3 to 5 for 0.1 s, and 1 or
    /// 2 not at all. Up to five deaths are processed per frame, each lowering the remaining kill
    /// count.
    /// </summary>
    private void isMonsterDeath()
    {

        int cnt = MonsterDeathList.Count;
        if (cnt <= 0)
            return;

        if (cnt > 5)
            Instance.OnCameraShake(0.1f, 0.2f);

        else if (cnt > 2)
            Instance.OnCameraShake(0.1f, 0.1f);

        for (int i = 0; i < 5; i++)
        {
            if (MonsterDeathList.Count <= 0)
                break;

            MonsterDeathList[0].GetComponent<Monster>().Death();
            MonsterDeathList.Remove(MonsterDeathList[0]);
            MobKillCount--;
        }
        // A kill while dodging slows time to 0.2 for a brief hit-stop; FrameStop stops a second
        // slowdown from starting before the first is restored.
        if (Player.Instance.State == Player.STATE.dodge)
        {
            if (!FrameStop)
            {
                FrameStop = true;
                Time.timeScale = 0.2f;
                StartCoroutine(IE_TimeScale(0.01f, 1.0f));
            }
        }
        Ngui.Instance.ui_KillMobCount(MobKillCount,MobKillTotalCount);
    }
    /// <summary>
    /// WaitForSeconds counts scaled time, so at timescale 0.2 a 0.01 s delay lasts 0.05 s of real
    /// time. The scale is restored only in Play, TutorialPlay or Clear; in other modes it is left
    /// as it is.
    /// </summary>
    private IEnumerator IE_TimeScale(float deley, float _time)
    {
        yield return new WaitForSeconds(deley);
        if (GameMode == GAMEMODE.Play || GameMode == GAMEMODE.TutorialPlay || GameMode == GAMEMODE.Clear)
        {
            Time.timeScale = _time;
        }
        FrameStop = false;
    }

    /// <summary>
    /// Adds only while there are 15 or fewer pending entries, so at most 16 wait at once. The
    /// damage value travels in w.
    /// </summary>
    public void AddDamageText(Vector3 _pos, int _dmg)
    {
        if (DamageTextList.Count > 15)
            return;
        DamageTextList.Add(new Vector4(_pos.x,_pos.y,_pos.z,_dmg));
    }
    private void isDamageText()
    {
        int cnt = DamageTextList.Count;
        if (cnt <= 0)
            return;

        // Up to three entries are handled per frame. Positions outside the ground bounds (z
        // checked against GroundMin.y and GroundMax.y) are dropped without using a label.
        for (int i = 0; i < 3; i++)
        {
            if (DamageTextList.Count <= 0)
                break;
            Vector3 pos_ = new Vector3(DamageTextList[0].x, DamageTextList[0].y, DamageTextList[0].z);
            if (pos_.x < GroundMin.x || pos_.x > GroundMax.x || pos_.z < GroundMin.y || pos_.z > GroundMax.y)
            {
                DamageTextList.Remove(DamageTextList[0]);
            }
            else
            {
                // Both tweens restart from factor 0 so a reused label replays its fade and scale.
                TweenAlpha tA = go_DamageText[nDamageTextNum].transform.GetChild(0).GetComponent<TweenAlpha>();
                tA.tweenFactor = 0.0f;
                tA.enabled = true;

                TweenScale tS = go_DamageText[nDamageTextNum].transform.GetChild(0).GetComponent<TweenScale>();
                tS.tweenFactor = 0.0f;
                tS.enabled = true;

                go_DamageText[nDamageTextNum].transform.GetChild(0).localPosition = Vector3.zero;

                int damage_ = (int)DamageTextList[0].w;
                FollowText fT = go_DamageText[nDamageTextNum].GetComponent<FollowText>();
                fT.Pos_Target = pos_;
                 // Damage above 10000 is shown as "!" instead of a number.
                 if (damage_ > 10000)
                     go_DamageText[nDamageTextNum].transform.GetChild(0).GetComponent<UILabel>().text = "!";
                else
                    go_DamageText[nDamageTextNum].transform.GetChild(0).GetComponent<UILabel>().text = "-" + damage_.ToString();

                fT.TargetPosUpdate();
                
            

                nDamageTextNum++;
                if (nDamageTextNum >= go_DamageText.Length)
                    nDamageTextNum = 0;

                DamageTextList.Remove(DamageTextList[0]);
            }
        }
    }
    /// <summary>
    /// Creates the 15 reusable labels that isDamageText cycles through, parked at y 10000 until
    /// first used. GameCamera must be assigned before Start runs this.
    /// </summary>
    private void PutDamageTextList()
    {
        go_DamageText = new GameObject[15];

        for (int i = 0; i < 15; i++)
        {
            GameObject damageText_ = Instantiate(Resources.Load("PREFAB/ui_damageText"), Vector3.zero, Quaternion.identity) as GameObject;
            damageText_.GetComponent<FollowText>().Pos_Target = new Vector3(0, 10000, 0);
            damageText_.transform.localRotation = new Quaternion(1, 0, 0, 1);
            damageText_.GetComponent<FollowText>().gameCamera = Instance.GameCamera.camera;
            go_DamageText[i] = damageText_;
        }
    }

    /// <summary>
    /// This local UpBlock reads storage directly, not the field, because Start calls MapObj before
    /// Init sets the field. It also picks the ground variant.
    /// </summary>
    public void MapObj(int _group)
    {
        int UpBlock = csKey.GetStageLevelUpBlock();
        if (UpBlock > 0)
        {
            GroundMap[1].SetActive(true);
            GroundMap[0].SetActive(false);
        }
        else
        {
            GroundMap[0].SetActive(true);
            GroundMap[1].SetActive(false);
        }

        // Destroy takes effect at the end of the frame, so re-querying the tag inside the loop
        // returns the same array on every pass.
        int cnt = GameObject.FindGameObjectsWithTag("MAPOBJ").Length;
        for (int i = 0; i < cnt; i++)
        {
            Destroy(GameObject.FindGameObjectsWithTag("MAPOBJ")[i]);
        }
        // Groups above 16 get no decorations.
        if (_group > MonsterPowerUpBlock)
            return;

        // The integer Range excludes its maximum, so the grid is 3x3 or 4x4. With 3 cells and an x
        // span of 14, each cell is about 4.67 wide, and column 1 gets an x between about 6.67 and
        // 11.33. Each cell gets one random prefab from bg_obj_0 to bg_obj_6.
        int objCount = UnityEngine.Random.Range(3, 5);

        float cutValueX = (GroundMax.x - GroundMin.x) / objCount;
        float cutValueZ = (GroundMax.y - GroundMin.y) / objCount;
        for (int j = 0; j < objCount; j++)
        {
            for (int i = 0; i < objCount; i++)
            {


                float _X = UnityEngine.Random.Range(GroundMin.x + (cutValueX * j), GroundMin.x + (cutValueX * (j + 1)));
                float _Y = UnityEngine.Random.Range(-0.1f, 0.0f);
                float _Z = UnityEngine.Random.Range(GroundMin.y + (cutValueZ * i), GroundMin.y + (cutValueZ * (i + 1)));
                int _num = UnityEngine.Random.Range(0, 7);

                Vector3 _pos = new Vector3(_X, _Y, _Z);

                Instantiate(Resources.Load("PREFAB/bg_obj_" + _num.ToString()), _pos, Quaternion.identity);
            }
        }

    }
    /// <summary>
    /// In Play or Pause, Escape toggles the pause window unless the main menu is open. In the lobby
    /// it is passed to Ngui. In StageJump it saves mode 4 and reloads the Stage scene, so Start
    /// comes back to the lobby with the stage-change button.
    /// </summary>
    private void ESC()
    {
        switch (GameMode)
        {
            case GAMEMODE.Play:
            case GAMEMODE.Pause:
                if (!Ngui.Instance.winMenu.activeSelf)
                {
                    if (Ngui.Instance.winPause.activeSelf)
                        Ngui.Instance.win_PauseClose();
                    else
                        Ngui.Instance.win_PauseOpen();
                }
                break;
            case GAMEMODE.Lobby:
                Ngui.Instance.ESC(GameMode);
                break;
            case GAMEMODE.StageJump:
                csKey.SetInt("PP_GAMEMODE", 4);
                Application.LoadLevel("Stage");
                break;
        }
    }
    /// <summary>
    /// Returns true at most once per 7 seconds and records the time of each true result; the first
    /// call returns true only after 7 seconds of play.
    /// </summary>
    public bool GetDropItemState()
    {
        if (Time.time - fDropTime > 7.0f)
        {
            fDropTime = Time.time;
            return true;
        }
        return false;
    }
    private void BounsBox()
    {
        // Integer Range gives x from 4 to 12 and z from 2 to 7. Each box raises bounsLimit, capped
        // at 3, which makes the next box need more pickups.
        Vector3 _Pos = new Vector3(UnityEngine.Random.Range(4, 13), 5, UnityEngine.Random.Range(2, 8));
        int num = UnityEngine.Random.Range(0, 100);

        
        bounsLimit++;

        if (bounsLimit > 3)
            bounsLimit = 3;

        Instantiate(Resources.Load("PREFAB/item_bounsBox"), _Pos, Quaternion.identity);
    }
    /// <summary>
    /// Only one Clear box may exist. When hightLevel has already reached the end of this group
    /// ((group + 1) * 3, e.g. 9 for group 2), the box gives no cash bonus.
    /// </summary>
    private void ClearBox()
    {
        GameObject[] bonusBox_ = GameObject.FindGameObjectsWithTag("BONUSBOX");
        bool bResult = false;
        foreach (GameObject _go in bonusBox_)
        {
            if (_go.GetComponent<BonusItem>().Type == BonusItem.TYPE.Clear)
                bResult = true;
        }

        if( bResult == false )
        {
            Vector3 _Pos = new Vector3(UnityEngine.Random.Range(6, 10), 5, UnityEngine.Random.Range(4, 7));
            int num = UnityEngine.Random.Range(0, 100);


            bounsLimit++;


            GameObject goClearBox = Instantiate(Resources.Load("PREFAB/item_ClearBox"), _Pos, Quaternion.identity) as GameObject;
            if (hightLevel >= (nCurrentGroup + 1) * 3)
                goClearBox.GetComponent<BonusItem>().bCashBouns = false;
        }
    }

    /// <summary>
    /// Pickups made in cart mode are ignored. The threshold is 70 * bounsLimit: with bounsLimit 1
    /// the 71st coin spawns a box, the count resets, and the next box then needs more than 140.
    /// </summary>
    public void ui_Bag_ItemEat(int _count)
    {
        if (Player.Instance.ItemMode == Player.ITEMMODE.cart)
            return;

        EatMoneyCount += _count;

        int BonusTime = 70;
        if (EatMoneyCount > BonusTime * bounsLimit)
        {
            BounsBox();
            EatMoneyCount = 0;
        }

        Ngui.Instance.ui_MoneyBounsTiming(BonusTime * bounsLimit, EatMoneyCount);
    }

    //---------------Trap_Floor 함수
    private Vector3 GetPlayerDir(float dist, Vector3 oldPos, Vector3 newPos)
    {


        Vector3 dir = new Vector3(0, 0, 0);

        if (oldPos.z <= newPos.z)
        {
            if (oldPos.z + dist * 0.5f <= newPos.z)
                dir.z = -1;
            else
                dir.z = 0;
        }
        else
        {
            if (oldPos.z - dist * 0.5f < newPos.z)
                dir.z = 0;
            else
                dir.z = 1;
        }

        if (oldPos.x <= newPos.x)
        {
            if (oldPos.x + dist * 0.5f <= newPos.x)
                dir.x = -1;
            else
                dir.x = 0;
        }

        else
        {
            if (oldPos.x - dist * 0.5f < newPos.x)
                dir.x = 0;
            else
                dir.x = 1;
        }
        return dir;
    }

    float fZoomTime = 0.0f;
    float fZoomEndTime = 0.0f;
    float fZoomSpeed = 1;
    float fZoomValue = 5.0f;
    /// <summary>
    /// Starts a 2-second zoom cycle; fZoomValue is the SmoothDamp velocity and starts at -0.5.
    /// </summary>
    private void OnClickCameraZoom()
    {
        fZoomSpeed = 1.0f;
        fZoomTime = 0.0f;
        fZoomValue = -0.5f;
        fZoomEndTime = 2.0f;
        bZoom = true;
    }
    bool bZoom = false;
    private void isClickCameraZoom()
    {
        if (!bZoom)
            return;

        fZoomTime += Time.deltaTime;
                     
        float size =3.5f;
        

        // For the first 30% of fZoomEndTime (0.6 s) the size eases toward 3.5 and then back toward
        // 3.6. The result is clamped to [3.5, 3.6], and bZoom stays set, so the size keeps being
        // held in that range.
        if (fZoomTime < fZoomEndTime * 0.3f)
        {
            size = Mathf.SmoothDamp(GameCamera.camera.orthographicSize, 3.5f, ref fZoomValue, 1.0f);
        }
        else
        {
            size = Mathf.SmoothDamp(GameCamera.camera.orthographicSize, 3.6f, ref fZoomValue, 1.0f);
        }

        if (size < 3.5f)
            size = 3.5f;

        else if (size > 3.6f)
            size = 3.6f;

        GameCamera.camera.orthographicSize = size;
    }

    

    private void Touch()
    {
        // With two or more touches, both touches are raycast and a miss leaves that point at the
        // origin. Skill 0 walks the player to the midpoint, skill 5 teleports there, and OnSkill
        // fires either way.
        if (Input.touchCount > 1)//핀치 조작
        {
            Vector3[] _touchPoint = new Vector3[2];
            for (int i = 0; i < 2; i++)
            {
                Ray ray = GameCamera.camera.ScreenPointToRay(Input.GetTouch(i).position);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    _touchPoint[i] = hit.point;
                }
            }

            float _Dist = Vector3.Distance(_touchPoint[0], _touchPoint[1]);
            int Skillnum = SkillChange.Instance.SelectSkillNum;
            if (Skillnum == 0)
            {
                Vector3 _Pos = (_touchPoint[0] + _touchPoint[1]) * 0.5f;
                Player.Instance.SetTargetPos(_Pos);
                FootPrint(Player.Instance.transform.position, _Pos);
            }
            else if (Skillnum == 5)
            {
                Vector3 _Pos = (_touchPoint[0] + _touchPoint[1]) * 0.5f;
                Player.Instance.TeleportPos(_Pos);
            }
            Player.Instance.OnSkill();
        }
        else
        {
            // Unity reports the first touch as mouse button 0, so a single tap takes this branch.
            // Only hits on GROUND-tagged colliders move the player.
            if (Input.GetMouseButtonDown(0) == true)
            {
                Ray _ray = GameCamera.camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit _hit;

                
                if (Physics.Raycast(_ray, out _hit, Mathf.Infinity) == true)
                {
                    if (_hit.transform.tag == "GROUND")
                    {
                        GameObject goItem = Instantiate(Resources.Load("FX/fx_GroundClick"), _hit.point, Quaternion.identity) as GameObject;
                        if (goItem != null)
                        {
                            goItem.transform.parent = ClickFxParent;
                        }
                        Player.Instance.SetTargetPos(_hit.point);
                        if (Instance.MultyMode != MULTI.None)
                        {
                            // Multiplayer packet format is "x/z/" of the ground hit.
                            string _msg = _hit.point.x + "/" + _hit.point.z + "/";
                            N_Multiplay.Instance.SendMessage(_msg, N_Multiplay.PACKAGE.PlayerPos);
                        }
                        Player.Instance.OnClickScale(1.3f, false, 0.3f);

                        Player.Instance.OnJump();
                        if (PET != null)
                            PET.OnClickScale(1.3f, false, 0.15f);
                        OnClickCameraZoom();
                        FootPrint(Player.Instance.transform.position, _hit.point);
                    }
                }
            }
        }

        
    }
    /// <summary>
    /// Old footprints are cleared first. Then one print is placed per whole unit along the line,
    /// starting at _start; for a distance of 3.4, prints sit at 0, 1, 2 and 3 units toward _end.
    /// </summary>
    private void FootPrint(Vector3 _start, Vector3 _end)
    {
        float Dist = Vector3.Distance(_start, _end);
        GameObject[] footPrints = GameObject.FindGameObjectsWithTag("FOOTPRINT");
        foreach (GameObject _go in footPrints)
        {
            Destroy(_go);
        }

        for (int i = 0; i < Dist; i++)
        {
            string FootPrintName = "0";
            if (i == Dist)
                FootPrintName = "1";

            GameObject FootPrint_ = Instantiate(Resources.Load("PREFAB/ui_footPrint1"), _start, Quaternion.identity) as GameObject;
            FootPrint_.transform.LookAt(_end);
            FootPrint_.transform.Translate(0, 0, i);
        }
    }
    /// <summary>
    /// Rounds down to a whole or half value: fractions below 0.4 drop to the floor, others become
    /// floor + 0.5. For example 2.3 gives 2 and 2.7 gives 2.5.
    /// </summary>
    private float SaveValue(float v)
    {
        int i = (int)Mathf.Floor(v);
        if (v - i < 0.4f) return i;
        return i + 0.5f;
    }

    /// <summary>
    /// Unknown codes return an empty string.
    /// </summary>
    private string GetCodeByName(string code)
    {
        string mobName = string.Empty;
        switch (code)
        {
            case "pu0": mobName = "mob_Pugg01"; break;
            case "pu1": mobName = "mob_Pugg02"; break;
            case "pu2": mobName = "mob_Pugg03"; break;
            case "do0": mobName = "mob_Dolem01"; break;
            case "do1": mobName = "mob_Dolem02"; break;
            case "do2": mobName = "mob_Dolem03"; break;
        }
        return mobName;
    }

    /// <summary>
    /// Level index advances after every node that has BOSSCOUNT, so group g covers levels g*3 -
    /// UpBlock up to (g+1)*3 - UpBlock, exclusive. The total counts all mobs and bosses in those
    /// nodes. The remaining count starts from the live MOB objects and adds only nodes at or after
    /// currentStage.
    /// </summary>
    public void Xml_GetMonsterKillCountSpawnData()
    {
        string strPath = "Mob_Spawn_" + "0";
        TextAsset txtAsset = (TextAsset)Resources.Load("XML/" + strPath, typeof(TextAsset));
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(txtAsset.text);
        // 가져온 데이터 추출
        XmlNodeList nodeList = xmlDoc.SelectNodes("//Level");

        int LoadNum = 0;
        int level_ = 0;
        int group_ = nCurrentGroup;
        MobKillCount = GameObject.FindGameObjectsWithTag("MOB").Length;
        MobKillTotalCount = 0;
        foreach (XmlElement node in nodeList)
        {
            if (group_ * 3 - UpBlock <= level_ && (group_ + 1) * 3 - UpBlock > level_)
            {
                if (LoadNum >= currentStage)
                {
                    MobKillCount += int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText);
                }
                MobKillTotalCount += int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText);
                if (node.SelectNodes("BOSSCOUNT").Count != 0)
                {
                    MobKillTotalCount += int.Parse(node.SelectSingleNode("BOSSCOUNT").InnerText);
                    if (LoadNum >= currentStage)
                    {
                        MobKillCount += int.Parse(node.SelectSingleNode("BOSSCOUNT").InnerText);
                    }
                }
            }

            if(node.SelectNodes("BOSSCOUNT").Count != 0)	// BOSSCOUNT 
                level_++;

            LoadNum++;
        }
        
        Ngui.Instance.ui_KillMobCount(MobKillCount,MobKillTotalCount);
    }
    /// <summary>
    /// Loads the single stage at currentStage - UpBlock into the scalar spawn fields and
    /// SpawnMobList. It also recalculates whether the group has ended, then refreshes the kill
    /// counters.
    /// </summary>
    private IEnumerator IE_MonsterSpawnData(float deley)
    {
        yield return new WaitForSeconds(deley);

        string strPath = "Mob_Spawn_" + "0";
        if (GameMode == GAMEMODE.TutorialPlay)
        {
            strPath = "Mob_Tutorial";
        }

            TextAsset txtAsset = (TextAsset)Resources.Load("XML/" + strPath, typeof(TextAsset));
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(txtAsset.text);
            // 가져온 데이터 추출
            XmlNodeList nodeList = xmlDoc.SelectNodes("//Level");
            SpawnMobList.Clear();
            SpawnMobNum = 0;
            int LoadNum = 0;
            bool bEnd = false;
            int nBossCount = 0;

            // Past the last node or at the group's end stage there is nothing left to spawn, so
            // the stage is marked ended.
            if( nodeList.Count <= currentStage - UpBlock || nCurrentGroupEndStage <= currentStage - UpBlock)
            {
                bStageEnd = true;
            }
            else
            {
                foreach (XmlElement node in nodeList)
                {

                    if (LoadNum == currentStage - UpBlock)
                    {
                        currentLevel = nBossCount;
                        // Bonus for players whose high level is ahead of this group: max(0,
                        // (int)(hightLevel * 0.333) - group). A high level of 12 in group 2 gives
                        // 3 - 2 = 1. It is added to LIMIT (unless LIMIT is 1) and to SPAWNCOUNT,
                        // capped at 30 and 10.
                        int overLevel_ = (int)(csKey.GetHightLevel() * 0.333f) - nCurrentGroup;
                        int PlusValue_ = overLevel_ > 0 ? overLevel_ : 0;
                        SpawnMobLimitCount = int.Parse(node.SelectSingleNode("LIMIT").InnerText);
                        if (int.Parse(node.SelectSingleNode("LIMIT").InnerText) != 1)
                            SpawnMobLimitCount += PlusValue_;
                        SpawnMobLimitCount = SpawnMobLimitCount > 30 ? 30 : SpawnMobLimitCount;
                        
                        SpawnMobCount = int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText);
                        OneSpawnCount = int.Parse(node.SelectSingleNode("SPAWNCOUNT").InnerText) + PlusValue_;
                        OneSpawnCount = OneSpawnCount > 10 ? 10 : OneSpawnCount;
                        if (node.SelectNodes("BOSSCOUNT").Count != 0)
                        {
                            SpawnBossCount = int.Parse(node.SelectSingleNode("BOSSCOUNT").InnerText);
                            SpawnBossName = node.SelectSingleNode("BOSS").InnerText;
                            // The boss joins once the remaining regular spawns fall below half of
                            // MOBCOUNT.
                            SpawnBossTiming = (int)(SpawnMobCount * 0.5f);
                            
                            if(nBossCount == hightLevel && (nBossCount+1) %3 == 0)
                                bGoldCrow = true;
                        }
                        int mobs_ = node.SelectNodes("MOB").Count;
                        for (int i = 0; i < mobs_; i++)
                        {
                            // Each MOB entry is "name/count", and the name is added count times.
                            string[] mobData = node.SelectNodes("MOB")[i].InnerText.Split('/');
                            for (int j = 0; j < int.Parse(mobData[1]); j++)
                            {
                                SpawnMobList.Add(mobData[0]);
                            }
                        }
                        
                    }

                    if (node.SelectNodes("BOSSCOUNT").Count != 0)
                    {
                        int endBossCount_ = (nCurrentGroup + 1) * 3;
                        // The subtracted term appears on both sides, so the walk stops at the boss
                        // node where nBossCount reaches (group + 1) * 3 or equals hightLevel.
                        if (nBossCount - MonsterPowerUp * MonsterPowerUpBlock >= endBossCount_ - MonsterPowerUp * MonsterPowerUpBlock || nBossCount - MonsterPowerUp * MonsterPowerUpBlock == hightLevel - MonsterPowerUp * MonsterPowerUpBlock)
                            bEnd = true;
                        else nBossCount++;
                    }
                    
                    LoadNum++;
                    if (bEnd) break;
                }
            }
            bSpawn = true;
            // When the walk ended exactly at the current stage, the stage is marked ended.
            if (currentStage == LoadNum)
            {
                bStageEnd = true;
            }
            Xml_GetMonsterKillCountSpawnData();
        
        
        
    }
    private void xmlMapSaveElement(XmlDocument doc, string name, string value, XmlElement ParentEle)
    {
        XmlElement ele = doc.CreateElement(name);
        ele.InnerText = value;
        ParentEle.AppendChild(ele);
    }
    private void xmlMapSaveElementComment(XmlDocument doc, string value, XmlElement ParentEle)
    {
        XmlComment comment = doc.CreateComment(value);
        ParentEle.AppendChild(comment);
    }
    /// <summary>
    /// Builds a balance table from the Map template and the spawn file, then saves it as Data.xml
    /// under the project's Resources/XML folder. Each Leve_N element sums one span of stages ending
    /// at a boss node.
    /// </summary>
    private void Xml_SaveMonsterData()
    {
        string strPath = "Mob_Spawn_" + "0";

        TextAsset txtAsset_ = (TextAsset)Resources.Load("XML/" + "Map", typeof(TextAsset));
        XmlDocument xmlDocMap = new XmlDocument();
        xmlDocMap.LoadXml(txtAsset_.text);

        TextAsset txtAsset = (TextAsset)Resources.Load("XML/" + "Mob_Spawn_0", typeof(TextAsset));
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(txtAsset.text);
        // 가져온 데이터 추출
        XmlNodeList nodeList = xmlDoc.SelectNodes("//Level");
        
        int cnt = 0;
        bool bEnd = false;
        int TotalMoney = 0;
        int TotalMoney_ = 0;
        int totalBossCount = 0;
        int TotalMobCount = 0;
        int TotalMobCount_ = 0;
        foreach (XmlElement node in nodeList)
        {
            // Money multiplier is max(1, (int)((bosses so far + 1) * 0.33)): it is 1 until 3
            // bosses are done, because 4 * 0.33 = 1.32 is still 1.
            float v = ((totalBossCount + 1) * 0.33f);
            int v2 = ((int)v) > 0 ? ((int)v) : 1;

            TotalMoney += int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText) * v2;
            TotalMoney_ += int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText) * v2;

            TotalMobCount_ += int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText);
            TotalMobCount += int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText);
            cnt++;
            if (node.SelectNodes("BOSSCOUNT").Count != 0)
            {
                int bossCount_ = int.Parse(node.SelectSingleNode("BOSSCOUNT").InnerText);
                TotalMoney += bossCount_ * (totalBossCount + 1);
                TotalMoney_ += bossCount_ * (totalBossCount + 1);

                TotalMobCount_ += bossCount_;
                TotalMobCount += bossCount_;
                totalBossCount++;
                bEnd = true;
            }


            if(bEnd)
            {
                if( txtAsset_ != null)
                {
                    XmlElement Lev = xmlDocMap.CreateElement("Leve_" + totalBossCount);
                    xmlMapSaveElementComment(xmlDocMap, totalBossCount.ToString(), Lev);
                    xmlMapSaveElement(xmlDocMap, "Money", TotalMoney.ToString(), Lev);
                    xmlMapSaveElement(xmlDocMap, "TotalMoney", TotalMoney_.ToString(), Lev);

                    xmlMapSaveElement(xmlDocMap, "StageCount", cnt.ToString(), Lev);
                    xmlMapSaveElement(xmlDocMap, "MobCount", TotalMobCount.ToString(), Lev);
                    xmlMapSaveElement(xmlDocMap, "TotalMobCount", TotalMobCount_.ToString(), Lev);


                    xmlDocMap.DocumentElement.AppendChild(Lev);
                }

                // Only the per-segment sums reset here; TotalMoney_ and TotalMobCount_ keep
                // running totals across segments.
                cnt = 0;
                TotalMobCount = 0;
                TotalMoney = 0;
                bEnd = false;
            }
        }

        /**********************************************************
         * 무기 저장
         * 
         */
        int TotalMoneyW = 0;
        int TotalCashW = 0;
        XmlElement E_Weapon_0 = xmlDocMap.CreateElement("WeaponW0");
        for (int i = 0; i < 100; i++)
        {
            int PriceResult = Ngui.Instance.Xml_WA_Upgread_Money("W", 0, i);
            TotalMoneyW += PriceResult;
            // Cash cost rises by 5 every ten levels: levels 1 to 10 cost 5 and levels 11 to 20
            // cost 10.
            TotalCashW += ((i / 10)+1) * 5;
            xmlMapSaveElement(xmlDocMap, "Lv", (i + 01).ToString(), E_Weapon_0);
            xmlMapSaveElement(xmlDocMap, "Damage", ((i + 01) * 1).ToString(), E_Weapon_0);
            xmlMapSaveElement(xmlDocMap, "Money", (PriceResult).ToString(), E_Weapon_0);
            xmlMapSaveElement(xmlDocMap, "Cash", (((i / 10)+1)*5).ToString(), E_Weapon_0);
            xmlMapSaveElement(xmlDocMap, "TotalCash", (TotalCashW).ToString(), E_Weapon_0);
            xmlMapSaveElement(xmlDocMap, "TotalMoney", (TotalMoneyW).ToString(), E_Weapon_0);

        }
        xmlDocMap.DocumentElement.AppendChild(E_Weapon_0);

        /***********************************************************/


        xmlDocMap.Save(Application.dataPath + "/Resources/XML/Data.xml");
    }
    /// <summary>
    /// Queues one SPAWNDATA per stage from currentStage up to endStage, exclusive, and makes sure a
    /// pool exists for every mob path. A group that is not fully unlocked ends at the stage after
    /// the high level; for example, group 2 with hightLevel 7 ends at Xml_GetStageNum(8).
    /// </summary>
    private void Xml_SpawnMobsList()
    {
        string strPath = "Mob_Spawn_" + "0";
        TextAsset txtAsset = (TextAsset)Resources.Load("XML/" + strPath, typeof(TextAsset));

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(txtAsset.text);

        XmlNodeList nodeList = xmlDoc.SelectNodes("//Level");

        int startStage = currentStage;
        int endStage = (nCurrentGroup + 1) * 3 <= hightLevel ? nCurrentGroupEndStage : Ngui.Xml_GetStageNum(hightLevel + 1 - UpBlock);
        int i = 0;
        int loadNum = 0;
        foreach (XmlElement node in nodeList)
        {
            if (loadNum >= startStage && loadNum < endStage)
            {
                SPAWNDATA SD = new SPAWNDATA();
                int overLevel_ = (int)(csKey.GetHightLevel() * 0.333f) - nCurrentGroup;
                int PlusValue_ = overLevel_ > 0 ? overLevel_ : 0;

                int LimitCount = int.Parse(node.SelectSingleNode("LIMIT").InnerText);
                if (LimitCount != 1)
                    LimitCount += PlusValue_;
                LimitCount = LimitCount > 30 ? 30 : LimitCount;
                SD.Limit = LimitCount;
                SD.TotalSpawnCount = int.Parse(node.SelectSingleNode("MOBCOUNT").InnerText);
                int OneSpawnLimit = int.Parse(node.SelectSingleNode("SPAWNCOUNT").InnerText) + PlusValue_;
                OneSpawnLimit = OneSpawnLimit > 10 ? 10 : OneSpawnLimit;
                SD.OneSpawnCount = OneSpawnLimit;
                if (node.SelectNodes("BOSSCOUNT").Count != 0)
                {
                    SD.BossCount = int.Parse(node.SelectSingleNode("BOSSCOUNT").InnerText);
                    // Text after '@' in boss and mob names is dropped before the name is used as a
                    // prefab path.
                    SD.BossName = node.SelectSingleNode("BOSS").InnerText.Split('@')[0];
                    SD.BossTiming = (int)(SD.TotalSpawnCount * 0.5f);

                    // i counts boss nodes from the start of the file, so the gold crown goes to
                    // the boss whose level equals hightLevel - UpBlock and closes a group of
                    // three.
                    if (i + UpBlock == hightLevel && (i + 1) % 3 == 0)
                        SD.bGoldCrow = true;
                }
                int mobs_ = node.SelectNodes("MOB").Count;
                for (int cnt = 0; cnt < mobs_; cnt++)
                {
                    string[] mobData = node.SelectNodes("MOB")[cnt].InnerText.Split('/');
                    int count = int.Parse(mobData[1]);
                    string MobName = mobData[0].Split('@')[0];
                    for (int j = 0; j < count; j++)
                    {
                        SD.SpawnMobList.Add("PREFAB/" + MobName);
                    }
                    ObjectPool_Create("PREFAB/" + MobName);
                }
                StageSpawnInfo.Add(SD);
            }


            if (node.SelectNodes("BOSSCOUNT").Count != 0)
                i++;

            loadNum++;
        }

        // Cart mode uses the group's position inside its power tier: group 18 becomes 2.
        int cartMobNum_ = nCurrentGroup;
        switch (cartMobNum_ / MonsterPowerUpBlock)
        {
            case 1:
                cartMobNum_ -= MonsterPowerUpBlock;
                break;
            case 2:
                cartMobNum_ -= MonsterPowerUpBlock * 2;
                break;
        }

        ObjectPool_Create("PREFAB/" + CartMode_SpawnMobName[cartMobNum_]);

    }
    /// <summary>
    /// Only the first request for a path creates a pool of 50; later requests for the same path are
    /// ignored.
    /// </summary>
    void ObjectPool_Create(string _name)
    {
        if (!ObjectPoolList.ContainsKey(_name))
        {
            ObjectPool op = new ObjectPool();
            op.Create(_name, 50);
            ObjectPoolList.Add(_name, op);
        }
    }
    /// <summary>
    /// Adds one object after each delay, _loop + 1 times in all; for example, _loop 2 creates
    /// three.
    /// </summary>
    private IEnumerator IE_ObjectPool_Create(float deley, ObjectPool _objectPool, string _name, int _loop)
    {
        yield return new WaitForSeconds(deley);
        _objectPool.Create(_name, 1);
        if (_loop > 0)
        {
            StartCoroutine(IE_ObjectPool_Create(deley, _objectPool, _name, _loop - 1));
        }
    }
    
    public void ObjetcPool_Del()
    {
        Destroy(GameObject.Find("4_ObjectPool"));
    }
    void OnApplicationQuit()
    {
        ObjetcPool_Del();
    }
    void MonsterSpawnDataLoad(float deley)
    {
        StartCoroutine(IE_MonsterSpawnData(deley));
    }
    /// <summary>
    /// Starts a cart-mode wave; MonsterSpawn_CartMode runs it from Update.
    /// </summary>
    public void OnMonsterSpawn_CartMode()
    {
        fCartModeSpawnTime = 0.0f;
        fCartModeSpawnTimeEnd = 0.0f;
        nCartModeSpawnCount = 0;
        bCartModeSpawn = true;
    }
    /// <summary>
    /// Spawns one cart mob at least every 0.1 s until the wave has run 10 s or more than 100 mobs
    /// have spawned. Spawning pauses while MobCount is 30 or more. These mobs are flagged not to
    /// count toward kills.
    /// </summary>
    private void MonsterSpawn_CartMode()
    {
        if (!bCartModeSpawn)
            return;


        fCartModeSpawnTime += Time.deltaTime;
        fCartModeSpawnTimeEnd += Time.deltaTime;

        if (fCartModeSpawnTime < 0.1f)
            return;

        if (fCartModeSpawnTimeEnd > 10.0f || nCartModeSpawnCount > 100)
        {
            nCartModeSpawnCount = 0;
            fCartModeSpawnTime = 0.0f;
            bCartModeSpawn = false;
            return;
        }

        // MobCount is refreshed by MonsterSpawn, not here.
        if (MobCount >= 30)
            return;
        int rndSpawnPoint_ = UnityEngine.Random.Range(0, SpawnPoint.childCount);
        int cartMobNum_ = nCurrentGroup;
        if(cartMobNum_ >= MonsterPowerUpBlock)
            cartMobNum_ -= MonsterPowerUpBlock;

        GameObject MobTM = ObjectPoolList["PREFAB/" + CartMode_SpawnMobName[cartMobNum_]].Spawn(SpawnPoint.GetChild(rndSpawnPoint_).transform.position);
        Monster mst = MobTM.GetComponent<Monster>();
        mst.bNoDeathCount = true;
        nCartModeSpawnCount++;
        fCartModeSpawnTime = 0.0f;
    }
    /// <summary>
    /// After the delay, one mob spawns per frame until the burst size is reached, then the timer
    /// resets. With OneSpawnCount 3 and SpawnDeley 1, three frames spawn after 1 s and the fourth
    /// restarts the wait. Nothing spawns while the live count is above the stage limit.
    /// </summary>
    void MonsterSpawn()
    {
        // Once spawning has ended, the stage clears the first frame in Play with no MOB left.
        if( bStageEnd )
        {
            MobCount = GameObject.FindGameObjectsWithTag("MOB").Length;
            if(GameMode == GAMEMODE.Play && MobCount == 0)
            {
                csSound.Instance.BGM(csSound.TYPE.BGM_MAIN);
                ClearBox();
                StartCoroutine(ClearBouns(2f));
                GameMode = GAMEMODE.Clear;
            }
            return;
        }

        if (SpawnT > SpawnDeley)
        {
            if (StageSpawnInfo.Count <= 0)
            {
                bStageEnd = true;
                return;
            }
            MobCount = GameObject.FindGameObjectsWithTag("MOB").Length;
            if (MobCount > StageSpawnInfo[0].Limit)
                return;


            if (OneSpawnCount_num >= StageSpawnInfo[0].OneSpawnCount)
            {
                OneSpawnCount_num = 0;
                SpawnT = 0.0f;
                return;
            }

            OneSpawnCount_num++;


            int rndSpawnPoint_ = UnityEngine.Random.Range(0, SpawnPoint.childCount);
            // In Enemy mode the burst counter still advances but nothing spawns.
            if (GameMode == GAMEMODE.Enemy)
                return;
            StageSpawnInfo[0].TotalSpawnCount--;

            Vector3 _MobPos = SpawnPoint.GetChild(rndSpawnPoint_).transform.position;
            GameObject MobTM = ObjectPoolList[StageSpawnInfo[0].GetMobName()].Spawn(_MobPos);

            if (Instance.MultyMode == Manager.MULTI.Master)
            {
                string _msg = _MobPos.x + "/" + _MobPos.z + "/" + MobTM.GetComponent<NetObjectNumber>().Num.ToString() + "/";
                N_Multiplay.Instance.SendMessage(_msg, N_Multiplay.PACKAGE.MobShow);
            }

            // One boss spawns per tick while bosses remain and the remaining count is below
            // BossTiming. With MOBCOUNT 20, BossTiming is 10, so the first boss comes with the
            // spawn that leaves 9.
            if (StageSpawnInfo[0].BossCount > 0 && StageSpawnInfo[0].TotalSpawnCount < StageSpawnInfo[0].BossTiming)
            {
                csSound.Instance.BGM(csSound.TYPE.BGM_BOSS);
                int rndSpawnPoint2_ = UnityEngine.Random.Range(0, SpawnPoint.childCount);
                StageSpawnInfo[0].BossCount--;
                SpawnBossName = StageSpawnInfo[0].BossName;
                // Gold-crown bosses wear crown prefab 1 and others wear crown 2.
                string crownName_ = StageSpawnInfo[0].bGoldCrow ? "1" : "2";
                Ngui.Instance.ui_ShowGameText(Ngui.GAMETEXT.boss, rndSpawnPoint2_);
                
                GameObject Guardian_ = Instantiate(Resources.Load("PREFAB/" + SpawnBossName), SpawnPoint.GetChild(rndSpawnPoint2_).transform.position, Quaternion.identity) as GameObject;
                Guardian_.transform.parent = go_MobParent;
                Ngui.Instance.show_BossHp(Guardian_.transform);
                Monster mst_ = Guardian_.GetComponent<Monster>();
                mst_.Def += 100;
                if (nCurrentGroup > 2)
                    mst_.Power += 50;
                mst_.SetBoss(true, StageSpawnInfo[0].bGoldCrow);
                mst_.go_Shadow.renderer.material = Resources.Load("FBX/Materials/Mtl_BossStar") as Material;
                mst_.bSkill = true;

                //하인트
                GameObject crown_ = Instantiate(Resources.Load("PREFAB/item_crown" + crownName_), mst_.GuardianHelmetPoint.position, Quaternion.identity) as GameObject;
                crown_.transform.parent = mst_.GuardianHelmetPoint;
                crown_.transform.localPosition = new Vector3(0, 0, 0);
                crown_.transform.localRotation = new Quaternion(0, 0, 0, 1);
                crown_.transform.localScale = new Vector3(1, 1, 1);
            }
            // Stage finished: advance, drop the queue head, save the stage as currentStage - 2,
            // and save HP, SP and run state as not cleared.
            if (StageSpawnInfo[0].TotalSpawnCount <= 0)
            {
                currentStage++;
                StageSpawnInfo.RemoveAt(0);
                csKey.SetCurrentStage(currentStage - 2);
                SaveData(false);
                bSpawn = false;

                return;
            }
        }
    }

    /// <summary>
    /// GetCurrentHp_Sp must return "hp/sp"; both parts are parsed as integers.
    /// </summary>
    public void SaveData(bool _clear)
    {
        string valueString = Player.Instance.GetCurrentHp_Sp();

        csKey.SetSaveData(
            int.Parse(valueString.Split('/')[0]),
            int.Parse(valueString.Split('/')[1]),
            LevelPlayerTime,
            bounsLimit,
            RevivalCount,
            _clear
            );
    }
    /// <summary>
    /// Save fields by index are hp, sp, play time, bonus limit, revival count and clear flag. On
    /// the group's first stage the player gets full HP and nothing is restored. Otherwise HP, SP,
    /// bonus and revivals come back only if the save was not a clear and HP is above 0, and play
    /// time always comes back.
    /// </summary>
    void LoadData()
    {
        int mHp = PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.hp);
        bounsLimit = 1;
        LevelPlayerTime = 0.0f;
         if (currentStage == Ngui.Xml_GetStageNum(nCurrentGroup * 3 - UpBlock))
        {
            Ngui.Instance.ui_HP(mHp, mHp);
            return;
        }
       
        
        string mData = csKey.GetSaveData();

        string[] getData = mData.Split('/');

        if (int.Parse(getData[5]) == 0 && int.Parse(getData[0]) > 0 )
        {
           Player.Instance.SetCurrntHp_Sp(int.Parse(getData[0]), int.Parse(getData[1]));
           bounsLimit = int.Parse(getData[3]);
           RevivalCount = int.Parse(getData[4]);
           Ngui.Instance.ui_HP(mHp,int.Parse(getData[0]));
        }
        LevelPlayerTime = float.Parse(getData[2]);
    }

    /// <summary>
    /// Waits 7 s and then another 6 s in scaled time, freezes time, and commits the stage results
    /// before the progress below is written.
    /// </summary>
    private IEnumerator ClearBouns(float deley)
    {
        yield return new WaitForSeconds(7f);

        if (Ngui.Instance.ui_ClearStage.activeSelf == false)
            Ngui.Instance.ui_ClearStage.SetActive(true);

        yield return new WaitForSeconds(6.0f);

        Time.timeScale = 0.0f;

        AddKey_StageInfo();
        SendData(SEND.Clear);
        
        bool First = true;

        int groupLevel = hightLevel - (nCurrentGroup * 3);
        if (nCurrentGroup == 31)
        {
            csKey.SetCurrentStage(nCurrentGroup * 3 - UpBlock);
        }
        else if ((nCurrentGroup + 1) * 3 > hightLevel) // 레벨보다 스테이지가 작을때, 도전모드
        {
            csKey.SetHightLevel(hightLevel + 1);
            if (nCurrentGroup < MonsterPowerUpBlock)
            {
                for (int i = 0; i < cPetMenu.TM_PetList.childCount; i++)
                {
                    if (cPetMenu.TM_PetList.GetChild(i).transform.GetChild(0).name.IndexOf(SpawnBossName.Split('_')[1]) != -1)
                    {
                        csKey.SetInt("PP_NEWPET", 1);
                        csKey.SetPet(i);
                        break;
                    }
                }
            }
            if (groupLevel == 2)
            {
                csKey.SetCurrentLevelGroup(nCurrentGroup + 1);//이제 다음 그룹 레벨로 바뀜
                csKey.SetInt("PP_CURRENTLEVELGROUP", nCurrentGroup + 1);//이제 다음 그룹 레벨로 바뀜
                csKey.SetCurrentStage(nCurrentGroupEndStage);
            }
            else
            {
                csKey.SetCurrentStage(currentStage);
            }
        }
        else if (currentStage >= nCurrentGroupEndStage)
        {
            csKey.SetCurrentLevelGroup(nCurrentGroup + 1);
            csKey.SetInt("PP_CURRENTLEVELGROUP", nCurrentGroup + 1);
            if (currentLevel == 0 && UpBlock == 0)
                csKey.SetCurrentStage(0); //스테이지 0으로
            else
                csKey.SetCurrentStage(nCurrentGroupEndStage);

            First = false;
        }
        
        if (nCurrentGroup >= MonsterPowerUpBlock)
        {
            Ngui.Instance.win_ClearWinOpen(false, groupLevel +1);
        }
        else
            Ngui.Instance.win_ClearWinOpen(First, 3);
        SaveData(true);
    }

	
	public void SendData(SEND _send)
    {
        // Picks the matching log coroutine; both post stats and the three slot items as "a/b/c/".
        StartCoroutine(_send == SEND.Death ? IE_SendData_Death() : IE_SendData_Clear());
    }
    IEnumerator IE_SendData_Death()
    {
        WWWForm wForm = new WWWForm();
        wForm.AddField("select", "Log_Death");
        wForm.AddField("stage", currentStage);
        wForm.AddField("hp", PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.hp));
        wForm.AddField("def", PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.def));
        wForm.AddField("str", PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str));

        string itemS = csKey.GetSlotItem(0) + "/" + csKey.GetSlotItem(1) + "/" + csKey.GetSlotItem(2) + "/";
        wForm.AddField("item", itemS);
        WWW www = new WWW(csWeb.Instance.Getuser_Php(), wForm);

        yield return www;
    }

    IEnumerator IE_SendData_Clear()
    {
        WWWForm wForm = new WWWForm();
        wForm.AddField("select", "Log_Clear");
        wForm.AddField("clear", csKey.GetHightLevel());
        wForm.AddField("hp", PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.hp));
        wForm.AddField("def", PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.def));
        wForm.AddField("str", PlayerState.Instance.GetPlayerValue(PlayerState.STATTYPE.str));

        string itemS = csKey.GetSlotItem(0) + "/" + csKey.GetSlotItem(1) + "/" + csKey.GetSlotItem(2) + "/";
        wForm.AddField("item", itemS);

        WWW www = new WWW(csWeb.Instance.Getuser_Php(), wForm);

        yield return www;
    }

    //---------------------------------------
    // 카메라 쉐이크
    public void OnCameraShake(float _Value, float _time)
    {
        // A new request is ignored while a shake is running.
        if (bCameraShake)
            return;

        bCameraShake = true;
        fCameraShakeValue = _Value;
        fCameraShakeEndTime = _time;
        fCameraShakeCurrentTime = _time;

    }
    private void CameraShakeIng()
    {
        if (GameMode == GAMEMODE.Pause)
            return;

        if (!bCameraShake) return;

        fCameraShakeCurrentTime -= Time.deltaTime;

        // Amplitude fades linearly to 0 over the duration; for a value of 0.1 over 0.2 s, it is
        // 0.05 halfway. The shake freezes in Pause and snaps back to the origin when time runs
        // out.
        float _Rate = (1 - (fCameraShakeCurrentTime / fCameraShakeEndTime));

        float _Value = Mathf.Lerp(fCameraShakeValue, 0.0f, _Rate);

        transform.localPosition = UnityEngine.Random.insideUnitSphere * _Value;

        if (fCameraShakeCurrentTime < 0.0f)
        {
            bCameraShake = false;
            transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        }
    }
    //---------------------------------------


    public void OnBgShake(float _Value, float _time)
    {
        // Unlike the camera shake, a new background shake restarts one that is already running.
        bBgShake = true;
        fBgShakeValue = _Value;
        fBgShakeEndTime = _time;
        fBgShakeCurrentTime = _time;
    }
    private void BgShakeIng()
    {
        if (GameMode == GAMEMODE.Pause)
            return;

        if (!bBgShake) return;

        fBgShakeCurrentTime -= Time.deltaTime;

        float _Rate = (1 - (fBgShakeCurrentTime / fBgShakeEndTime));

        float _Value = Mathf.Lerp(fBgShakeValue, 0.0f, _Rate);

        BG.transform.localPosition = UnityEngine.Random.insideUnitSphere * _Value;

        if (fBgShakeCurrentTime < 0.0f)
        {
            bBgShake = false;
            BG.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        }
    }



    //------------------------------------
    #endregion MonoBehaviour Functions
}
