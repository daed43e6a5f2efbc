// Stand-in for UnityEngine.PlayerPrefs (headless): an in-memory store, kept in EngineHost.PrefsFile (if set) as lines "key<TAB>s|i<TAB>value".
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> engineStore;
		static string engineFile;

		static Dictionary<string, object> EngineStore()
		{
			if (engineStore != null && engineFile == EngineHost.PrefsFile) return engineStore;
			engineFile = EngineHost.PrefsFile;
			engineStore = new Dictionary<string, object>();
			if (engineFile != null && File.Exists(engineFile))
				foreach (var line in File.ReadAllLines(engineFile, Encoding.UTF8)) {
					var p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = EngineUnescape(p[0]), value = EngineUnescape(p[2]);
					if (p[1] == "i" && int.TryParse(value, out int i)) engineStore[key] = i;
					else if (p[1] == "s") engineStore[key] = value;
				}
			return engineStore;
		}

		static void EngineSet(string key, object value)
		{
			EngineStore()[key] = value;
			if (engineFile == null) return;
			var sb = new StringBuilder();
			foreach (var kv in engineStore)
				sb.Append(EngineEscape(kv.Key)).Append('\t').Append(kv.Value is int ? "i" : "s").Append('\t').Append(EngineEscape(kv.Value.ToString())).Append('\n');
			// The whole store is rewritten to the file on every set, unlike Unity, which writes to
			// disk on Save or at quit.
			File.WriteAllText(engineFile, sb.ToString(), new UTF8Encoding(false));
		}

		static string EngineEscape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string EngineUnescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return EngineStore().TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { EngineSet(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return EngineStore().TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { EngineSet(key, value); }
	}
}
