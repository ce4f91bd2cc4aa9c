using System;
using System.Collections.Generic;
using System.Linq;
using TalriNix.SDK;
using UnityEngine;
using Xunit;
using PM = TalriNix.SDK.ProfileManager;

namespace TalriNixSDK.Tests
{
	/// <summary>Purchases, products, social networks, scores, achievements, offers and bonuses through libhcsdkunity.</summary>
	public class NativeStoreSocialTests : Scene
	{
		public NativeStoreSocialTests()
		{
			StartAndroid();
			SetProperty("PRODUCTS", "coins,noads");
		}

		[Fact]
		public void PurchasesEndUnpaidWithTheGamesExtraData()
		{
			List<(int product, PM.PurchaseStates state, Dictionary<string, string> data)> answers = new List<(int, PM.PurchaseStates, Dictionary<string, string>)>();
			Assert.True(PM.purchaseProduct(1));
			PM.registerPurchaseCallback((product, state, data) => answers.Add((product, state, data)));
			Assert.True(PM.purchaseProduct(1));
			Assert.True(PM.purchaseProduct(0, new Dictionary<string, string> { { "level", "3" }, { "from", "shop" } }));
			Assert.False(PM.purchaseProduct(2));
			Assert.Equal(2, answers.Count);
			Assert.Equal((1, PM.PurchaseStates.PURCHASE_STATE_CANCELED), (answers[0].product, answers[0].state));
			Assert.Null(answers[0].data);
			Assert.Equal(new Dictionary<string, string> { { "level", "3" }, { "from", "shop" } }, answers[1].data);

			Assert.True(PM.isProductSupported(1));
			Assert.False(PM.isProductSupported(2));
			Assert.Equal(0, PM.getProductsCount(0));
			Assert.Equal(-1, PM.getProductsCount(2));
			Assert.Equal(1, Natives.profileGetProductIndexBySKU("noads"));
			Assert.Equal(-1, Natives.profileGetProductIndexBySKU("gems"));
			Assert.Equal(-4, Natives.profileGetProductIndexBySKU(""));
			Assert.Equal("coins", Natives.getSKUByProductIndex(0));
			Assert.Equal("", Natives.getSKUByProductIndex(2));
			Natives.RestoreTransactions(false);
		}

		[Fact]
		public void ProductsInfoGivesThePricesTheStoreHolds()
		{
			SetProperty("PRICE_noads", "1.99");
			List<Dictionary<string, string>> answers = new List<Dictionary<string, string>>();
			PM.registerProductInfoCallBack(products => answers.Add(products));
			PM.requestProductsInfo(new[] { 0, 1, 5 });
			PM.requestProductsInfo(new[] { 0 });
			Assert.Equal(new Dictionary<string, string> { { "noads", "1.99" } }, answers[0]);
			Assert.Null(answers[1]);
		}

