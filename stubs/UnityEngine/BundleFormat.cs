// Part of the headless stand-in for the Unity engine (not Unity API): reads the stand-in asset server's bundle files.
// A stand-in .unity3d file is UTF-8 text, one item a line; blank lines and lines starting with # are skipped:
//   bundle                          first line: marks the file as a bundle
//   object NAME                     a GameObject; unindented = a root (the first root is mainAsset),
//                                   indented under an object = its child
//     position X Y Z | rotation X Y Z | scale X Y Z | active false    local pose (Euler degrees) and flag
//     component TYPE                a component by class name (the game's or the engine's)
//       MEMBER = VALUE              a public field or settable property of that component
//       clip NAME LENGTH [FPS]      (Animation) a new clip and its state; the first becomes the default clip
//   clip NAME LENGTH [FPS] | audio NAME LENGTH | texture NAME [W H]    standalone assets (Load finds them)
//   material NAME [R G B [A]] [PROPERTY ...]    a standalone Material, its color and extra property names
// VALUE is read by the member's type: text, number, true/false, "X Y Z" (Vector3), "X Y" (Vector2), "R G B [A]"
// (Color), an enum name, null, "@root/child[:Type]" (an object of the bundle: the GameObject, its Transform or
// its component of that class), "@NAME" (a named asset or clip), "new [W H]" (a blank Material, Mesh,
// GUISkin or Texture2D, named after the member) or "[a, b, ...]" (an array or list of those).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	internal static class BundleFormat
	{
		internal static AssetBundle Parse(string text, string source)
		{
			if (text == null) return null;
			var lines = text.Replace("\r", "").Split('\n');
			int first = 0;
			while (first < lines.Length && (lines[first].Trim() == "" || lines[first].TrimStart().StartsWith("#"))) first++;
			if (first >= lines.Length || lines[first].Trim() != "bundle") return null;
			var bundle = new AssetBundle { name = System.IO.Path.GetFileNameWithoutExtension(source ?? "") };
			var named = new Dictionary<string, Object>();
			var deferred = new List<Action>();
			var stack = new List<(int indent, object target)>();
			for (int n = first + 1; n < lines.Length; n++) {
				string raw = lines[n], line = raw.Trim();
				if (line == "" || line.StartsWith("#")) continue;
				int indent = raw.Length - raw.TrimStart().Length;
				while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
				object context = stack.Count > 0 ? stack[stack.Count - 1].target : null;
				int lineNo = n + 1;
				void Fail(string why) { Debug.Log("bundle " + source + " line " + lineNo + ": " + why); }
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				string rest = line.Length > w[0].Length ? line.Substring(w[0].Length).Trim() : "";
				try {
					if (context is string) continue;
					if (context is Component comp) {
						int eq = line.IndexOf('=');
						if (eq > 0 && line.Substring(0, eq).Trim().IndexOf(' ') < 0) {
							string member = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
							deferred.Add(() => {
								try { SetMember(comp, member, value, bundle, named); } catch (Exception e) { Fail(member + ": " + e.Message); }
							});
						} else if (w[0] == "clip" && w.Length >= 3 && comp is Animation anim) {
							var clip = NewClip(w);
							named[clip.name] = clip;
							anim.AddClip(clip, clip.name);
							if (anim.clip == null) anim.clip = clip;
						} else Fail("not a member line: " + line);
						continue;
					}
					var go = context as GameObject;
					switch (w[0]) {
					case "object":
						if (rest == "") { Fail("object without a name"); continue; }
						var obj = GameObject.EngineNewAsset(rest);
						if (go != null) obj.transform.parent = go.transform;
						else bundle.EngineRoots.Add(obj);
						stack.Add((indent, obj));
						continue;
					case "position": case "rotation": case "scale": case "active": case "component":
						if (go == null) { Fail(w[0] + " outside an object"); continue; }
						if (w[0] == "component") {
							var type = FindType(rest);
							var c = type != null ? go.AddComponent(type) : null;
							if (c == null) Debug.Log("bundle " + source + ": unknown component " + rest + " skipped");
							stack.Add((indent, c != null ? (object)c : "skip"));
						} else if (w[0] == "active") go.active = rest == "true";
						else {
							var v = (Vector3)Convert(rest, typeof(Vector3), bundle, named);
							if (w[0] == "position") go.transform.localPosition = v;
							else if (w[0] == "rotation") go.transform.localEulerAngles = v;
							else go.transform.localScale = v;
						}
						continue;
					}
					if (go != null) { Fail("unknown line: " + line); continue; }
					Object asset;
					switch (w[0]) {
					case "clip": asset = NewClip(w); break;
					case "audio": asset = new AudioClip { name = w[1], length = w.Length > 2 ? Num(w[2]) : 0f }; break;
					case "texture": asset = new Texture2D(w.Length > 3 ? (int)Num(w[2]) : 64, w.Length > 3 ? (int)Num(w[3]) : 64) { name = w[1] }; break;
					case "material":
						var m = new Material { name = w[1] };
						var rgba = new List<float>();
						for (int i = 2; i < w.Length; i++) {
							if (float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) rgba.Add(f);
							else m.EngineDeclare(w[i]);
						}
						if (rgba.Count >= 3) m.color = new Color(rgba[0], rgba[1], rgba[2], rgba.Count > 3 ? rgba[3] : 1f);
						asset = m;
						break;
					default: Fail("unknown line: " + line); continue;
					}
					named[asset.name] = asset;
					bundle.EngineAssets.Add(asset);
				} catch (Exception e) { Fail(e.Message); }
			}
			foreach (var a in deferred) a();
			return bundle;
		}

		static AnimationClip NewClip(string[] w)
		{
			return new AnimationClip { name = w[1], length = Num(w[2]), frameRate = w.Length > 3 ? Num(w[3]) : 30f };
		}

		static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

		internal static Type FindType(string name)
		{
			var t = EngineLoop.FindComponentType(name) ?? typeof(Component).Assembly.GetType("UnityEngine." + name);
			return t != null && typeof(Component).IsAssignableFrom(t) ? t : null;
		}

		static void SetMember(Component comp, string member, string value, AssetBundle bundle, Dictionary<string, Object> named)
		{
			var type = comp.GetType();
			var field = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
			var prop = field == null ? type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
			if (field == null && (prop == null || !prop.CanWrite)) throw new MissingMemberException("no public field or settable property");
			object v = Convert(value, field != null ? field.FieldType : prop.PropertyType, bundle, named);
			// a blank asset made here ("new") takes the member's name, so a screen line tells which it is
			if (v is Object o && o.name == "") o.name = member;
			if (field != null) field.SetValue(comp, v); else prop.SetValue(comp, v);
		}

		static object Convert(string s, Type t, AssetBundle bundle, Dictionary<string, Object> named)
		{
			if (s == "null" && !t.IsValueType) return null;
			if (t == typeof(string)) return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
			if (s.StartsWith("[") && s.EndsWith("]") && (t.IsArray || typeof(IList).IsAssignableFrom(t) || t == typeof(object))) {
				var items = new List<string>();
				foreach (var part in s.Substring(1, s.Length - 2).Split(',')) if (part.Trim() != "") items.Add(part.Trim());
				if (t == typeof(object)) t = typeof(object[]);
				if (t.IsArray) {
					var a = Array.CreateInstance(t.GetElementType(), items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], t.GetElementType(), bundle, named), i);
					return a;
				}
				var list = (IList)Activator.CreateInstance(t);
				var et = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
				foreach (var item in items) list.Add(Convert(item, et, bundle, named));
				return list;
			}
			if (s.StartsWith("@")) return Reference(s.Substring(1), t, bundle, named);
			var w = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length > 0 && w[0] == "new") {
				if (t.IsAssignableFrom(typeof(Material))) return new Material();
				if (t.IsAssignableFrom(typeof(Texture2D))) return new Texture2D(w.Length > 2 ? (int)Num(w[1]) : 64, w.Length > 2 ? (int)Num(w[2]) : 64);
				if (t.IsAssignableFrom(typeof(Mesh))) return new Mesh();
				if (t.IsAssignableFrom(typeof(GUISkin))) return new GUISkin();
				throw new ArgumentException("cannot make a new " + t.Name);
			}
			if (t == typeof(bool)) return bool.Parse(s);
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (t == typeof(Vector3)) return new Vector3(Num(w[0]), Num(w[1]), Num(w[2]));
			if (t == typeof(Vector2)) return new Vector2(Num(w[0]), Num(w[1]));
			if (t == typeof(Color)) return new Color(Num(w[0]), Num(w[1]), Num(w[2]), w.Length > 3 ? Num(w[3]) : 1f);
			if (t == typeof(object)) {
				if (s == "true" || s == "false") return s == "true";
				if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
				if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
				return s;
			}
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		static object Reference(string s, Type t, AssetBundle bundle, Dictionary<string, Object> named)
		{
			string typeName = null;
			int colon = s.LastIndexOf(':');
			if (colon >= 0) { typeName = s.Substring(colon + 1); s = s.Substring(0, colon); }
			bool sceneType = typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t);
			if (!sceneType && typeName == null && named.TryGetValue(s, out var asset)) return asset;
			var path = s.Split('/');
			GameObject go = null;
			foreach (var root in bundle.EngineRoots) if (root.name == path[0]) { go = root; break; }
			for (int i = 1; go != null && i < path.Length; i++) {
				var child = go.transform.Find(path[i]);
				go = child != null ? child.gameObject : null;
			}
			if (go == null) throw new ArgumentException("no object " + s + " in the bundle");
			object found = typeName != null ? go.GetComponent(typeName) : t == typeof(Transform) ? go.transform
				: typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : (object)go;
			if (found == null) throw new ArgumentException("no " + (typeName ?? t.Name) + " on " + s);
			return found;
		}

		internal static bool PngSize(byte[] b, out int width, out int height)
		{
			width = height = 0;
			if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G' || b[12] != 'I' || b[13] != 'H' || b[14] != 'D' || b[15] != 'R') return false;
			width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
			height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
			return true;
		}
	}
}
