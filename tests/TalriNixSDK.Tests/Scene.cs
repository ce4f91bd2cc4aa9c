using System;
using System.IO;
using System.Reflection;
using System.Text;
using TalriNix.SDK;
using TalriNix.SDK.Components;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalriNixSDK.Tests
{
	/// <summary>A fresh scene for each test, as a game starts: engine, SDK statics and the native stand-in reset.</summary>
	public abstract class Scene : IDisposable
	{
		protected GameObject sdk;

		protected Scene()
		{
			EngineLoop.Reset();
			Application.openedURLs.Clear();
			Application.platform = RuntimePlatform.Android;
			Natives.Deinit();
			Application.platform = RuntimePlatform.LinuxPlayer;
			typeof(CoreCmp).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(Core).GetField("initialized_", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			Core.InitCB = null;
			Social.Active = new LocalPlatform();
			BlackBerryIAP.prices.Clear();
			BlackBerryIAP.paid.Clear();
			AdMob.visible = false;
			Directory.CreateDirectory(Path.GetDirectoryName(Kdsch));
			File.Delete(Kdsch);
		}

		public virtual void Dispose()
		{
			EngineLoop.Reset();
			File.Delete(Kdsch);
		}

		static string Kdsch
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources", "kdsch.bytes"); }
		}

		/// <summary>Writes the game's settings file, XORed with CoreCmp's key.</summary>
		protected static void WriteKdsch(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			for(int i = 0; i < bytes.Length; i++)
				bytes[i] ^= 232;
			File.WriteAllBytes(Kdsch, bytes);
		}

		/// <summary>The game's scene object with CoreCmp, started by the engine loop on <paramref name="platform"/>.</summary>
		protected void Start(RuntimePlatform platform, string locales = "")
		{
			Application.platform = platform;
			sdk = new GameObject("TalriNixSDK");
			sdk.AddComponent<CoreCmp>().locales = locales;
			EngineLoop.Frame();
		}

		/// <summary>Android: CoreCmp starts the native SDK, then the game registers the SDK's callbacks.</summary>
		protected void StartAndroid(string locales = "")
		{
			Start(RuntimePlatform.Android, locales);
			ProfileManager.registerCallbacks();
		}

		/// <summary>Sets a property of the native SDK, as the game does.</summary>
		protected static void SetProperty(string key, string value)
		{
			IntPtr k = TalriNix.SDK.Tools.Convert.StringToPtr(key), v = TalriNix.SDK.Tools.Convert.StringToPtr(value);
			Natives.stringsSetProperty(k, v);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(k);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(v);
		}

		/// <summary>Runs frames in real time until <paramref name="done"/>, for at most ten seconds.</summary>
		protected static void RunUntil(Func<bool> done)
		{
			for(int i = 0; i < 1000 && !done(); i++)
			{
				EngineLoop.Frame();
				System.Threading.Thread.Sleep(10);
			}
			Assert.True(done());
		}
	}
}
