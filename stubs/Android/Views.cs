// Stand-in for Android.Views, Android.Widget and Android.Graphics (Mono.Android): nothing is drawn; a toast is one console line.
using System;
using Android.Content;

namespace Android.Views
{
	public enum SoftInput { AdjustPan = 32 }

	public class View
	{
		public View(Context context) { }
		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public int Left { get; protected set; }
		public int Top { get; protected set; }
		public int Right { get; protected set; }
		public int Bottom { get; protected set; }
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast
	{
		string text;
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
		public void Show() => Console.WriteLine("[toast] " + text);
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		public byte R, G, B, A;
		public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
		public static Color White => new Color(255, 255, 255, 255);
		public static Color DarkGray => new Color(68, 68, 68, 255);
	}

	public class RectF
	{
		public float Left, Top, Right, Bottom;
		public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
	}

	public class Path : IDisposable
	{
		public enum Direction { Cw, Ccw }
		public void AddCircle(float x, float y, float radius, Direction dir) { }
		public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) { }
		public void Dispose() { }
	}

	public class Paint : IDisposable
	{
		public enum Style { Fill, Stroke }
		public bool AntiAlias { get; set; }
		public float StrokeWidth { get; set; }
		public Color Color { get; set; }
		public void SetStyle(Style style) { }
		public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }
		public void Dispose() { }
	}

	public class Canvas
	{
		/// <summary>
		/// Always 1 here, where Android returns the save count, which grows with each nested Save.
		/// </summary>
		public int Save() => 1;
		/// <summary>
		/// Always true here, where Android returns whether the clip that is left is non-empty.
		/// </summary>
		public bool ClipPath(Path path) => true;
		public void Restore() { }
		public void DrawPath(Path path, Paint paint) { }
	}
}
