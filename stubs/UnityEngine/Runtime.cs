// Stand-in for the Unity engine (UnityEngine.dll): the runtime services that the TalriNix SDK reads.
// Debug writes to the console; Application.platform is settable, as the engine's build target would be.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer,
		WindowsPlayer,
		LinuxPlayer,
		IPhonePlayer,
		Android,
		BlackBerryPlayer
	}

	public enum SystemLanguage
	{
		English,
		French,
		German,
		Italian,
		Russian,
		Spanish,
		Unknown
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>The addresses that OpenURL was given, oldest first.</summary>
		public static readonly List<string> openedURLs = new List<string>();

		public static bool isEditor
		{
			get { return false; }
		}

		public static void OpenURL(string url)
		{
			Debug.Log("[Application] OpenURL " + url);
			openedURLs.Add(url);
		}
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class GL
	{
		/// <summary>The render events issued; no renderer stands behind them.</summary>
		public static int pluginEvents;

		public static void IssuePluginEvent(int eventID)
		{
			pluginEvents++;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}
	}

	public static class Resources
	{
		/// <summary>Loads Resources/<paramref name="path"/>.bytes or .txt beside the program as a TextAsset.</summary>
		public static Object Load(string path)
		{
			foreach(string extension in new[] { ".bytes", ".txt" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if(File.Exists(file))
					return new TextAsset { name = path, bytes = File.ReadAllBytes(file) };
			}
			return null;
		}
	}
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
