using System;
using UnityEngine;
using TalriNix.SDK.Components;
using TalriNix.SDK.UnitySDK.PlatformWarper;

namespace TalriNix.SDK.UnitySDK
{
	/// <summary>
	/// Purchases, products and scores without the native SDK: on BlackBerry through ProfileManagerBlackberry,
	/// elsewhere a store with nothing.
	/// </summary>
	public static class ProfileManagerUnity
	{
		public static CoreCmp CoreCmpMain = null;
		public static ProfileManager.RegisterProductsInfoLoadedDelegate ProductInfoCb = null;
		internal static ProfileManager.PurchaseStateInternalDelegate PurchaseStateChangedCb = null;
		private static ProfileManagerBlackberry blackberry_ = null;

		public static void Init()
		{
			blackberry_ = null;
			if(Application.platform == RuntimePlatform.BlackBerryPlayer)
				blackberry_ = CoreCmpMain.gameObject.AddComponent<ProfileManagerBlackberry>();
			Debug.Log("[ProfileManagerUnity] Init:" + Application.platform);
		}

		public static bool purchaseProduct(int product)
		{
			if(blackberry_ == null)
				return false;
			return blackberry_.purchaseProduct(product);
		}

		public static void requestProductsInfo(int[] productsId)
		{
			if(blackberry_ != null)
				blackberry_.requestProductsInfo(productsId);
			else if(ProductInfoCb != null)
				ProductInfoCb(null);
		}

		public static int getScore(int table)
		{
			if(blackberry_ == null)
				return -1;
			return blackberry_.getScore(table.ToString());
		}
	}
}
