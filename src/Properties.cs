using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TalriNix.SDK
{
	/// <summary>
	/// The game's settings: the native SDK's properties, else the settings file from Resources.
	/// </summary>
	public class Properties
	{
		private static Dictionary<string, string> values_ = new Dictionary<string, string>();

		/// <summary>
		/// Loads the settings file: Resources/name, every byte XORed with xorKey, lines KEY=value.
		/// </summary>
		public static void Init(int xorKey, string name)
		{
			values_ = new Dictionary<string, string>();
			TextAsset asset = Resources.Load(name) as TextAsset;
			if(asset == null)
			{
				Debug.LogWarning("[Properties] no settings file " + name);
				return;
			}
			byte[] bytes = asset.bytes;
			for(int i = 0; i < bytes.Length; i++)
				bytes[i] = (byte)(bytes[i] ^ xorKey);
			foreach(string line in Encoding.UTF8.GetString(bytes).Split('\n'))
			{
				int separator = line.IndexOf('=');
				if(separator > 0)
					values_[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
			}
			Debug.Log("[Properties] " + values_.Count + " settings read from " + name);
		}

		public static string Get(string key, string def)
		{
			if(Natives.Available())
				return Natives.stringsGetPropertyStrDef(key, def);
			string value;
			if(values_.TryGetValue(key, out value))
				return value;
			return def;
		}
	}
}
