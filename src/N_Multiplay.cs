/*
 * Runs a two-player session over Google Play real-time multiplayer and mirrors every outgoing
 * message to csWeb as well. Start subscribes to the GooglePlayRTM invitation, room-created and
 * data events, and OnDestroy removes those subscriptions. Outgoing game events go through
 * SendMessage, which puts a short tag and '@' in front of a '/'-separated payload. Incoming bytes
 * are decoded as UTF-8 and parsed by MessageAction, which drives the opponent's Dummy object and
 * the networked mobs. bPlayerInit records whether this side has sent its Init package: FixedUpdate
 * sends it once the room is active, an incoming Init sends it too, and InviteFriends clears the
 * flag.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class N_Multiplay : AndroidNativeExampleBase
{
	/// <summary>
	/// The value chosen here selects the tag in SendMessage. PlayerCraze*, Play1 and Mob have no
	/// case there and are sent with an empty tag, so a receiver's MessageAction drops them when the
	/// payload holds no '@'.
	/// </summary>
	public enum PACKAGE
	{
		Init = 0,				// 시작
		Play0 = 1,
		PlayerPos = 2,			// 플레이어 위치
		PlayerAttackMotion = 3,	// 플레이어 공격모션
		PlayerAttackStart = 4,	// 플레이어 투사체 생성
		PlayerAttackEnd = 5,	// 플레이어 투사체 충돌
		PlayerDodgeStart = 6,  	// 플레이이 닷지 시작
		PlayerDodgeEnd = 7,  	// 플레이이 닷지 끝
		PlayerFinishStart = 8, 	// 플레이어 피니시 시작
		PlayerFinishEnd = 9, 	// 플레이어 피니시 끝
		PlayerCrazeStart = 10, 	// 플레이어 크레이즈 시작
		PlayerCrazeEnd = 11, 	// 플레이어 크레이즈 끝
		Play1 = 12,
		Mob = 13,				// 플레이어 몹 공통
		MobCreate = 14,			// 몹 생성
		MobShow = 15,			// 몹 보이기
		MobHide = 16			// 몹 숨기기
	}
	
	/// <summary>
	/// Cached by Instance; filled on first access.
	/// </summary>
	private static N_Multiplay instance_;
	public GameObject avatar;
	public GameObject hi;
	
	/// <summary>
	/// True once this side's Init package has been sent; it stops FixedUpdate and an incoming "i"
	/// from sending it again.
	/// </summary>
	private bool bPlayerInit = false;

	public GameObject Dummy;
	private Texture defaulttexture;
	/// <summary>
	/// Stored by OnInvite and read by OnInvDialogComplete when the player accepts.
	/// </summary>
	private string inviteId;
	
	
	public static N_Multiplay Instance
	{
		get
		{
			// Resolution order: the cached field, then a search of the scene, and finally a new
			// GameObject named "MultiPlay" with this component added.
			if(instance_ == null)
			{
				instance_ = FindObjectOfType(typeof(N_Multiplay)) as N_Multiplay;
				if(instance_ == null){
					var go = new GameObject("MultiPlay");
					instance_ = go.AddComponent(typeof(N_Multiplay)) as N_Multiplay;
				}
			}
			return instance_;
		}
	}

	/// <summary>
	/// The GooglePlayRTM actions are static events, so OnDestroy must remove these handlers;
	/// otherwise a destroyed object would stay subscribed.
	/// </summary>
	void Start () {
		GooglePlayRTM.ActionInvitationReceived += OnInvite;
		GooglePlayRTM.ActionRoomCreated += OnRoomCreated;
		GooglePlayRTM.ActionDataRecieved += OnGCDataReceived;
	}
	
	void OnDestroy () {
		GooglePlayRTM.ActionInvitationReceived -= OnInvite;
		GooglePlayRTM.ActionRoomCreated -= OnRoomCreated;
		GooglePlayRTM.ActionDataRecieved -= OnGCDataReceived;
	}
	
	
	
	public void ShowWatingRoom() {
		SA_Singleton<GooglePlayRTM>.instance.ShowWaitingRoomIntent();
	}
	
	private void findMatch() {
		int minPlayer = 1;
		int maxPlayer = 2;
		int roomVariant = 0;    //	0 - DEFAULT

		SA_Singleton<GooglePlayRTM>.instance.FindMatch(minPlayer, maxPlayer, roomVariant);
	}
	
	public void InviteFriends() {
		int minPlayer = 1;
		int maxPlayer = 2;
		SA_Singleton<GooglePlayRTM>.instance.OpenInvitationBoxUI(minPlayer, maxPlayer);
		
		// Cleared so that the next room to become active sends Init again from FixedUpdate.
		bPlayerInit = false;

	}

	/// <summary>
	/// Switches the UI and Manager into play mode, then sends this player's Init. For example,
	/// character 3, costume 1, colours 2 and 5 at (10.5, -4.2) gives "i@3/1/2/5/10.5/-4.2/". The
	/// trailing '/' adds an empty seventh field that the receiver never reads.
	/// </summary>
	void ServerPlayerInit()
	{
		Ngui.Instance.win_MenuClose();
		Ngui.Instance.ui_inGameUi(true);
		Manager.Instance.Initialize();
		Manager.Instance.GameMode = Manager.GAMEMODE.Play;
		
		// ps/costumeNum/color/color/posX/posZ
		string _initData = csKey.GetPlayerChr()+"/"+csKey.GetSelectCostume()+"/"+Player.Instance.Costume_Color_A+"/"+Player.Instance.Costume_Color_W+"/"+Player.Instance.transform.position.x+"/"+Player.Instance.transform.position.z+"/";
		
		SendMessage(_initData, PACKAGE.Init);
		bPlayerInit = true;
	}
	
	
	/// <summary>
	/// Master path over the web server: clears csWeb messages, resets both message ids to 0 and
	/// starts polling before Init. The guest path below skips MessageDel.
	/// </summary>
	public void btn_PhpServerMaster(GameObject _go)
	{
		csWeb.Instance.MessageDel();
		Manager.Instance.MultyMode = Manager.MULTI.Master;
		_go.SetActive(false);
		csWeb.Instance.MessageSendId = 0;
		csWeb.Instance.MessageGetId = 0;
		csWeb.Instance.GetMessage();
		ServerPlayerInit();
	}

	public void btn_PhpServerGuest(GameObject _go)
	{
		Manager.Instance.MultyMode = Manager.MULTI.Guest;
		_go.SetActive(false);
		csWeb.Instance.MessageSendId = 0;
		csWeb.Instance.MessageGetId = 0;
		csWeb.Instance.GetMessage();
		ServerPlayerInit();
	}
	
	/// <summary>
	/// The text has no '@', so a receiver's MessageAction ignores it.
	/// </summary>
	public void SendHello() {
		string text = "hello world";
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] buffer = encoding.GetBytes(text);
		
		SA_Singleton<GooglePlayRTM>.instance.SendDataToAll(buffer, GP_RTM_PackageType.RELIABLE);
	}
	
	public void SendMessage(string _data, PACKAGE _package)
	{
		string _send = string.Empty;
		switch(_package)
		{
		case PACKAGE.Init:
			_send = "i@";
			break;
		case PACKAGE.Play0:
			_send = "m@";
			break;
		case PACKAGE.PlayerPos:
			_send = "p@";
			break;
		case PACKAGE.PlayerAttackMotion:
			_send = "pam@";
			break;
		case PACKAGE.PlayerAttackStart:
			_send = "pas@";
			break;
		case PACKAGE.PlayerAttackEnd:
			_send = "pae@";
			break;
		case PACKAGE.PlayerDodgeStart:
			_send = "dos@";
			break;
		case PACKAGE.PlayerDodgeEnd:
			_send = "doe@";
			break;
		case PACKAGE.PlayerFinishStart:
			_send = "fis@";
			break;
		case PACKAGE.PlayerFinishEnd:
			_send = "fie@";
			break;

		case PACKAGE.MobCreate:
			_send = "moc@";
			break;
		case PACKAGE.MobShow:
			_send = "mos@";
			break;
		case PACKAGE.MobHide:
			_send = "moh@";
			break;
		}
		
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] buffer = encoding.GetBytes(_send + _data);
		SA_Singleton<GooglePlayRTM>.instance.SendDataToAll (buffer, _package == PACKAGE.Init ? GP_RTM_PackageType.RELIABLE : GP_RTM_PackageType.UNRELIABLE);	// init 이 없으면 상대는 Dummy 를 만들지 못한다
		// The same string also goes to csWeb, whatever the state of the RTM room.
		csWeb.Instance.SendMessage (_send + _data);
	}
	
	private void LeaveRoom() {
		SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
	}
	
	private void DrawPartisipants() {
	
	}
	
	
	private void UpdateGameState(string msg) {
		
	}

	void FixedUpdate()
	{
		DrawPartisipants();
		
		// Polled on every physics step, so Init is sent on the first step after the room becomes
		// active.
		if (SA_Singleton<GooglePlayRTM>.instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE) 
		{
			if(!bPlayerInit)
			{
				ServerPlayerInit();
			}
		}
		
	}
	
	
	
	/// <summary>
	/// Keeps the id for the dialog; YES accepts the invite and NO opens the inbox.
	/// </summary>
	private void OnInvite(string invitationId) {
		NGUIDebug.Log("You have new invite from firend");
		inviteId = invitationId;
		
		AndroidDialog dialog = AndroidDialog.Create("Invite", "You have new invite from firend", "Start Playing", "Open Inbox");
		dialog.OnComplete += OnInvDialogComplete;
	}
	
	
	private void OnRoomCreated(GP_GamesStatusCodes code) {
		NGUIDebug.Log("Room Create Result:  " + code.ToString());
		
		// The room-creating side marks itself Master; the accepting side becomes Guest in
		// OnInvDialogComplete.
		Manager.Instance.MultyMode = Manager.MULTI.Master;


	}
	
	private void OnInvDialogComplete(AndroidDialogResult result) {
		switch(result) {
		case AndroidDialogResult.YES:
			SA_Singleton<GooglePlayRTM>.instance.AcceptInviteToRoom(inviteId);

			Manager.Instance.MultyMode = Manager.MULTI.Guest;

			break;
		case AndroidDialogResult.NO:
			SA_Singleton<GooglePlayRTM>.instance.OpenInvitationInBoxUI();
			break;
		}
	}

	public void MessageAction(string _str)
	{
		// The tag is the text before the first '@'; only the first two parts are read.
		string[] _tagAndData = _str.Split('@');
		if(_tagAndData.Length < 2) return;	// 태그 없는 패킷 (SendHello)
		
		float _x = 0, _z = 0;
		string[] _data = _tagAndData[1].Split('/');
		switch(_tagAndData[0])
		{
		case "i":
			// Fields 0 to 3 are parsed as ints for SetDummy and fields 4 and 5 as the x and z
			// position; the spawn point (11, 0, 7) is replaced by SetDummyPos right away.
			Dummy = UnityEngine.Object.Instantiate(Resources.Load("PREFAB/Dummy_Player0"), new Vector3(11.0f, 0.0f, 7.0f), Quaternion.identity) as GameObject;
			Dummy.GetComponent<Dummy> ().SetDummy (int.Parse(_data[0]), int.Parse(_data[1]), int.Parse(_data[2]), int.Parse(_data[3]));
			Dummy.GetComponent<Dummy>().SetDummyPos(new Vector3(float.Parse(_data[4]), 0.0f, float.Parse(_data[5])));
			Ngui.Instance.win_MenuClose();
			Ngui.Instance.ui_inGameUi(true);
			Manager.Instance.Initialize();
			Manager.Instance.GameMode = Manager.GAMEMODE.Play;
			if(!bPlayerInit) ServerPlayerInit();	// 상대 init 이 먼저 오면 내 init 도 보낸다
			break;
		case "m":
			break;
			
		case "p": // 플레이어 위치
			_x = float.Parse(_data[0]);
			_z = float.Parse(_data[1]);
			Dummy.GetComponent<Dummy>().SetDummyPos(new Vector3(_x, 0.0f, _z));
			break;
			
		case "pam": // 공격 모션
			// The motion uses the local Player.Instance.AttackType, not a value from the message;
			// "pae" below does the same.
			Dummy.GetComponent<Dummy>().DummyAni.Attack(Player.Instance.AttackType, 0);
			break;
			
		case "pas": // 투사체 생성
			// The only field is an int passed to AttackThrow.
			Dummy.GetComponent<Dummy>().AttackThrow(int.Parse(_data[0]), 0);
			break;
			
		case "pae": // 투사체 충돌
			Dummy.GetComponent<Dummy>().DummyAni.Attack(Player.Instance.AttackType, 0);
			break;
			
		case "dos": // 닷지 시작
			_x = float.Parse(_data[0]);
			_z = float.Parse(_data[1]);
			Dummy.GetComponent<Dummy>().OnDummyDodge(new Vector3(_x, 0.0f, _z));
			break;
			
		case "doe": // 닷지 끝
			_x = float.Parse(_data[0]);
			_z = float.Parse(_data[1]);
			Dummy.GetComponent<Dummy>().SetDummyPos(new Vector3(_x, 0.0f, _z));
			break;
			
		case "fis": // 피니시 시작
			Dummy.GetComponent<Dummy>().OnFinish(true);
			break;
			
		case "fie": // 피니시 끝
			_x = float.Parse(_data[0]);
			_z = float.Parse(_data[1]);
			Dummy.GetComponent<Dummy>().AttackThrowFinish(new Vector3(_x, 0.0f, _z));
			break;

		// Format: name/count/id.../. For example, "moc@Mob_A/3/7/8/9/" splits into six fields, so
		// Math.Min(3, 6 - 3) = 3 and ids 7, 8 and 9 are read from fields 2 to 4.
		case "moc": // 몹 생성
			string _mobName = _data[0];
			int _maxMobCount = int.Parse(_data[1]);
			// 몹 id 는 메시지에 담긴 개수만큼만 있다
			_maxMobCount = Math.Min(_maxMobCount, _data.Length - 3);
			
			UnityEngine.Object _mobPrefab = Resources.Load("PREFAB/" + _mobName);
			// If the prefab name does not load, no mobs are created.
			if(_mobPrefab == null)
			{
				break;
			}
			
			// Each clone is parked inactive at (100, 0, 0) under the pool object and registered
			// with Manager under its id, so that "mos" and "moh" can look it up later.
			GameObject _pool = GameObject.Find("4_ObjectPool");
			for(int i = 0; i < _maxMobCount; i++)
			{
				GameObject copyMob = UnityEngine.Object.Instantiate(_mobPrefab, new Vector3(100, 0.0f, 0.0f), Quaternion.identity) as GameObject;
				copyMob.transform.parent = _pool.transform;
				copyMob.SetActive(false);
				Manager.Instance.AddNetObject(copyMob, int.Parse(_data[i+2]), true);
			}

			break;

		case "mos":	// 몹 보여주기
			// Fields: x, z and mob id; the mob is switched on and placed at (x, 0, z).
			_x = float.Parse(_data[0]);
			_z = float.Parse(_data[1]);
			int _mobId = int.Parse(_data[2]);

			GameObject _mob = Manager.Instance.GetNetObject(_mobId);
			_mob.SetActive(true);
			_mob.transform.position = new Vector3(_x, 0.0f, _z);
			break;
		case "moh":
			int _hideMobId = int.Parse(_data[0]);
			if(!Manager.NetObject.ContainsKey(_hideMobId)) break;	// 받지 않은 몹 (보스)
			GameObject _hideMob = Manager.Instance.GetNetObject(_hideMobId);
			_hideMob.SetActive(false);
			break;
		}
	}

	
	/// <summary>
	/// Decodes the whole buffer as UTF-8, logs it and passes it to MessageAction.
	/// </summary>
	private void OnGCDataReceived(GP_RTM_Network_Package package) {
		UTF8Encoding encoding = new UTF8Encoding();
		var message = encoding.GetString(package.buffer);
		NGUIDebug.Log(message);
		MessageAction(message);
	}
	
}
