// Stand-in for the Unity engine's value types and maths, with only the members that the app's
// scripts use.
using System;

namespace UnityEngine
{
	public record struct Vector2(float x, float y);

	public record struct Vector3(float x, float y, float z)
	{
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

		/// <summary>
		/// Unity formats each component to a fixed number of decimals, while this prints the floats
		/// in full.
		/// </summary>
		public override string ToString() => $"({x}, {y}, {z})";
	}

	/// <summary>Holds its euler angles, each kept between 0 and 360 as the engine reports them.</summary>
	public struct Quaternion
	{
		Vector3 angles;

		public Vector3 eulerAngles
		{
			get => angles;
			set => angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
		}

		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };

		static float Wrap(float angle) => (angle % 360 + 360) % 360;

		public override string ToString() => angles.ToString();
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color red => new Color(1, 0, 0, 1);
		public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
		public static Color green => new Color(0, 1, 0, 1);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1);
		public static Color white => new Color(1, 1, 1, 1);

		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public record struct Rect(float x, float y, float width, float height);

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180;
		public const float Rad2Deg = 180 / PI;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Abs(float f) => Math.Abs(f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
		/// <summary>Lerp between angles in degrees, the short way round.</summary>
		public static float LerpAngle(float a, float b, float t) => Lerp(a, a + ((b - a) % 360 + 540) % 360 - 180, t);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		/// <summary>
		/// Unity's float Range can return max, but NextDouble never reaches 1, so this never does.
		/// </summary>
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
	}
}