		[Fact]
		public void SocialNetworkSignsInTheLocalUserAndKeepsItsData()
		{
			SetProperty("SN_USER_NAME", "Anna");
			SetProperty("SN_FRIEND_NAMES", "Bob;Eve");
			SetProperty("SN_FRIEND_IDS", "b1;e2");
			SetProperty("SN_FRIEND_SCORES", "10;20");
			SetProperty("SN_FRIEND_AVATARS", "b.png");
			SetProperty("MOREGAMES_URL", "http://games.example/");
			List<string> results = new List<string>();
			PM.registerLoginCallback((result, network) => results.Add("in " + result + " " + network));
			PM.registerLogoutCallback((result, network) => results.Add("out " + result + " " + network));
			Natives.profileRegisterNetworkPublishCallBack((result, network) => results.Add("publish " + result));
			List<SNUser[]> lists = new List<SNUser[]>();
			PM.registerFriendListCallback(friends => lists.Add(friends));

			Natives.profileGetFriendList(PM.SocialNetworkProfiler.FACEBOOK, PM.FriendListFilter.FRIENDLIST_FILTER_ALL, false, false);
			Natives.profileSocialNetworkPublish(PM.SocialNetworkProfiler.FACEBOOK, "http://l.example", "n", "c", "d", null, false, false);
			Natives.profileSocialNetworkLogin(PM.SocialNetworkProfiler.FACEBOOK, false, false);
			Assert.True(Natives.IsLogined(PM.SocialNetworkProfiler.FACEBOOK));
			Assert.False(Natives.IsLogined(PM.SocialNetworkProfiler.VK));
			PM.getActiveProfileInfo(PM.SocialNetworkProfiler.FACEBOOK);
			Natives.profileGetFriendList(PM.SocialNetworkProfiler.FACEBOOK, PM.FriendListFilter.FRIENDLIST_FILTER_ALL, false, false);
			Natives.profileSocialNetworkPublish(PM.SocialNetworkProfiler.FACEBOOK, "http://l.example", "n", "c", "d", null, false, false);
			PM.Invite(PM.SocialNetworkProfiler.FACEBOOK, "Play with me", false, false);
			Natives.profileSocialNetworkLogout(PM.SocialNetworkProfiler.FACEBOOK, false, false);
			Assert.False(Natives.IsLogined(PM.SocialNetworkProfiler.FACEBOOK));
			Assert.Equal(new[] { "publish 2", "in 0 0", "publish 0", "out 0 0" }, results);
			Assert.Empty(lists[0]);
			Assert.Equal(("Anna", "local"), (lists[1][0].name, lists[1][0].id));
			Assert.Equal(new[] { "Bob/b1/10/b.png", "Eve/e2/20/" }, lists[2].Select(f => f.name + "/" + f.id + "/" + f.scores + "/" + f.avatarUrl));

			Dictionary<string, byte[]> data = null;
			PM.registerGetDataCallback(d => data = d);
			PM.SubmitData(PM.SocialNetworkProfiler.VK, "progress", new byte[] { 3, 1, 4 }, false, false);
			PM.GetData(PM.SocialNetworkProfiler.VK, new[] { "progress", "unknown" }, false, false);
			Assert.Equal(new byte[] { 3, 1, 4 }, data["progress"]);
			Assert.Single(data);
			PM.GetData(PM.SocialNetworkProfiler.FACEBOOK, new[] { "progress" }, false, false);
			Assert.Empty(data);

			Assert.Equal(6, Natives.profileGetSocialNetworkCount());
			Assert.Equal("VK", Natives.profileGetSocialNetworkName(PM.SocialNetworkProfiler.VK));
			Assert.True(Natives.NetworkSupported(PM.SocialNetworkProfiler.YOURCRAFT));
			Assert.True(PM.isExternalNetworkSupported(PM.SocialNetwork.EXTERNAL_NETWORK_MAILRU));
			Assert.True(PM.isMoreGamesSupported());
			Natives.openMoreGamesURL();
			Assert.False(Natives.isExternalNetworkURLAvailable(1));
			SetProperty("SSURL1", "http://facebook.example/game");
			Assert.True(Natives.isExternalNetworkURLAvailable(1));
			PM.openExternalNetworkURL(PM.SocialNetwork.EXTERNAL_NETWORK_FACEBOOK);
		}

