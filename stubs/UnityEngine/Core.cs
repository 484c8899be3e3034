// Stands in for the Unity engine (UnityEngine), which is not here: only the members the project
// calls. The host program (example/Host) sets Screen, Time and Input the way Unity would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour
	{
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Application
	{
		// Folders the host points at its content and its savegame.
		public static string streamingAssetsPath = ".";
		public static string persistentDataPath = ".";
		// Calls the host page's function; the stand-in prints the call, as a page's alert would show.
		public static void ExternalCall(string functionName, params object[] args)
		{
			Console.WriteLine(functionName + ": " + string.Join(" ", args));
		}
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 480;
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
	}

	public static class Input
	{
		public static Vector2 mousePosition;
		// Buttons pressed in this frame; the host fills it before Update and empties it after.
		public static HashSet<int> s_buttonsDown = new HashSet<int>();

		public static bool GetMouseButtonDown(int button)
		{
			return s_buttonsDown.Contains(button);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r; this.g = g; this.b = b; this.a = a;
		}

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x; this.y = y;
		}
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x; this.y = y; this.z = z; this.w = w;
		}
	}
}
