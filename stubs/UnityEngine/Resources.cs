// Stand-in for UnityEngine.Resources (headless): Load(path) gives a blank Material (.mat) or Texture2D (.png) when the file exists.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> engineLoaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			string root = EngineHost.ResourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			string key = Path.Combine(root, path);
			if (engineLoaded.TryGetValue(key, out var cached) && cached) return cached;
			string dir = Path.GetDirectoryName(key), file = Path.GetFileName(key);
			if (!Directory.Exists(dir)) return null;
			foreach (var f in Directory.GetFiles(dir, file + ".*")) {
				if (Path.GetFileNameWithoutExtension(f) != file) continue;
				Object o = null;
				string ext = Path.GetExtension(f).ToLowerInvariant();
				// Only .mat and .png files load; other extensions give null, unlike Unity, which
				// loads any asset type from Resources.
				if (ext == ".mat") o = new Material();
				else if (ext == ".png") {
					BundleFormat.PngSize(File.ReadAllBytes(f), out int w, out int h);
					o = new Texture2D(Math.Max(w, 1), Math.Max(h, 1));
				}
				if (o == null) continue;
				o.name = file;
				engineLoaded[key] = o;
				return o;
			}
			return null;
		}
	}
}
