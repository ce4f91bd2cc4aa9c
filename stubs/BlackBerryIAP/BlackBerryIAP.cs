// Stand-in for the BlackBerry IAP Unity plugin (a billing service): it answers at once, through the same
// events. A purchase is unpaid (PurchaseFailedEvent) unless a test's own call marks its SKU paid; a price
// is the one this stand-in store holds for the SKU, else GetPriceFailedEvent.
using System;
using System.Collections.Generic;

public static class BlackBerryIAP
{
	public enum ErrorCode
	{
		UserCancelled,
		PaymentError,
		ItemNotFound
	}

	public class ErrorEventArgs
	{
		public ErrorCode Error;
		public string ErrorText;
		public string RequestId;
	}

	public class PurchaseEventArgs
	{
		public string DigitalGoodSKU;
		public string RequestId;
	}

	public class PriceEventArgs
	{
		public string Price;
		public string DigitalGoodSKU;
		public string RequestId;
		public string RenewalPrice;
		public string InitialPeriod;
	}

	public class ExistingPurchase
	{
		public string DigitalGoodSku;
		public string PurchaseId;
		public string Date;
		public string LicenseKey;
		public string Metadata;
	}

	public class ExistingSubscription : ExistingPurchase
	{
		public string ItemState;
		public string StartDate;
		public string EndDate;
		public string InitialPeriod;
	}

	public class ExistingPurchasesEventArgs
	{
		public List<ExistingPurchase> ExistingPurchases = new List<ExistingPurchase>();
		public List<ExistingSubscription> ExistingSubscriptions = new List<ExistingSubscription>();
	}

	public class CancelSubscriptionEventArgs
	{
		public string RequestId;
		public bool Cancelled;
		public string PurchaseId;
	}

	public class IsSubscriptionActiveEventArgs
	{
		public string RequestId;
		public bool Active;
	}

	public static event Action<PurchaseEventArgs> PurchaseSuccessfulEvent;
	public static event Action<ErrorEventArgs> PurchaseFailedEvent;
	public static event Action<PriceEventArgs> GetPriceSuccessfulEvent;
	public static event Action<ErrorEventArgs> GetPriceFailedEvent;
	public static event Action<ExistingPurchasesEventArgs> ExistingPurchasesSuccessfulEvent;
	public static event Action<ErrorEventArgs> ExistingPurchasesFailedEvent;
	public static event Action<IsSubscriptionActiveEventArgs> IsSubscriptionActiveSuccessfulEvent;
	public static event Action<ErrorEventArgs> IsSubscriptionActiveFailedEvent;
	public static event Action<CancelSubscriptionEventArgs> CancelSubscriptionSuccessfulEvent;
	public static event Action<ErrorEventArgs> CancelSubscriptionFailedEvent;

	/// <summary>SKU to price, as the store lists them.</summary>
	public static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
	/// <summary>SKUs whose payment went through; set only by a test's own call.</summary>
	public static readonly HashSet<string> paid = new HashSet<string>();
	static int requests;

	public static void SetConnectionMode(bool localTesting)
	{
	}

	public static void Purchase(string sku, string name, string metadata, string purchaseAppName, string purchaseAppIcon, string extraParameters, string requestId)
	{
		string id = (++requests).ToString();
		if(paid.Contains(sku))
		{
			if(PurchaseSuccessfulEvent != null)
				PurchaseSuccessfulEvent(new PurchaseEventArgs { DigitalGoodSKU = sku, RequestId = id });
		}
		else if(PurchaseFailedEvent != null)
			PurchaseFailedEvent(new ErrorEventArgs { Error = ErrorCode.PaymentError, ErrorText = "not paid: " + sku, RequestId = id });
	}

	public static void GetPrice(string sku)
	{
		string id = (++requests).ToString();
		string price;
		if(prices.TryGetValue(sku, out price))
		{
			if(GetPriceSuccessfulEvent != null)
				GetPriceSuccessfulEvent(new PriceEventArgs { Price = price, DigitalGoodSKU = sku, RequestId = id });
		}
		else if(GetPriceFailedEvent != null)
			GetPriceFailedEvent(new ErrorEventArgs { Error = ErrorCode.ItemNotFound, ErrorText = "no price: " + sku, RequestId = id });
	}
}
