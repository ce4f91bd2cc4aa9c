// The example game: plays the engine's part and no more. One GameObject with the SDK's components,
// frames for a few seconds; the SDK logs what it does. First argument: the platform (LinuxPlayer by
// default, BlackBerryPlayer, Android).
using System;
using TalriNix.SDK.Components;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		Application.platform = args.Length > 0 ? Enum.Parse<RuntimePlatform>(args[0]) : RuntimePlatform.LinuxPlayer;
		Debug.Log("[Example] platform " + Application.platform);
		GameObject sdk = new GameObject("TalriNixSDK");
		sdk.AddComponent<CoreCmp>();
		sdk.AddComponent<BanersCmp>();
		sdk.AddComponent<ServerArticlesCmp>();
		EngineLoop.Run(5);
		Debug.Log("[Example] " + EngineLoop.frameCount + " frames run");
	}
}
