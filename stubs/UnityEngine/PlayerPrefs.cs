// Stand-in for UnityEngine.PlayerPrefs: kept in a JSON file whose path comes from the
// environment variable PLAYERPREFS_PATH (default: playerprefs.json in the working folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store = new Store();
		static string path;

		public static string Path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json"; } }

		/// <summary>Reads the saved preferences from the file, as the player does when it starts.</summary>
		internal static void Open()
		{
			path = Path;
			store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
		}

		public static void Save()
		{
			// Writes nothing until Open has run and set the path; Unity's Save always writes to
			// its own store.
			if (path != null) File.WriteAllText(path, JsonSerializer.Serialize(store));
		}

		public static int GetInt(string key, int defaultValue = 0) { return store.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return store.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return store.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { DeleteKey(key); store.ints[key] = value; }
		public static void SetFloat(string key, float value) { DeleteKey(key); store.floats[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); store.strings[key] = value; }
		public static bool HasKey(string key) { return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { store.ints.Remove(key); store.floats.Remove(key); store.strings.Remove(key); }
		public static void DeleteAll() { store = new Store(); }
	}
}
