/*
 * Runs coroutines that post WWW forms to two PHP endpoints. They read a version number, fetch
 * server time to anchor the local clock and stamp the pet-money and present timers in csKey,
 * verify purchase signatures before granting cash, and pass multiplayer messages through numbered
 * slots. It also listens for Google Play connection events and stores the player id. Failed time
 * requests and message sends retry after one second, and message reading polls continuously.
 */
using UnityEngine;
using System.Collections;
using UnionAssets.FLE;
using TapjoyUnity;

public class csWeb : MonoBehaviour
{
    /// <summary>
    /// Caches the instance that Instance found or created.
    /// </summary>
    private static csWeb instance_;

    /// <summary>
    /// Tells IE_SetTime which csKey timestamp and flag to write.
    /// </summary>
    public enum SERVERTIME { petmoney, present }
    /// <summary>
    /// Stored in PP_THIEF and PP_THIEF_PRESENT. Get marks a timestamp that the next successful
    /// GetTime replaces with server time.
    /// </summary>
    public enum stThief { None, Get }

    string user_Php = "http://game-server.example/noble/php/user02.php";
    string user_ServerPhp = "http://game-server.example/noble/php/Server.php";

    /// <summary>
    /// Holds the Google Play player id and stays null until OnPlayerConnected runs.
    /// </summary>
    static string APIKey = null;

    // 시간 제어 값
    // 커넥션 시간
    public bool ConnectTimeServer = false;
    // 커넥션 시간에서 자신의 로컬 시간을 더한 값
    public int ConnectTime;

    /// <summary>
    /// MessageSendId is the next slot number to write, and MessageGetId is the next one to read.
    /// The reader advances only after a message arrives.
    /// </summary>
    public int MessageSendId = 0;
    public int MessageGetId = 1;

    private int Send_MessageNum = 0;
    private int Get_MessageNum = 0;

    public static csWeb Instance
    {
        get
        {
            // Uses an instance already in the scene when there is one. Otherwise it creates a new
            // GameObject carrying this component.
            if (instance_ == null)
            {
                instance_ = (csWeb)FindObjectOfType(typeof(csWeb));
                if (instance_ == null)
                {
                    // Need to create a new GameObject to attach the singleton to
                    GameObject go = new GameObject("csWeb");
                    instance_ = (csWeb)go.AddComponent(typeof(csWeb));
                }
            }
            return instance_;
        }
    }

    public string Getuser_Php() { return user_Php; }



    void Start()
    {
        GetTime();
    }

