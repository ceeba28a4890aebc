// Stand-in for the Android native plug-in: UnionAssets.FLE event dispatching, SA_Singleton, billing
// (answers unpaid), Play sign-in and leaderboard (never connected), real-time multiplayer (no room
// ever becomes active, no invitation arrives), dialogs and local notifications.
#pragma warning disable CS0067 // events src/ subscribes to that this stand-in never raises
using System;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent { public object data; }

	public class EventDispatcher : MonoBehaviour
	{
		Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		List<Delegate> For(string name)
		{
			if (!listeners.ContainsKey(name)) listeners[name] = new List<Delegate>();
			return listeners[name];
		}
		public void addEventListener(string name, EventHandlerFunction handler) { For(name).Add(handler); }
		public void addEventListener(string name, DataEventHandlerFunction handler) { For(name).Add(handler); }
		public void removeEventListener(string name, DataEventHandlerFunction handler) { For(name).Remove(handler); }

		public void dispatch(string name, object data)
		{
			foreach (Delegate d in For(name).ToArray())
			{
				if (d is EventHandlerFunction f) f();
				else ((DataEventHandlerFunction)d)(new CEvent { data = data });
			}
		}
	}
}

// One instance per type, made on first use and kept across scene loads.
public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T instance_;
	public static T instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = FindObjectOfType<T>();
				if (instance_ == null)
				{
					instance_ = new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(instance_.gameObject);
				}
			}
			return instance_;
		}
	}
}

public class AndroidNativeExampleBase : MonoBehaviour { }

// Billing: the store sets up and lists the added products; a purchase or consume ends unsuccessful
// and nothing is owned.
public class GooglePurchaseTemplate { public string SKU, originalJson, signature; }
public class GoogleProductTemplate { public string title; }

public class BillingResult
{
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;
	public bool isSuccess { get { return response == 0; } }
	public BillingResult(int response, string message, string sku = null)
	{
		this.response = response;
		this.message = message;
		if (sku != null) purchase = new GooglePurchaseTemplate { SKU = sku };
	}
}

public class AndroidInventory
{
	public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	public bool IsProductPurchased(string sku) { return false; }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public AndroidInventory inventory = new AndroidInventory();

	public void addProduct(string sku) { inventory.products.Add(new GoogleProductTemplate { title = sku }); }
	public void loadStore(string publicKey) { dispatch("on_billing_setup_finished", new BillingResult(0, "Setup successful")); }
	public void retrieveProducDetails() { dispatch("on_retrieve_produc_finished", new BillingResult(0, "Products retrieved")); }
	public void purchase(string sku) { dispatch("on_product_purchased", new BillingResult(6, "Not paid", sku)); }
	public void consume(string sku) { dispatch("on_product_consumed", new BillingResult(8, "Item not owned", sku)); }
}

// Play sign-in and leaderboard: never connected.
public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }
public class GooglePlayConnectionResult { }

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state { get { return GPConnectionState.STATE_DISCONNECTED; } }
	public void connect() { dispatch("connection_result_received", new GooglePlayConnectionResult()); }
	public void disconnect() { }
}

public class GooglePlayerTemplate { public string playerId; }

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public GooglePlayerTemplate player;
	public void SubmitScoreById(string leaderboardId, int score) { Debug.Log("leaderboard " + leaderboardId + ": " + score); }
}

// Real-time multiplayer: no room, no invitation, nothing is sent.
public enum GP_GamesStatusCodes { }
public enum GP_RTM_PackageType { RELIABLE, UNRELIABLE }
public enum GP_RTM_RoomStatus { ROOM_STATUS_NONE, ROOM_STATUS_ACTIVE }
public class GP_RTM_Room { public GP_RTM_RoomStatus status; }
public class GP_RTM_Network_Package { public byte[] buffer; }

public class GooglePlayRTM : SA_Singleton<GooglePlayRTM>
{
	public static event Action<string> ActionInvitationReceived;
	public static event Action<GP_GamesStatusCodes> ActionRoomCreated;
	public static event Action<GP_RTM_Network_Package> ActionDataRecieved;

	public GP_RTM_Room currentRoom = new GP_RTM_Room();
	public void ShowWaitingRoomIntent() { }
	public void FindMatch(int minPlayers, int maxPlayers, int variant) { }
	public void OpenInvitationBoxUI(int minPlayers, int maxPlayers) { }
	public void OpenInvitationInBoxUI() { }
	public void AcceptInviteToRoom(string invitationId) { }
	public void SendDataToAll(byte[] data, GP_RTM_PackageType type) { }
	public void LeaveRoom() { }
}

// A dialog fires OnComplete with the answer it is given.
public enum AndroidDialogResult { YES, NO }

public class AndroidDialog
{
	public event Action<AndroidDialogResult> OnComplete;
	public static AndroidDialog Create(string title, string message, string yes, string no) { return new AndroidDialog(); }
	public void Answer(AndroidDialogResult result) { if (OnComplete != null) OnComplete(result); }
}

// Local notifications: schedule keeps and returns a new id, cancel removes it.
public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	public List<int> scheduled = new List<int>();
	int lastId;

	public int ScheduleLocalNotification(string title, string message, int seconds) { scheduled.Add(++lastId); return lastId; }
	public void CancelLocalNotification(int id, bool clearFromPrefs) { scheduled.Remove(id); }
	public void CancelAllLocalNotifications() { scheduled.Clear(); }
}
