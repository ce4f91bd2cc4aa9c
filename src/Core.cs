using System;
using System.Runtime.InteropServices;
using UnityEngine;
using TalriNix.SDK.Tools;

namespace TalriNix.SDK
{
	public static class Core
	{
		public delegate void InitCallBack(bool result);
		/// <summary>
		/// Called with the result of the SDK initialisation.
		/// </summary>
		public static InitCallBack InitCB = null;
		private static bool initialized_ = false;

		/// <summary>
		/// Initializes the native SDK.
		/// </summary>
		/// <param name="locales">Locales of the game.</param>
		public static void Initialize(int width, int height, string locales, bool separateFiles, int achievementsCount, int rmsProtocol, int xorKey)
		{
			IntPtr ptr = Utils.StringToUtf(locales);
			initialized_ = Natives.Init(width, height, ptr, separateFiles, achievementsCount, rmsProtocol, xorKey) == 0;
			Marshal.FreeHGlobal(ptr);
			Debug.Log("[Core] Initialize: " + initialized_);
			if(InitCB != null)
				InitCB(initialized_);
		}

		public static bool Initialized()
		{
			return initialized_;
		}

		public static void Update()
		{
			Natives.update((int)(Time.deltaTime * 1000));
		}
	}
}
