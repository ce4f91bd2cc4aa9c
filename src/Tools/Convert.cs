using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace TalriNix.SDK.Tools
{
	/// <summary>
	/// Conversions between managed values and the native SDK's memory.
	/// What the native side allocated is released with free = true.
	/// </summary>
	public static class Convert
	{
		//! UTF-8 C string in HGlobal memory, freed by the caller
		public static IntPtr StringToPtr(string str)
		{
			if(str == null)
				return IntPtr.Zero;
			return Utils.StringToUtf(str);
		}

		public static string PtrToString(IntPtr ptr, bool free)
		{
			if(ptr == IntPtr.Zero)
				return null;
			string str = Marshal.PtrToStringAnsi(ptr);
			if(free)
				Marshal.FreeHGlobal(ptr);
			return str;
		}

		//! array of count C strings
		public static string[] PtrToStringArray(IntPtr ptr, int count, bool free)
		{
			string[] result = new string[count];
			if(ptr == IntPtr.Zero)
				return result;
			for(int i = 0; i < count; i++)
				result[i] = PtrToString(Marshal.ReadIntPtr(ptr, i * IntPtr.Size), free);
			if(free)
				Marshal.FreeHGlobal(ptr);
			return result;
		}

		public static IntPtr StringArrayToPtr(string[] strings, out int count)
		{
			count = strings == null ? 0 : strings.Length;
			IntPtr ptr = Marshal.AllocHGlobal(Math.Max(count, 1) * IntPtr.Size);
			for(int i = 0; i < count; i++)
				Marshal.WriteIntPtr(ptr, i * IntPtr.Size, StringToPtr(strings[i]));
			return ptr;
		}

		public static IntPtr ByteArrayToPtr(byte[] bytes)
		{
			IntPtr ptr = Marshal.AllocHGlobal(Math.Max(bytes.Length, 1));
			Marshal.Copy(bytes, 0, ptr, bytes.Length);
			return ptr;
		}

		//! native {pixels, width, height}, pixels as RGBA bytes
		public static Natives.Image32 PtrToImage32(IntPtr ptr, bool free)
		{
			Natives.Image32 image = new Natives.Image32();
			if(ptr == IntPtr.Zero)
				return image;
			IntPtr pixels = Marshal.ReadIntPtr(ptr);
			image.width = Marshal.ReadInt32(ptr, IntPtr.Size);
			image.height = Marshal.ReadInt32(ptr, IntPtr.Size + 4);
			byte[] rgba = new byte[image.width * image.height * 4];
			Marshal.Copy(pixels, rgba, 0, rgba.Length);
			image.pixels = new Color32[image.width * image.height];
			for(int i = 0; i < image.pixels.Length; i++)
				image.pixels[i] = new Color32(rgba[4 * i], rgba[4 * i + 1], rgba[4 * i + 2], rgba[4 * i + 3]);
			if(free)
			{
				Marshal.FreeHGlobal(pixels);
				Marshal.FreeHGlobal(ptr);
			}
			return image;
		}
	}
}
