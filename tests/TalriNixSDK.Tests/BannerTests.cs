using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using TalriNix.SDK.Components;
using TalriNix.SDK.ForwardClasses;
using TalriNix.SDK.Interfaces;
using UnityEngine;
using Xunit;

namespace TalriNixSDK.Tests
{
	/// <summary>Banners on the desktop platform, loaded from the ad service stand-in set as the proxy.</summary>
	public class BannerTests : Scene
	{
		TalriNix.AdServer.AdServer server;

		void Serve(string folder)
		{
			server = new TalriNix.AdServer.AdServer(folder, 0);
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
		}

		public override void Dispose()
		{
			base.Dispose();
			server.Dispose();
		}

		BanersCmp StartBanners(ServerAD.Align align = ServerAD.Align.LEFT)
		{
			Serve(AppContext.BaseDirectory);
			WriteKdsch("GAME_ID=1042\n");
			Start(RuntimePlatform.LinuxPlayer);
			BanersCmp baners = sdk.AddComponent<BanersCmp>();
			baners.alignServerADSmallBaner = align;
			RunUntil(() => baners.initedServerADSmallBaner_ && baners.initedServerADFullBaner_);
			return baners;
		}

		static GUI.Drawn Drawn()
		{
			return GUI.drawn.Single();
		}

		[Fact]
		public void SlideshowRotatesCountsViewsAndOpensTheClickedLink()
		{
			BanersCmp baners = StartBanners();
			Assert.Same(baners, BanersCmp.Instance);
			IBaners small = baners.GetBanner(BanersCmp.BanersType.TalrinixADSmall);
			Assert.True(small.IsEnabled());
			Assert.False(small.IsShowen());
			EngineLoop.Frame();
			Assert.Empty(GUI.drawn);

			small.Show();
			Assert.True(small.IsShowen());
			EngineLoop.Frame();
			Assert.Equal(new Rect(0, 0, 320, 50), Drawn().position);
			Assert.Equal(320, Drawn().image.width);
			Assert.Same(baners.UnitySmallBanner.NeedBanners[0].texture, Drawn().image);

			EngineLoop.Frame(16);
			Assert.Same(baners.UnitySmallBanner.NeedBanners[1].texture, Drawn().image);
			EngineLoop.Frame(16);
			Assert.Same(baners.UnitySmallBanner.NeedBanners[0].texture, Drawn().image);
			RunUntil(() => server.Posts.Length == 2);
			Assert.Equal(new[] { "/external/api/banner_view/ banner_id=101&game_id=1042", "/external/api/banner_view/ banner_id=102&game_id=1042" }, server.Posts.OrderBy(p => p));

			GUI.Click(new Vector2(100, 20));
			EngineLoop.Frame();
			Assert.Equal("http://games.example/puzzle", Application.openedURLs.Single());

			small.Hide();
			EngineLoop.Frame();
			Assert.Empty(GUI.drawn);
			Assert.False(small.IsShowen());
		}

		[Theory]
		[InlineData(ServerAD.Align.RIGHT, 480)]
		[InlineData(ServerAD.Align.CENTER, 240)]
		public void RightAndCenterBannersSlideInFromAbove(ServerAD.Align align, int x)
		{
			BanersCmp baners = StartBanners(align);
			baners.GetBanner(BanersCmp.BanersType.TalrinixADSmall).Show();
			EngineLoop.Frame(1);
			Assert.Equal(x, Drawn().position.x);
			Assert.InRange(Drawn().position.y, -34f, -33f);
			EngineLoop.Frame(1);
			EngineLoop.Frame(1);
			Assert.Equal(new Rect(x, 0, 320, 50), Drawn().position);
		}

		[Fact]
		public void FullScreenBannerIsCentredAndItsRegionsOpenOrClose()
		{
			BanersCmp baners = StartBanners();
			IBaners full = baners.GetBanner(BanersCmp.BanersType.TalrinixADFullScreen);
			Assert.True(full.IsEnabled());
			full.Show();
			EngineLoop.Frame();
			Assert.Equal(new Rect(0, 90, 400, 300), GUI.drawn[0].position);
			Assert.Equal(new[] { "http://games.example/farm", "hcsdk://close" }, GUI.drawn.Skip(1).Select(d => d.text));

			GUI.Click(new Vector2(60, 300));
			EngineLoop.Frame();
			Assert.Equal("http://games.example/farm", Application.openedURLs.Single());
			Assert.True(full.IsShowen());
			GUI.Click(new Vector2(370, 100));
			EngineLoop.Frame();
			Assert.False(full.IsShowen());
			EngineLoop.Frame();
			Assert.Empty(GUI.drawn);
			Assert.Single(Application.openedURLs);
		}

		[Fact]
		public void AServiceErrorOrAnEmptyAnswerLeavesNoBanner()
		{
			string folder = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(folder, "get_full_banner.xml"), "<slideshow width=\"400\" height=\"300\"/>");
			Serve(folder);
			Start(RuntimePlatform.LinuxPlayer);
			BanersCmp baners = sdk.AddComponent<BanersCmp>();
			RunUntil(() => baners.UnityFullBanner != null);
			Directory.Delete(folder, true);
			Assert.Null(baners.UnitySmallBanner);
			Assert.Empty(baners.UnityFullBanner.NeedBanners);
			Assert.False(baners.GetBanner(BanersCmp.BanersType.TalrinixADFullScreen).IsEnabled());
			IBaners small = baners.GetBanner(BanersCmp.BanersType.TalrinixADSmall);
			small.Show();
			EngineLoop.Frame();
			Assert.False(small.IsEnabled());
			Assert.False(small.IsShowen());
			Assert.Empty(GUI.drawn);
		}

		[Fact]
		public void AdMobIsInstantiatedAutoStartedAndSwitched()
		{
			Serve(AppContext.BaseDirectory);
			Start(RuntimePlatform.LinuxPlayer);
			BanersCmp baners = sdk.AddComponent<BanersCmp>();
			baners.m_autoStartAdMob = true;
			Assert.False(AdMob.visible);
			EngineLoop.Frame();
			Assert.True(AdMob.visible);
			IBaners admob = baners.GetBanner(BanersCmp.BanersType.AdMob);
			Assert.True(admob.IsShowen() && admob.IsEnabled());
			admob.Hide();
			Assert.False(AdMob.visible || admob.IsShowen() || admob.IsEnabled());
			admob.Enable();
			Assert.True(AdMob.visible && admob.IsShowen());
			admob.Disable();
			Assert.False(AdMob.visible || admob.IsEnabled());
			admob.Show();
			Assert.True(AdMob.visible && admob.IsEnabled());
		}
	}
}
