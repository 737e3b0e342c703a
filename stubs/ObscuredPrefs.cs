// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs: a plain store of values in memory, read from
// a file in Application.persistentDataPath and written there by Save. Nothing is obscured.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		static readonly string path = Path.Combine(Application.persistentDataPath, "prefs.txt");
		static readonly Dictionary<string, int> values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue)
		{
			return values.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			return GetInt(key, defaultValue ? 1 : 0) != 0;
		}

		public static void SetBool(string key, bool value)
		{
			SetInt(key, value ? 1 : 0);
		}

		public static void Save()
		{
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll()
		{
			values.Clear();
			Save();
		}
	}
}
