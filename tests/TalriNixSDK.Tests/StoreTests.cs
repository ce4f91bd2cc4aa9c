using System.Collections.Generic;
using System.Linq;
using TalriNix.SDK;
using TalriNix.SDK.UnitySDK.PlatformWarper;
using UnityEngine;
using Xunit;
using PM = TalriNix.SDK.ProfileManager;

namespace TalriNixSDK.Tests
{
	/// <summary>Purchases, products info and scores without natives: BlackBerry and the desktop platform.</summary>
	public class StoreTests : Scene
	{
		readonly List<Dictionary<string, string>> products = new List<Dictionary<string, string>>();
		readonly List<string> purchases = new List<string>();

		void StartStore(RuntimePlatform platform)
		{
			WriteKdsch("BB10PRDCTS=coins,noads,gems\nSSURL1=http://facebook.example/game\n");
			Start(platform);
			EngineLoop.Frame();
			PM.registerProductInfoCallBack(p => products.Add(p));
			PM.registerPurchaseCallback((product, state, data) => purchases.Add(product + " " + state));
		}

		[Fact]
		public void BlackBerryPricesAndPurchasesGoThroughTheStore()
		{
			StartStore(RuntimePlatform.BlackBerryPlayer);
			Assert.NotNull(sdk.GetComponent<ProfileManagerBlackberry>());
			BlackBerryIAP.prices["coins"] = "0.99";
			BlackBerryIAP.prices["noads"] = "1.99";
			PM.requestProductsInfo(new[] { 0, 1 });
			PM.requestProductsInfo(new[] { 0, 2, 1 });
			PM.requestProductsInfo(new[] { 1, 5 });
			PM.requestProductsInfo(new[] { 1 });
			Assert.Equal(new Dictionary<string, string> { { "coins", "0.99" }, { "noads", "1.99" } }, products[0]);
			Assert.Null(products[1]);
			Assert.Null(products[2]);
			Assert.Equal("1.99", products[3]["noads"]);

			Assert.False(PM.purchaseProduct(7));
			PM.purchaseProduct(1);
			BlackBerryIAP.paid.Add("noads");
			PM.purchaseProduct(1);
			Assert.Equal(new[] { "1 PURCHASE_STATE_CANCELED", "1 PURCHASE_STATE_PURCHASED" }, purchases);
		}

		[Fact]
		public void BlackBerryScoresGoThroughSocial()
		{
			StartStore(RuntimePlatform.BlackBerryPlayer);
			ProfileManagerBlackberry blackberry = sdk.GetComponent<ProfileManagerBlackberry>();
			Assert.Equal(-1, PM.getScore(7));
			blackberry.setScore("7", 1200);
			Assert.Equal(1200, PM.getScore(7));
			int? submitted = null;
			blackberry.submitServerScores("7", (error, global, month, week) => submitted = error);
			Assert.Equal(0, submitted);

			blackberry.setScore("7", 0);
			string got = null;
			blackberry.getServerScores("7", 0, 10, 0, 0, (error, ranks, names, values) =>
				got = error + ":" + (ranks == null ? "none" : ranks[0] + " " + names[0] + " " + values[0]));
			Assert.Equal("0:1 Player 1200", got);
			Assert.Equal(1200, PM.getScore(7));
			blackberry.getServerScores("8", 0, 10, 0, 0, (error, ranks, names, values) => got = error + ":" + (ranks == null ? "none" : "rows"));
			Assert.Equal("-1:none", got);
		}

		[Fact]
		public void DesktopStoreHasNothingAndOpensTheNetworksAddress()
		{
			StartStore(RuntimePlatform.LinuxPlayer);
			Assert.Null(sdk.GetComponent<ProfileManagerBlackberry>());
			Assert.False(PM.purchaseProduct(0));
			PM.requestProductsInfo(new[] { 0 });
			Assert.Null(products.Single());
			Assert.Equal(-1, PM.getScore(7));
			Assert.Empty(purchases);
			PM.openExternalNetworkURL(PM.SocialNetwork.EXTERNAL_NETWORK_FACEBOOK);
			PM.openExternalNetworkURL(PM.SocialNetwork.EXTERNAL_NETWORK_TWITTER);
			Assert.Equal("http://facebook.example/game", Application.openedURLs.Single());
		}
	}
}
