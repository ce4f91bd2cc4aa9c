// Stand-in for the Unity engine's immediate-mode GUI and its value types. No renderer: GUI remembers what
// the last frame drew, and a click point given to it makes the Button under it return true in the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Math.Max(0, Math.Min(1, t));
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		Color32[] pixels_;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels_ = new Color32[width * height];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height)
		{
		}

		public void SetPixels32(Color32[] colors)
		{
			pixels_ = (Color32[])colors.Clone();
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels_.Clone();
		}

		public void Apply()
		{
		}
	}

	public class GUIStyle
	{
		public static readonly GUIStyle none = new GUIStyle();
	}

	public static class GUI
	{
		/// <summary>One thing that OnGUI drew.</summary>
		public struct Drawn
		{
			public Rect position;
			public Texture image;
			public string text;
			public bool button;
		}

		public static int depth;
		/// <summary>What the last frame drew, in drawing order.</summary>
		public static readonly List<Drawn> drawn = new List<Drawn>();
		static Vector2? click;
		static Vector2? clickThisFrame;

		/// <summary>Clicks at <paramref name="point"/> in the next frame.</summary>
		public static void Click(Vector2 point)
		{
			click = point;
		}

		internal static void BeginFrame()
		{
			drawn.Clear();
			clickThisFrame = click;
			click = null;
		}

		internal static void EndFrame()
		{
			clickThisFrame = null;
		}

		static bool Draw(Rect position, Texture image, string text, bool button)
		{
			drawn.Add(new Drawn { position = position, image = image, text = text, button = button });
			if(!button || clickThisFrame == null || !position.Contains(clickThisFrame.Value))
				return false;
			clickThisFrame = null;
			return true;
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return Draw(position, image, null, true);
		}

		public static bool Button(Rect position, string text)
		{
			return Draw(position, null, text, true);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Draw(position, null, text, true);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Draw(position, image, null, false);
		}
	}

	/// <summary>The GUI event that OnGUI runs for: the stand-in runs OnGUI once a frame, as the repaint.</summary>
	public class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
	}

	public enum EventType { Repaint }
}
