// Stand-in for Unity's Time, Random, Debug, Application, Screen and PlayerPrefs (UnityEngine): frame clock, seedable xorshift, console log, in-memory prefs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 60f;
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random () { InitState(0); }

		public static void InitState (int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		static uint Next ()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }
		public static float Range (float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

		public static int Range (int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
				return minInclusive;
			long span = Math.Abs((long)maxExclusive - minInclusive);
			long step = (long)(Next() % (ulong)span);
			return (int)(minInclusive < maxExclusive ? minInclusive + step : minInclusive - step);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = value * 2.0 * Math.PI, r = Math.Sqrt(value);
				return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
			}
		}

	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings print like plain logs in this stub, unlike Unity, which marks them by severity.
		/// </summary>
		public static void LogWarning (object message) { Log(message); }
		public static void LogError (object message) { Log(message); }
	}

	public static class Application
	{
		static string dataPath;

		public static string persistentDataPath
		{
			// This stub lets the path be set, unlike Unity, where persistentDataPath is read-only.
			get { return dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "SaveData"); }
			set { dataPath = value; }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values in this stub, unlike Unity, which reports the real screen size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Prefs are held only in memory in this stub, unlike Unity, which keeps them between runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt (string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat (string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }

		public static void SetInt (string key, int value) { values[key] = value; }
		public static void SetFloat (string key, float value) { values[key] = value; }
		public static void DeleteAll () { values.Clear(); }
	}
}