		[Fact]
		public void ScoresAreRankedOverTheLocalProfiles()
		{
			List<int> positions = new List<int>();
			Scores[] rows = null;
			PM.registerSubmitScoreCallBack((result, global, month, week) => positions.Add(result == 0 ? global : result));
			PM.registerGetScoresCallBack((result, scores) => rows = scores);
			Natives.SubmitScores(3, 100, PM.SocialNetworkProfiler.FAKE, false, false);
			PM.createProfile("Anna");
			PM.createProfile("Bob");
			Natives.SubmitScores(3, 100, PM.SocialNetworkProfiler.FAKE, false, false);
			PM.activateProfile(1);
			Natives.SubmitScores(3, 250, PM.SocialNetworkProfiler.FAKE, false, false);
			Natives.SubmitScores(99, 1, PM.SocialNetworkProfiler.FAKE, false, false);
			Assert.Equal(new[] { -1, 1, 1, -1 }, positions);
			Assert.Equal(250, PM.getScore(3));
			Assert.Equal(-1, PM.getScore(4));

			Natives.GetScores(3, PM.SocialNetworkProfiler.FAKE, 0, 10, 0, 0, false, false);
			Assert.Equal(new[] { "1 Bob 250 True", "2 Anna 100 False" }, rows.Select(r => r.Position + " " + r.Name + " " + r.Score + " " + r.User));
			Natives.GetScores(3, PM.SocialNetworkProfiler.FAKE, 1, 1, 0, 0, false, false);
			Assert.Equal("Anna", rows.Single().Name);
			Assert.False(rows.Single().User);
			Natives.GetScores(4, PM.SocialNetworkProfiler.FAKE, 0, 10, 0, 0, false, false);
			Assert.Null(rows);
		}

		[Fact]
		public void AchievementsAreMergedAndShown()
		{
			Dictionary<int, int> merged = null;
			int? shown = null;
			PM.RegisterSynchAchievementsCallBack((result, achievements) => merged = achievements);
			PM.RegisterShowAchievementsCallBack(result => shown = result);
			Natives.ProfileSyncAchievements(PM.SocialNetworkProfiler.GOOGLE_PLAY_GAMES, new Dictionary<int, int> { { 1, 10 }, { 2, 5 } }, false, false);
			Natives.ProfileSyncAchievements(PM.SocialNetworkProfiler.GOOGLE_PLAY_GAMES, new Dictionary<int, int> { { 2, 7 }, { 1, 3 }, { 9, 1 } }, false, false);
			Assert.Equal(new Dictionary<int, int> { { 1, 10 }, { 2, 7 }, { 9, 1 } }, merged);
			Natives.ShowAchievements(PM.SocialNetworkProfiler.GOOGLE_PLAY_GAMES, false, false);
			Assert.Equal(0, shown);
		}

		[Fact]
		public void OffersBonusesPromotionsAndServerTime()
		{
			Offers[] offers = null;
			PM.RegisterGetOffersCallBack(o => offers = o);
			Natives.GetOffers();
			Assert.Empty(offers);
			SetProperty("OFFERS", "o1");
			SetProperty("OFFER_o1_DESC", "Double coins");
			SetProperty("OFFER_o1_URL", "http://offers.example/o1");
			SetProperty("OFFER_o1_BONUSES", "coins;100|gems;5|broken");
			Natives.GetOffers();
			Assert.Equal(("o1", "Double coins", "http://offers.example/o1", ""), (offers[0].id, offers[0].description, offers[0].url, offers[0].image));
			Assert.Equal(new Dictionary<string, string> { { "coins", "100" }, { "gems", "5" } }, offers[0].bonuses);

			Dictionary<string, string> bonuses = null;
			PM.SetBonusesCallback(b => bonuses = b);
			Assert.False(Natives.IsBonusesSupported());
			Natives.CheckBonuses(0);
			Assert.Empty(bonuses);
			SetProperty("BONUSES", "lives;3");
			Assert.True(Natives.IsBonusesSupported());
			Natives.CheckBonuses(0);
			Assert.Equal("3", bonuses["lives"]);

			Assert.False(Natives.IsPromocodeSupported());
			SetProperty("PROMOCODE_URL", "http://promo.example/");
			Assert.True(Natives.IsPromocodeSupported());
			Natives.ShowPromocodeForm();
			SetProperty("PROMO_noads", "No ads, half price");
			Assert.Equal("No ads, half price", Natives.PromotionInfoReadString(1).text);
			Natives.PromotionInfo none = Natives.PromotionInfoReadString(0);
			Assert.Null(none.text);
			Assert.Null(none.image.pixels);

			long time = 0;
			Natives.SetGetServerTimeCB((t, ok) => time = ok ? t : -1);
			Natives.GetServerTime(PM.SocialNetworkProfiler.FAKE);
			Assert.InRange(time, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
		}
	}
}
