// Stand-in for the Tapjoy plug-in (offers, video placements, virtual currency): no content is ever
// ready, showing does nothing, the currency balance is 0 and is answered through its event.
#pragma warning disable CS0067 // events src/ subscribes to that this stand-in never raises
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnOffersResponse, OnVideoStart, OnVideoComplete;
		public static event Action<string> OnOffersResponseFailure, OnAwardCurrencyResponseFailure, OnSpendCurrencyResponseFailure,
			OnGetCurrencyBalanceResponseFailure, OnVideoError;
		public static event Action<string, int> OnAwardCurrencyResponse, OnSpendCurrencyResponse, OnGetCurrencyBalanceResponse, OnEarnedCurrency;

		public static void GetCurrencyBalance() { if (OnGetCurrencyBalanceResponse != null) OnGetCurrencyBalanceResponse("Gems", 0); }
		public static void SpendCurrency(int amount) { }
		public static void ShowOffers() { }
		public static void ShowDefaultEarnedCurrencyAlert() { }
		public static void SetUserLevel(int level) { }
		public static void TrackEvent(string name, long value) { }
		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId) { }
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess, OnContentReady, OnContentShow, OnContentDismiss;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

		public static TJPlacement CreatePlacement(string name) { return new TJPlacement(); }
		public void RequestContent() { }
		public bool IsContentReady() { return false; }
		public bool IsContentAvailable() { return false; }
		public void ShowContent() { }
	}

	public class TJActionRequest
	{
		public void Completed() { }
	}
}