    void Awake()
    {
        // Registered in Awake so the handlers are in place before Start starts the first request.
        SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnPlayerConnected);
        SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", OnPlayerDisconnected);
        SA_Singleton<GooglePlayConnection>.instance.addEventListener("connection_result_received", OnConnectionResult);
    }

    // Update is called once per frame
    void Update()
    {
    }
    public void Connect()
    {
        // Connects only when not already connected, while ConncetButtonPress toggles the
        // connection.
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            SA_Singleton<GooglePlayConnection>.instance.connect();
        }
    }
    public void ConncetButtonPress()
    {
        if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
            
            SA_Singleton<GooglePlayConnection>.instance.disconnect();
          
        } else {
            
            SA_Singleton<GooglePlayConnection>.instance.connect();
        }
    }

    void OnPlayerConnected()
    {
        
        APIKey = SA_Singleton<GooglePlayManager>.instance.player.playerId;
    }

    void OnPlayerDisconnected()
    {
    
        
    }

    void OnConnectionResult(CEvent e)
    {
        GooglePlayConnectionResult result = e.data as GooglePlayConnectionResult;
        
      
    }




    public void GetVersion()
    {
        StartCoroutine(IE_GetVersion());
    }

    IEnumerator IE_GetVersion()
    {
        WWWForm wForm = new WWWForm();

        wForm.AddField("select", "Version");

        WWW www = new WWW(user_Php, wForm);
        yield return www;

        // A non-numeric reply makes int.Parse throw, which ends the coroutine without saving a
        // version.
        if (www.error == null && www.text.Trim() != "mysql Server Connection Error")
        {
            csKey.SetInt("PP_VERSION", int.Parse(www.text.Trim()));
        }
    }

    public void GetTime()
    {
        StartCoroutine(IE_GetTime());
    }

    IEnumerator IE_GetTime()
    {
        WWWForm wForm = new WWWForm();

        wForm.AddField("select", "GetTime");

        WWW www = new WWW(user_Php, wForm);
        yield return www;

        if (www.error == null)
        {
            if (www.text.Trim() == "mysql Server Connection Error")
            {
                ConnectTimeServer = false;
                // Retries every second with no limit, and ConnectTimeServer stays false until a
                // reply succeeds.
                StartCoroutine(IE_ReGetTime(1f));
            }
            else
            {
                ConnectTimeServer = true;
                // The server seconds, minus a fixed constant, minus the local seconds already
                // elapsed. Adding Time.time later gives current server time. For example, a reply
                // of constant plus 5000 at Time.time 120 gives 4880, which reads as 5080 at
                // Time.time 200.
                ConnectTime = int.Parse(www.text.Trim()) - 1424640388 - (int)Time.time;

                // 시간 조사대를 시간을 제갱신한다.
                if (csKey.GetInt("PP_THIEF") == (int)stThief.Get)
                {
                    csKey.SetPetMoneyTime(ConnectTime);
                    csKey.SetInt("PP_THIEF", (int)stThief.None);
                }
                if (csKey.GetInt("PP_THIEF_PRESENT") == (int)stThief.Get)
                {
                    csKey.SetPresentTime(ConnectTime);
                    csKey.SetInt("PP_THIEF_PRESENT", (int)stThief.None);
                }
            }
        }
        else
        {
            ConnectTimeServer = false;
            StartCoroutine(IE_ReGetTime(1f));
        }
    }

    public void SetTime(SERVERTIME _type)
    {
        // Marks the time as unknown until IE_SetTime receives a reply.
        ConnectTimeServer = false;
        StartCoroutine(IE_SetTime(_type));
    }

    public void Receipt(string _itemorg, string _itemsign, string _item, string _type)
    {
        StartCoroutine(IE_Receipt(_itemorg, _itemsign, _item, _type));
    }

    IEnumerator IE_Receipt(string _itemorg, string _itemsign, string _item, string _type)
    {
        WWWForm wForm = new WWWForm();

        wForm.AddField("select", "Signature");
        wForm.AddField("org", _itemorg);
        wForm.AddField("singed", _itemsign);
        wForm.AddField("type", _type);

        WWW www = new WWW(user_Php, wForm);
        yield return www;

        if (www.error == null)
        {
            // The endpoint answers "1" for a valid signature. Each known product grants its reward
            // and reports a KRW purchase to Tapjoy.
            if (www.text.Trim() == "1")
            {
                bool buy_ = false;

                switch (_item)
                {
                    case "mobs_coin0":
                        csKey.AddCash(200);
                        Tapjoy.TrackPurchase(_type + "-2500", "KRW", 2500, null);
                        buy_ = true;
                        break;
                    case "mobs_coin1":
                        csKey.AddCash(500);
                        buy_ = true;
                        Tapjoy.TrackPurchase(_type + "-4900", "KRW", 4900, null);
                        break;
                    case "mobs_coin2":
                        Ngui.Instance.win_InappAtfChose();
                        csKey.SetInappAtfChose(true);
                        Tapjoy.TrackPurchase(_type + "-9900", "KRW", 9900, null);
                        buy_ = true;
                        break;
                }

                // An accepted but unknown product id grants nothing and skips these UI updates.
                if (buy_)
                {
                    // Setting 2 here makes objects with BuyHide deactivate the next time they are
                    // enabled.
                    csKey.BuyBag(2);
                    csSound.Instance.Play(csSound.TYPE.Present);

                    Ngui.Instance.Hide_Lock();
                    Ngui.Instance.ui_CashUpdate();
                    Ngui.Instance.win_DeleyActive(false);
                }
            }
            else
            {
                // Any reply other than "1" is only reported to Tapjoy as an event naming the type
                // and item. Nothing is granted.
                Tapjoy.TrackEvent(_type + " - hacking - " + _item, 0);
            }
        }
    }


    IEnumerator IE_ReGetTime(float deley)
    {
        // Waits, then restarts the request. Because each retry can schedule another, failures
        // repeat until the server answers.
        yield return new WaitForSeconds(deley);
        StartCoroutine(IE_GetTime());
    }

    IEnumerator IE_ReSetTime(float deley, SERVERTIME _type)
    {
        yield return new WaitForSeconds(deley);
        StartCoroutine(IE_SetTime(_type));
    }

    IEnumerator IE_SetTime(SERVERTIME _type)
    {
        WWWForm wForm = new WWWForm();

        wForm.AddField("select", "GetTime");

        WWW www = new WWW(user_Php, wForm);
        yield return www;

        if (www.error == null)
        {
            if (www.text.Trim() == "mysql Server Connection Error")
            {
                ConnectTimeServer = false;
                StartCoroutine(IE_ReSetTime(1f, _type));
            }
            else
            {
                int serverTime = 0;

                ConnectTimeServer = true;
                ConnectTime = int.Parse(www.text.Trim()) - 1424640388 - (int)Time.time;

                // Unlike ConnectTime, the stored stamp does not subtract Time.time. A reply of
                // constant plus 5000 stores 5000.
                serverTime = int.Parse(www.text.Trim()) - 1424640388;

                switch (_type)
                {
                    case SERVERTIME.petmoney:
                        csKey.SetPetMoneyTime(serverTime);
                        csKey.SetInt("PP_THIEF", (int)stThief.None);
                        break;
                    case SERVERTIME.present:
                        // Schedules a gift notification 86400 / 4 = 21600 seconds ahead.
                        Manager.Instance.LocalNotification(Manager.ALRAM.gift, 86400 / 4);
                        csKey.SetPresentTime(serverTime);
                        csKey.SetInt("PP_THIEF_PRESENT", (int)stThief.None);
                        break;
                }
            }
        }
        else
        {
            ConnectTimeServer = false;
            StartCoroutine(IE_ReSetTime(1f, _type));
        }
    }





    //------------------------------------------------------- 서버에서 메시지를 쓰고 읽는다 -------------------------//
    public void GetMessage()
    {
        StartCoroutine(IE_GetMessage());
    }

    IEnumerator IE_GetMessage()
    {
        // The master reads slot id 1 and writes id 0, and the other side does the reverse. Each
        // side reads what the other writes.
        int id_ = (Manager.Instance.MultyMode == Manager.MULTI.Master) ? 1 : 0;

        WWWForm wForm = new WWWForm();

        wForm.AddField("select", "Get_Data");
        wForm.AddField("id", id_);
        wForm.AddField("num", MessageGetId);

        WWW www = new WWW(user_ServerPhp, wForm);
        yield return www;

        if (www.error == null)
        {
            // A reply of "-1" means that number has no message yet. The same number is asked for
            // again, so messages are handled in order.
            if (www.text.Trim() != "-1")
            {
                N_Multiplay.Instance.MessageAction(www.text.Trim());
                NGUIDebug.Log(www.text.Trim());

                MessageGetId++;
            }
        }
        else
        {
            NGUIDebug.Log("false");
        }

        // Starts the next poll right after any reply or error, with no wait. Every GetMessage call
        // therefore starts its own endless loop.
        GetMessage();
    }

    public void SendMessage(string _msg)
    {
        StartCoroutine(IE_SendMessage(_msg));
    }

    IEnumerator IE_SendMessage(string _msg)
    {
        int id_ = (Manager.Instance.MultyMode == Manager.MULTI.Master) ? 0 : 1;

        WWWForm wForm = new WWWForm();

        wForm.AddField("select", "Create_Data");
        wForm.AddField("id", id_);
        wForm.AddField("num", MessageSendId);
        wForm.AddField("data", _msg);

        WWW www = new WWW(user_ServerPhp, wForm);
        // The counter advances before the reply arrives, so overlapping SendMessage calls still
        // get distinct numbers.
        MessageSendId++;

        yield return www;
        // 실패하면 같은 번호로 다시 보낸다: 번호가 비면 상대는 그 번호만 기다린다
        while (www.error != null)
        {
            yield return new WaitForSeconds(1f);
            www = new WWW(user_ServerPhp, wForm);
            yield return www;
        }

        if (www.error == null)
        {
            if (www.text.Trim() == "ok")
            {
                NGUIDebug.Log(www.text.Trim());
            }
        }
    }

    public void MessageDel()
    {
        StartCoroutine(IE_MessageDel());
    }

    IEnumerator IE_MessageDel()
    {
        WWWForm wForm = new WWWForm();
        // Asks the endpoint to delete all stored messages and logs its reply, without checking for
        // errors.
        wForm.AddField("select", "Del_AllData");
        WWW www = new WWW(user_ServerPhp, wForm);
        yield return www;
        NGUIDebug.Log(www.text.Trim());
    }
}
