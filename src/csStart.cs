/*
 * Boots the game on its first scene and then hands off to the stage scene. Awake initializes Unity
 * Ads, sets the EncryptedPlayerPrefs keys and shows one of two teaser objects. Start writes
 * default save data through csKey for any key not yet stored, starts networking and billing, and
 * loads the stage scene one second later. The object survives scene loads, so the Tapjoy
 * placements and handlers attached in OnEnable stay live until OnDisable detaches them. ReadAd and
 * ShowAd route an AD value to Unity Ads or to one of three Tapjoy placements, and most Tapjoy
 * handlers are empty. The currency-balance handler moves the whole reported Tapjoy balance into
 * the game's cash.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.Advertisements;
using TapjoyUnity;

public class csStart : MonoBehaviour {
	static csStart instance_ = null;

	public enum AD{
				uniy,
				tapjoyVideo,
				tapjoyDisply,
				tapjoyOfferwel,
	};

	private int Version = 2;
	
	/// <summary>
	/// Falls back to creating a new object named KEY when no csStart exists in the scene.
	/// </summary>
	public static csStart Instance {
		get {
			if (instance_ == null) {
				instance_ = FindObjectOfType(typeof(csStart)) as csStart;

				if (instance_ == null) {
					GameObject singleton = new GameObject("KEY");
					instance_ = singleton.AddComponent(typeof(csStart)) as csStart;
				}
			}
			return instance_;
		}
	}

	public int GetVersion()
	{
		return Version;
	}

	public GameObject[] Teaser;
	public GameObject btnStart;
	public UISprite img_Mob;

	public GameObject winTestId;
	public UILabel Label_Id;


	//tapjoy    =========================
	public TJPlacement directPlayPlacement;
	public TJPlacement displayPlacement;
	public TJPlacement offerwelPlacement;
	/// <summary>
	/// Holds the id returned by the notification LocalNotification schedules.
	/// </summary>
	private int LastNotificationId;
	
	/// <summary>
	/// Returns false for any value outside the four cases. The Tapjoy branches use the placement
	/// fields that OnEnable assigns, so calls must come after OnEnable has run.
	/// </summary>
	public bool ReadAd( AD _ad )	{
		if (_ad == AD.uniy) {
						return Advertisement.isReady ();
				} else if (_ad == AD.tapjoyVideo) {
						return directPlayPlacement.IsContentReady ();
				} else if (_ad == AD.tapjoyDisply) {
						return displayPlacement.IsContentReady ();
				} else if (_ad == AD.tapjoyOfferwel) {
						return offerwelPlacement.IsContentReady ();
				}

				return false;
	}

	
	/// <summary>
	/// Checks readiness before showing, so a source with no content ready is skipped silently and
	/// nothing is reported to the caller.
	/// </summary>
	public void ShowAd( AD _ad )	{
		if (_ad == AD.uniy) {
			if (Advertisement.isReady())
				Advertisement.Show();
		}
		
		else if (_ad == AD.tapjoyVideo) {
			if (directPlayPlacement.IsContentReady())
			{
				directPlayPlacement.ShowContent();
			}
		}
		else if (_ad ==AD.tapjoyDisply ) {
			if (displayPlacement.IsContentReady())
			{
				displayPlacement.ShowContent();
			}
		}
		else if (_ad == AD.tapjoyOfferwel) {
			if (offerwelPlacement.IsContentReady())
			{
				offerwelPlacement.ShowContent();
			}
		}
		
		
	}
	
	public void TapJoyTrackEvent( string _name , int _value )	{
		Tapjoy.TrackEvent(_name, _value);
	}
	
	void Awake()
	{


		Advertisement.Initialize ("UNITY_ADS_GAME_ID", false);

		// Keeps this object, and with it the Tapjoy handlers and placements, alive across the
		// scene load that IE_Start triggers.
		DontDestroyOnLoad( transform.gameObject );
		
		// Set in Awake so the keys are already in place when Start begins reading and writing
		// saved values.
		EncryptedPlayerPrefs.keys = new string[]{"PREFS_KEY_PLACEHOLDER_0","PREFS_KEY_PLACEHOLDER_1","PREFS_KEY_PLACEHOLDER_2","PREFS_KEY_PLACEHOLDER_3","PREFS_KEY_PLACEHOLDER_4"};
		
		// The integer Random.Range excludes its upper bound, so shownTeaser is 0 or 1 and exactly
		// one of the first two teasers ends up active.
		int shownTeaser = UnityEngine.Random.Range(0,2);
		
		if(Teaser.Length>0)
		{
			// Only indices 0 and 1 are touched, so a non-empty Teaser array needs at least two
			// elements.
			for(int i=0;i<2;i++)
			{
				
				if(i==shownTeaser)
				{
					Teaser[i].SetActive(true);
				}
				else
				{
					Teaser[i].SetActive(false);
				}
			}
		}

	}


	void TapjoyDel ()
	{
	}
	
	void OnEnable()
	{
		Debug.Log("C# PlacementExample Enable -- Adding Tapjoy Placement delegates");
		// set up event handlers with optional delegates
		Tapjoy.OnOffersResponse += HandleShowOffers;
		Tapjoy.OnOffersResponseFailure += HandleShowOffersFailure;
		TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
		TJPlacement.OnContentReady += HandlePlacementContentReady;
		TJPlacement.OnContentShow += HandlePlacementContentShow;
		TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
		TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
		TJPlacement.OnRewardRequest += HandleOnRewardRequest;
		
		Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
		Tapjoy.OnAwardCurrencyResponseFailure+= HandleAwardCurrencyResponseFailure;
		Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure+= HandleSpendCurrencyResponseFailure;
		Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
		Tapjoy.OnVideoStart += HandleVideoStart;
		Tapjoy.OnVideoError += HandleVideoError;
		Tapjoy.OnVideoComplete += HandleVideoComplete;
	
		// create your placements
		directPlayPlacement = TJPlacement.CreatePlacement("Video");
		displayPlacement = TJPlacement.CreatePlacement("Display");
		offerwelPlacement = TJPlacement.CreatePlacement("Free Coin");
	}
	
	void OnDisable()
	{
		Debug.Log("C#: Disabling and removing Tapjoy Delegates");
		// empty out all the event handlers
		Tapjoy.OnOffersResponse -= HandleShowOffers;
		Tapjoy.OnOffersResponseFailure -= HandleShowOffersFailure;
		TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
		TJPlacement.OnContentReady -= HandlePlacementContentReady;
		TJPlacement.OnContentShow -= HandlePlacementContentShow;
		TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
		TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
		TJPlacement.OnRewardRequest -= HandleOnRewardRequest;
		
		Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse;
		Tapjoy.OnAwardCurrencyResponseFailure-= HandleAwardCurrencyResponseFailure;
		Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure-= HandleSpendCurrencyResponseFailure;
		Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
		Tapjoy.OnVideoStart -= HandleVideoStart;
		Tapjoy.OnVideoError -= HandleVideoError;
		Tapjoy.OnVideoComplete -= HandleVideoComplete;
	}
	
	// Use this for initialization
	void Start () {



		// Restores normal time flow so the scaled WaitForSeconds in IE_Start actually elapses.
		Time.timeScale = 1;

		// Each block below writes a default only when its key is missing, so an existing save is
		// never overwritten. List values are slash-terminated fields; for example, this block
		// builds "0/" repeated 24 times.
		if(!csKey.HasKey( "PP_BAG" ))
		{
			string _stringbuilder = string.Empty;
			for(int i=0; i<24; i++)
			{
				if(i==0){
					_stringbuilder += "0/";
				}else {
					_stringbuilder += "0/";
				}
			}
			csKey.SetString( "PP_BAG" , _stringbuilder );
		}

		if(!csKey.HasKey( "PP_CARD" ))
		{
			string _stringbuilder = string.Empty;
			for(int i=0; i<24; i++)
				_stringbuilder += "0/";
			csKey.SetString( "PP_CARD" , _stringbuilder );
		}

		if(!csKey.HasKey ("PP_DEATHTYPE")){
			csKey.SetInt("PP_DEATHTYPE" , 0);
		}
		
		if(!csKey.HasKey ("PP_STORYLIST"))
		{
			string _stringbuilder = string.Empty;
						for (int i=0; i<10; i++)
						{
								_stringbuilder += "0/";
						}
			csKey.SetString ("PP_STORYLIST", _stringbuilder);
		}
		
		
		if(!csKey.HasKey ("PP_ITEM_W") )
		{
			// Produces ten fields, with the first set to 1_0 and the other nine set to 0_0.
			string _stringbuilder = string.Empty;
						for (int i=0; i<10; i++) {
								if (i == 0) {
										_stringbuilder += "1_0/";
								} else {
										_stringbuilder += "0_0/";
								}
						}
			csKey.SetString ("PP_ITEM_W", _stringbuilder);
		}
		if(!csKey.HasKey ("PP_ITEM_A"))
		{
			string _stringbuilder = string.Empty;
						for (int i=0; i<10; i++) {
								if (i == 0) {
										_stringbuilder += "1_0/";
								} else {
										_stringbuilder += "0_0/";
								}
						}
			csKey.SetString ("PP_ITEM_A", _stringbuilder);
		}
		if(!csKey.HasKey ("PP_COSTUME"))
		{
			// Produces 1/ then 0/ then eight -1/ entries, ten fields in all.
			string _stringbuilder = string.Empty;
						for (int i=0; i<10; i++)
						{

								if (i == 0) {
										_stringbuilder += "1/";
								} else if (i == 1) {
										_stringbuilder += "0/";
								} else {
										_stringbuilder += "-1/";
								}
						}

			csKey.SetString ("PP_COSTUME", _stringbuilder);
		}



		// Builds sixty fields, all 0 except indices 2, 10, 13, 29, 48 and 50, which take the
		// values written below. Index 3 has its own branch but is still written as 0.
		if (!csKey.HasKey ("PP_PLAYERINFO")) {
			string _stringbuilder = string.Empty;
						for (int i = 0; i<60; i++) {

								if (i == 2) {
										_stringbuilder += "120/";
								} else if (i == 3) {
										_stringbuilder += "0/";
								} else if (i == 10) {
										_stringbuilder += "-1_-1_0/";
								} else if (i == 13) {
										_stringbuilder += "-43/";
								} else if (i == 29) {
										_stringbuilder += "-1/";
								} else if(i == 48){
						_stringbuilder += "5861/";
						}else if(i == 50){
									_stringbuilder += "1/";
								} else {
										_stringbuilder += "0/";
								}
				}
				
				csKey.SetString("PP_PLAYERINFO" , _stringbuilder );
		}
		
		if(!csKey.HasKey ("PP_GETSCORE"))
		{
			string _stringbuilder = string.Empty;
						for (int i=0; i<5; i++){
								_stringbuilder += "0/";
						}
			csKey.SetString ("PP_GETSCORE", _stringbuilder);
		}
		
		
		if(!csKey.HasKey("PP_SKILLINFO")){
			// Ten fields given as a literal rather than built in a loop.
			csKey.SetString("PP_SKILLINFO" , "0/1/1/0/0/-1/-1/-1/-1/-1/" );
		}
		if(!csKey.HasKey ("PP_PLAYSTAGE"))
		{
			csKey.SetInt ("PP_PLAYSTAGE",1);
		}
		
		if(!csKey.HasKey ("PP_LOGININFO"))
		{
			csKey.SetString ("PP_LOGININFO","0/0/0/0/0/");
		}
		
		if(!csKey.HasKey ("PP_NEWSKILL"))
		{
			csKey.SetString ("PP_NEWSKILL","0/1/0/0/0/0/0/");
		}		
		
		if(!csKey.HasKey ("PP_NEWITEMCOUNT"))
		{
			csKey.SetInt ("PP_NEWITEMCOUNT",0);
		}	
		
		if(!csKey.HasKey ("PP_NEWPET"))
		{
			csKey.SetInt ("PP_NEWPET",0);
		}
		
		if(!csKey.HasKey ("PP_NEXTLEVELALRAM"))
		{
			csKey.SetInt ("PP_NEXTLEVELALRAM",0);
		}
		if(!csKey.HasKey ("PP_NEWOPTION"))
		{
			csKey.SetInt ("PP_NEWOPTION",0);
		}	
		
		if(!csKey.HasKey ("PP_TIME"))
		{
			// Records the first-launch time as the current DateTime tick count, converted to
			// float.
			csKey.SetFloat("PP_TIME",(float)System.DateTime.Now.Ticks);
		}

		if(!csKey.HasKey ("PP_USERPLAYERDATA"))
		{
			csKey.SetString("PP_USERPLAYERDATA" , "0/");
		}
		
		if(!csKey.HasKey ("PP_KILLCOUNT"))
		{
			csKey.SetInt("PP_KILLCOUNT" , 0);
		}
		
		if(!csKey.HasKey ("PP_UPGREADTYPE"))
		{
			csKey.SetInt("PP_UPGREADTYPE" , 0);
		}
		
		if(!csKey.HasKey ("PP_MISSION"))
		{
			string _stringbuilder = string.Empty;
						for (int i=0; i<20; i++){
								_stringbuilder += "0_0/";
						}
			csKey.SetString ("PP_MISSION", _stringbuilder);
		}
		
		if(!csKey.HasKey ("PP_OP_AUTOSKILLCHANGE"))
		{
			csKey.SetInt("PP_OP_AUTOSKILLCHANGE" , 0);
		}
		
		if(!csKey.HasKey ("PP_PET"))
		{
			string _stringbuilder = string.Empty;

						// Builds sixty fields, with index 45 set to 1 and every other field set to
						// 0.
						for (int i=0; i<60; i++){
								if(i == 45){
										_stringbuilder += "1/";
								}else
										_stringbuilder += "0/";
						}
			csKey.SetString ("PP_PET", _stringbuilder);
		}
		
		if(!csKey.HasKey ("PP_PETEXP"))
		{
			string _stringbuilder = string.Empty;
						for (int i=0; i<60; i++){
								_stringbuilder += "0_0/";
						}
			csKey.SetString ("PP_PETEXP", _stringbuilder);
		}
		
		if(!csKey.HasKey ("PP_STAGEREWARD"))
		{
			string _stringbuilder = string.Empty;
			for (int i=0; i<60; i++){
				_stringbuilder += "0/";
			}
			csKey.SetString ("PP_STAGEREWARD", _stringbuilder);
		}
		
		if(!csKey.HasKey("PP_THIEF"))
		{
			csKey.SetInt ("PP_THIEF",1);	
					}
		

		if(!csKey.HasKey ("PP_THIEF_PRESENT"))
		{
			csKey.SetInt ("PP_THIEF_PRESENT",0);
		}


		if(!csKey.HasKey ("PP_NOTIFICATION"))
		{
			csKey.SetString ("PP_NOTIFICATION","0/0/0/");
		}

		if(!csKey.HasKey ("PP_CURRENTLEVELGROUP"))
		{
			csKey.SetInt("PP_CURRENTLEVELGROUP" , 0);
		}

		if(!csKey.HasKey ("PP_SOUNDEFFECT"))
		{
			csKey.SetInt("PP_SOUNDEFFECT" , 1);
		}
		
		if(!csKey.HasKey ("PP_SOUNDBGM"))
		{
			csKey.SetInt("PP_SOUNDBGM" , 1);
		}
		
		if(!csKey.HasKey ("PP_INAPPFAILURE"))
		{
			csKey.SetString("PP_INAPPFAILURE" , "0/0/0/0/");
		}


		// Unlike the defaults above, this value is written on every launch, whether or not the key
		// exists.
		csKey.SetInt ("PP_VERSION", -1);


		// If the stored player character is not marked as bought, switches to character 1.
		if(!csKey.GetBuyChr(csKey.GetPlayerChr())){
			csKey.ChangeChr(1);
		}


		// Networking and billing start only after every default above has been written.
		csWeb.Instance.Connect ();
		csWeb.Instance.GetVersion ();
		
		N_BillingManager.init();
		
		// The return value is discarded, so this line only queries readiness.
		ReadAd(csStart.AD.uniy) ;

		// Loads the stage scene after one second, independent of the teaser images or the start
		// button.
		StartCoroutine( IE_Start(1f));

	}
	
	/// <summary>
	/// Cancels every pending local notification before scheduling a new one, so only the
	/// notification from this call stays queued. The last argument passed is 10.
	/// </summary>
	void LocalNotification () {
		
		AndroidNotificationManager.instance.CancelAllLocalNotifications();
		LastNotificationId =  AndroidNotificationManager.instance.ScheduleLocalNotification("날려라 몬스터!", "선물이 도착했습니다.", 10 );
		
	}


	/// <summary>
	/// Hides the given object, switches img_Mob to a different sprite and reveals the start button.
	/// </summary>
	public void ui_imgChang_mog (GameObject _go) {
		_go.SetActive( false );
		img_Mob.spriteName = "prologue_p_02";
		btnStart.SetActive (true);
	}
	
	
	/// <summary>
	/// Performs the same two steps as IE_Start, but without the delay.
	/// </summary>
	public void btn_GameStart () {
		csKey.SetInt("PP_GAMEMODE" , (int)csKey.GAMEMODE.Normal);
		Application.LoadLevel("stage");
	}

		public void Close( GameObject _go ) {
				_go.SetActive (false);
	}

	/// <summary>
	/// Activates the given object once the delay has passed in scaled time.
	/// </summary>
	IEnumerator IE_Show( GameObject _go ,float deley ) {
				yield return new WaitForSeconds (deley);
				_go.SetActive (true);
	}
	
	
		IEnumerator IE_Start( float deley ) {
				yield return new WaitForSeconds (deley);
				csKey.SetInt ("PP_GAMEMODE", (int)csKey.GAMEMODE.Normal);
				Application.LoadLevel ("stage");
	}
	
	
	// tapjoy ==============================
	public void HandlePlacementRequestSuccess(TJPlacement placement)
	{
		// this callback is very important
		// this is triggered everytime content is ready by placement name
		// be sure to use placement.isContentReady() for checks later on before showing content
	}
	
	public void HandlePlacementRequestFailure(TJPlacement placement, string error)
	{
				UnityEngine.Debug.Log("C#: HandlePlacementRequestFailure");
	}
	
	public void HandlePlacementContentReady(TJPlacement placement)
	{
		if (placement.IsContentAvailable())
		{
		}
		else
		{
			UnityEngine.Debug.Log("C#: no content");
		}
	}
	
	public void HandlePlacementContentShow(TJPlacement placement)
	{
	}
	
	public void HandlePlacementContentDismiss(TJPlacement placement)
	{
	}
	
	/// <summary>
	/// Completes every purchase request at once, so Tapjoy is always told the purchase succeeded
	/// and no custom UI is shown.
	/// </summary>
	void HandleOnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
	{
		// Virtual goods purchase dialog box displayed.  Provide your custom UI here.
		// Call the request.Completed() or request.Canceled() methods depending on the situation to notify the Tapjoy server
		// whether purchase was successful or canceled by user.
		request.Completed();
	}
	
	/// <summary>
	/// Completes every reward request immediately, in the same way as purchase requests.
	/// </summary>
	void HandleOnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
	{
		// Virtual reward dialog box displayed.  Provide your custom UI here.
		// Call the request.Completed() or request.Canceled() methods depending on the situation to notify the Tapjoy server
		// whether reward was viewed successfully or user canceled out of reward viewing flow.
		request.Completed();
	}
	
	
	public void HandleAwardCurrencyResponse(string currencyName, int balance)
	{
	}
	
	public void HandleAwardCurrencyResponseFailure(string error)
	{
	}

		public void HandleSpendCurrencyResponse(string currencyName, int balance)
	{
	}

	public void HandleSpendCurrencyResponseFailure(string error)
	{
	}

	/// <summary>
	/// Shows Tapjoy's default alert. The amount earned is not added to the game's cash here.
	/// </summary>
	public void HandleEarnedCurrency(string currencyName, int amount)
		{
		Tapjoy.ShowDefaultEarnedCurrencyAlert ();
		}
	

	/// <summary>
	/// Adds the whole reported balance to the game's cash, then spends that same amount on Tapjoy
	/// so it is not credited again by a later balance response. For example, a balance of 50 adds
	/// 50 cash and spends 50, and the cash display is refreshed last.
	/// </summary>
	public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
	{
			csKey.AddCash(balance);
			Tapjoy.SpendCurrency(balance);
          Ngui.Instance.ui_CashUpdate();

	}
	
	public void HandleGetCurrencyBalanceResponseFailure(string error)
	{
	}
	
	// Example Delegates 
	public void HandleShowOffers()
	{
	}
	
	public void HandleShowOffersFailure(string error)
	{
	}
	public void HandleVideoStart()
	{
	}
	
	public void HandleVideoError(string status)
	{
	}
	
	public void HandleVideoComplete()
	{
	}
}
