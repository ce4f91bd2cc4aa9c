using TalriNix.SDK;
using TalriNix.SDK.UnitySDK;
using UnityEngine;
using Xunit;

namespace TalriNixSDK.Tests
{
	public class StartTests : Scene
	{
		[Fact]
		public void CoreCmpWithoutNativesReadsKdschAndReportsNoInit()
		{
			WriteKdsch("GAME_ID=77\r\nSSURL1 = http://social.example/page\n");
			bool? result = null;
			Core.InitCB = ok => result = ok;
			Start(RuntimePlatform.LinuxPlayer);
			Assert.False(result);
			Assert.False(Core.Initialized());
			Assert.True(Natives.isNoNativeLoaded);
			Assert.Equal("77", Properties.Get("GAME_ID", "0"));
			Assert.Equal("http://social.example/page", Properties.Get("SSURL1", null));
			Assert.Equal("none", Properties.Get("PORT_ID", "none"));
			Natives.SetPermanentProperty("best", "1200", false);
			Assert.Null(Natives.GetPermanentProperty("best"));
		}

		[Fact]
		public void MissingKdschGivesDefaults()
		{
			Start(RuntimePlatform.LinuxPlayer);
			Assert.Equal("def", Properties.Get("GAME_ID", "def"));
			Assert.Null(Properties.Get("SSURL1", null));
		}
	}
}
