using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TalriNix.SDK;
using TalriNix.SDK.Components;
using TalriNix.SDK.ForwardClasses;
using UnityEngine;
using Xunit;
using Convert = TalriNix.SDK.Tools.Convert;

namespace TalriNixSDK.Tests
{
	/// <summary>Start, profiles, cloud save, strings, banners, articles and device calls through libhcsdkunity.</summary>
	public class NativeTests : Scene
	{
		[Fact]
		public void CoreCmpInitialisesTheNativeSdkAndFramesDriveIt()
		{
			bool? result = null;
			Core.InitCB = ok => result = ok;
			StartAndroid();
			Assert.True(result);
			Assert.True(Core.Initialized());
			int events = GL.pluginEvents;
			EngineLoop.Frame();
			Assert.Equal(events + 1, GL.pluginEvents);
			Assert.Equal(0, Natives.update(16));
			Assert.Equal(0, Natives.draw());
			Assert.Equal(0, Natives.pointerPressed(0, 10, 20) + Natives.pointerMoved(0, 12, 22) + Natives.pointerReleased(0, 12, 22));
			Assert.Equal(0, Natives.Deinit());
		}

		[Fact]
		public void LocalProfilesAreCreatedActivatedRenamedAndDeleted()
		{
			StartAndroid();
			Assert.Equal(0, ProfileManager.createProfile("Anna"));
			Assert.Equal(1, ProfileManager.createProfile(""));
			Assert.Equal(-1, ProfileManager.createProfile("Anna"));
			Assert.True(ProfileManager.profileNameExists("defaultUnityName"));
			Assert.False(ProfileManager.profileNameExists("Nobody"));
			Assert.Equal(-1, ProfileManager.getProfileIndexByName("Nobody"));
			Assert.Equal(1, ProfileManager.getProfileIndexByName("defaultUnityName"));
			Assert.Equal(2, Natives.profileGetProfileQty());

			byte[] loaded = null;
			ProfileManager.registerSaveCallback(() => new byte[] { 7, 8, 9 });
			ProfileManager.registerLoadCallback(data => loaded = data);
			Assert.True(ProfileManager.activateProfile(1));
			ProfileManager.save();
			Assert.True(Natives.profileRenameActiveProfile("Bob"));
			Assert.Equal("Bob", Natives.profileGetNameByIndex(1));
			Assert.Equal(0, Natives.profileActivateNext());
			Assert.Null(loaded);
			Assert.Equal(1, Natives.profileActivatePrev());
			Assert.Equal(new byte[] { 7, 8, 9 }, loaded);
			Assert.False(ProfileManager.activateProfile(5));

			Assert.Equal(0, Natives.profileDeleteProfile(0));
			Assert.Equal(0, Natives.profileGetActiveProfileIndex());
			Assert.Equal("Bob", Natives.profileGetNameByIndex(0));
			Assert.Equal(0, Natives.profileDeleteActiveProfile());
			Assert.Equal(0, Natives.profileGetProfileQty());
			Assert.Equal(-1, Natives.profileGetActiveProfileIndex());
		}

		[Fact]
		public void CloudSaveSynchronisesThroughTheGamesCallbacks()
		{
			StartAndroid();
			byte[] local = { 1, 2, 3 };
			List<byte[]> compared = new List<byte[]>();
			bool sendLocal = true;
			ProfileManager.registerSaveCallback(() => local);
			ProfileManager.registerSynchCompareCallback(server => { compared.Add(server); return sendLocal; });

			ProfileManager.synchToServer();
			Assert.Empty(compared);
			local = new byte[] { 4, 5 };
			ProfileManager.synchToServer();
			Assert.Equal(new byte[] { 1, 2, 3 }, compared[0]);
			sendLocal = false;
			ProfileManager.loadFromServer();
			Assert.Equal(new byte[] { 4, 5 }, compared[1]);
			local = new byte[] { 6 };
			ProfileManager.saveToServer();
			ProfileManager.loadFromServer();
			Assert.Equal(new byte[] { 6 }, compared[2]);

			ProfileManager.deleteServerSave();
			ProfileManager.loadFromServer();
			Assert.Equal(3, compared.Count);
			ProfileManager.registerSynchCompareCallback(null);
			ProfileManager.saveToServer();
			ProfileManager.loadFromServer();
			Assert.Equal(3, compared.Count);

			TalriNix.SDK.Tools.Utils.IntPtrWriter writer = new TalriNix.SDK.Tools.Utils.IntPtrWriter();
			writer.allocate(16);
			writer.writeString("ab");
			Assert.Equal(new byte[] { (byte)'a', (byte)'b' }, new TalriNix.SDK.Tools.Utils.IntPtrReader(writer.ptr()).readInt8Array());
			writer.release();
		}

		[Fact]
		public void LocalizationsComeFromTheLocalesGivenToInit()
		{
			StartAndroid("en,ru,de");
			Assert.Equal(0, Natives.stringsGetActiveLocalizationIndex());
			Assert.Equal("en", Natives.stringsGetActiveLocalizationShort());
			Assert.True(Natives.stringsIsMultilang());
			Assert.Equal(1, Natives.stringsActivateNextLocalization());
			IntPtr de = Convert.StringToPtr("de");
			Natives.stringsActivateLocalizationShortName(de);
			Marshal.FreeHGlobal(de);
			Assert.Equal("de", Natives.stringsGetActiveLocalizationShort());
			Assert.Equal(0, Natives.stringsActivateNextLocalization());
			Assert.Equal(2, Natives.stringsActivatePrevLocalization());
			Natives.stringsActivateLocalizationIndex(1);
			Assert.Equal("ru", Natives.stringsGetActiveLocalizationShort());
		}

