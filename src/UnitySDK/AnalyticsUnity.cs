using System;
using UnityEngine;
using TalriNix.SDK.Components;

namespace TalriNix.SDK.UnitySDK
{
	/// <summary>
	/// Analytics without the native SDK: banner views go to the ad service that served the banners.
	/// </summary>
	public static class AnalyticsUnity
	{
		public static CoreCmp CoreCmpMain = null;
		private static string url_ = null;

		public static void Init()
		{
			Uri banners = new Uri(ServerADUnity.GetBannerUrl((int)TalriNix.SDK.ForwardClasses.ServerAD.BannerType.BANNER_TYPE_SIMPLE));
			url_ = banners.GetLeftPart(UriPartial.Authority) + "/external/api/banner_view/";
			Debug.Log("[AnalyticsUnity] Init:" + url_);
		}

		public static void AddBannerView(string banner_id)
		{
			if(CoreCmpMain == null || url_ == null)
				return;
			CoreCmpMain.SendAnalytics(url_, "banner_id=" + banner_id + "&game_id=" + Properties.Get("GAME_ID", ""));
		}

		public static void ServerCallBack(string text)
		{
			Debug.Log("[AnalyticsUnity] server answer:" + text);
		}
	}
}