		[Fact]
		public void PropertiesAreSetReadFromFilesAndKeptPermanently()
		{
			Application.platform = RuntimePlatform.Android;
			Natives.AddExtraProperties(new Dictionary<string, string> { { "FB_APP", "4242" } });
			StartAndroid();
			Assert.Equal("4242", Properties.Get("FB_APP", ""));
			SetProperty("LIVES", "5");
			SetProperty("SOUND", "true");
			Assert.Equal("5", Properties.Get("LIVES", "0"));
			Assert.Equal("none", Properties.Get("MISSING", "none"));
			Assert.Null(Properties.Get("MISSING", null));
			IntPtr lives = Convert.StringToPtr("LIVES"), sound = Convert.StringToPtr("SOUND"), missing = Convert.StringToPtr("MISSING");
			Assert.Equal(5, Natives.stringsGetPropertyIntDef(lives, 1));
			Assert.Equal(9, Natives.stringsGetPropertyIntDef(missing, 9));
			Assert.True(Natives.stringsGetPropertyBoolDef(sound, false));
			Assert.True(Natives.stringsGetPropertyBoolDef(missing, true));

			string file = Path.GetTempFileName();
			File.WriteAllText(file, "A=1\nB=2\nC=3\n");
			IntPtr path = Convert.StringToPtr(file), suffix = Convert.StringToPtr("_x"), from = Convert.StringToPtr("B");
			Natives.stringsReadFile(path, suffix, from, IntPtr.Zero);
			File.Delete(file);
			Assert.Equal("2", Properties.Get("B_x", ""));
			Assert.Equal("3", Properties.Get("C_x", ""));
			Assert.Equal("", Properties.Get("A_x", ""));

			Natives.SetPermanentProperty("best", "1200", true);
			Assert.Equal("1200", Natives.GetPermanentProperty("best"));
			Assert.Equal("", Natives.GetPermanentProperty("worst"));
		}

		[Fact]
		public void BanersCmpPlaysTheNativeBannersAndArticlesAnswer()
		{
			StartAndroid();
			BanersCmp baners = sdk.AddComponent<BanersCmp>();
			baners.autoPlayServerADSmallBaner = true;
			sdk.AddComponent<ServerArticlesCmp>();
			EngineLoop.Frame();
			EngineLoop.Frame();
			Assert.True(Natives.serverADGetBannerVisible(ServerAD.BannerType.BANNER_TYPE_SIMPLE));
			Assert.True(Natives.serverADGetBannerVisible(ServerAD.BannerType.BANNER_TYPE_FULLSCREEN));
			TalriNix.SDK.Interfaces.IBaners small = baners.GetBanner(BanersCmp.BanersType.TalrinixADSmall);
			Assert.True(small.IsEnabled());
			small.Hide();
			Assert.False(small.IsShowen());
			small.Show();
			Assert.True(small.IsShowen());
			baners.GetBanner(BanersCmp.BanersType.TalrinixADFullScreen).Hide();
			Assert.False(Natives.serverADGetBannerVisible(ServerAD.BannerType.BANNER_TYPE_FULLSCREEN));

			Assert.True(ServerArticles.isSupported());
			int? articles = null;
			ServerArticles.init(0, (channel, quantity) => articles = quantity);
			Assert.Equal(0, articles);
			Assert.Equal(0, ServerArticles.getQuantity(true));
			ServerArticles.showButton(10, 10, ServerArticles.Anchor.TOP | ServerArticles.Anchor.LEFT);
			ServerArticles.Show();
			Assert.True(ServerArticles.IsShown());
			ServerArticles.Hide();
			ServerArticles.hideButton();
			Assert.False(ServerArticles.IsShown());
		}

		[Fact]
		public void DeviceAndAppCallsAnswerFromTheLibrary()
		{
			StartAndroid();
			SetProperty("version", "2.1.0");
			SetProperty("store", "market");
			Analytics.Track("level_up", "level=5");
			Analytics.Track("app_pause");
			string[] log = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "hcsdkunity.log"));
			Assert.Contains("[hcsdkunity] analytics level_up level=5", log);
			Assert.Equal("[hcsdkunity] analytics app_pause ", log.Last());
			Assert.Equal("2.1.0", Natives.GetAppVersion());
			Assert.NotEqual("", Natives.GetDeviceID());
			Natives.ConnectionInfo connection = Natives.ConnectionInfoType();
			Assert.True(connection.connected);
			Assert.Equal("WIFI", connection.typeString);
			Assert.True(Natives.IsOnline());
			Assert.Equal("market", Natives.GetManifestMetadata("store"));
			Natives.ShowPopUp("Hello");
			Assert.True(Natives.showRateMe());
			Assert.True(Natives.isDemoVersion());
			Natives.showDemoDialog();
			Assert.True(Natives.isDemoVersion());
		}

		[Fact]
		public void LoadTextureDecodesAPngAndRefusesWhatIsNone()
		{
			StartAndroid();
			Texture2D texture = Natives.LoadTexture(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "slide1.png")), false, false);
			Assert.Equal(320, texture.width);
			Assert.Equal(50, texture.height);
			Color32 pixel = texture.GetPixels32()[0];
			Assert.Equal(new byte[] { 40, 90, 200, 255 }, new[] { pixel.r, pixel.g, pixel.b, pixel.a });
			Assert.Null(Natives.LoadTexture(new byte[] { 1 }, false, false));
			Assert.Null(Natives.LoadTexture(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, false, false));
		}
	}
}
