// Part of the headless stand-in for the Unity engine (not Unity API): scene registry, messages, Start queue,
// coroutine scheduler, deferred destruction and the frame loop that EngineHost.Step runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineLoop
	{
		internal static readonly List<GameObject> Scene = new List<GameObject>();
		internal static readonly List<MonoBehaviour> PendingStarts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, double at)> Destroys = new List<(Object, double)>();
		internal static int Frame;
		static bool inLog;
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static bool referencesLoaded;

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			if (inLog) return;
			inLog = true;
			try {
				EngineHost.Log?.Invoke(condition, stackTrace, type);
				Application.EngineLogHandler?.Invoke(condition, stackTrace, type);
			} catch (Exception) {
			} finally { inLog = false; }
		}

		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Log(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
		}

		// ---- messages ----
		static MethodInfo Method(Type type, string name)
		{
			if (messages.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return messages[(type, name)] = m;
		}

		internal static object Send(MonoBehaviour mb, string message)
		{
			var m = Method(mb.GetType(), message);
			if (m == null) return null;
			try { return m.Invoke(mb, null); }
			catch (Exception e) { LogException(e); return null; }
		}

		internal static Type FindComponentType(string name)
		{
			if (types.TryGetValue(name, out var found)) return found;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t;
				try { t = a.GetType(name, false) ?? (a == typeof(Object).Assembly ? a.GetType("UnityEngine." + name, false) : null); }
				catch (Exception) { continue; }
				if (t != null && t.IsSubclassOf(typeof(Component)) && !t.IsAbstract) return types[name] = t;
			}
			if (referencesLoaded) return null;
			referencesLoaded = true;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies().ToArray())
				foreach (var r in a.GetReferencedAssemblies())
					try { Assembly.Load(r); } catch (Exception) { }
			return FindComponentType(name);
		}

		// a component was attached to a scene object: Awake, OnEnable, Start later
		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			mb.EngineStarted = false;
			// Awake is sent even when the object is inactive, whereas Unity holds it back until
			// the object is activated.
			Send(mb, "Awake");
			if (!mb) return;
			if (mb.enabled && mb.gameObject.EngineActive) Send(mb, "OnEnable");
			PendingStarts.Add(mb);
		}

		static bool Live(MonoBehaviour mb) { return mb && mb.EngineGO != null && mb.EngineGO && mb.EngineGO.EngineActive && mb.enabled; }

		static void RunStarts()
		{
			for (int guard = 0; guard < 100; guard++) {
				PendingStarts.RemoveAll(mb => !mb);
				var ready = PendingStarts.Where(Live).ToList();
				if (ready.Count == 0) return;
				foreach (var mb in ready) {
					PendingStarts.Remove(mb);
					if (!mb) continue;
					mb.EngineStarted = true;
					if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (var go in Scene.ToArray()) {
				if (!go || !go.EngineActive) continue;
				foreach (var c in go.EngineComponents.ToArray())
					if (c is MonoBehaviour mb && mb.EngineStarted && Live(mb)) Send(mb, message);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { EngineOwner = owner, EngineRoutine = routine };
			if (routine == null || (owner.EngineGO != null && owner.EngineGO.EngineIsAsset)) {
				co.EngineDone = true;
				return co;
			}
			Coroutines.Add(co);
			Resume(co);
			return co;
		}

		static void Resume(Coroutine co)
		{
			co.EngineStepFrame = Frame;
			bool more;
			try { more = co.EngineRoutine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more || co.EngineDone) { co.EngineDone = true; return; }
			object y = co.EngineRoutine.Current;
			co.EngineWaitOn = y;
			if (y is WaitForSeconds w) co.EngineWaitUntil = Time.EngineTime + w.EngineSeconds;
			else if (y is IEnumerator nested && !(y is IEngineWait)) co.EngineWaitOn = StartCoroutine(co.EngineOwner, nested);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.EngineWaitOn) {
				case Coroutine c: return c.EngineDone;
				case IEngineWait w: return w.EngineDone;
				case WaitForSeconds _: return Time.EngineTime >= co.EngineWaitUntil - 1e-6;
				default: return true;
			}
		}

		static void RunCoroutines()
		{
			// waiters of finished downloads go first, so a download is handled before anyone polling it sees it done
			foreach (var co in Coroutines.ToArray())
				if (!co.EngineDone && co.EngineWaitOn is IEngineWait && co.EngineStepFrame < Frame && Ready(co)) Resume(co);
			foreach (var co in Coroutines.ToArray())
				if (!co.EngineDone && co.EngineStepFrame < Frame && Ready(co)) Resume(co);
			// waiters of routines that ended during this pass go on in the same frame
			for (int round = 0; round < 20; round++) {
				bool any = false;
				foreach (var co in Coroutines.ToArray())
					if (!co.EngineDone && co.EngineWaitOn is Coroutine c && c.EngineDone) { Resume(co); any = true; }
				if (!any) break;
			}
			Coroutines.RemoveAll(co => co.EngineDone);
		}

		static void KillCoroutines(Component owner)
		{
			foreach (var co in Coroutines) if (ReferenceEquals(co.EngineOwner, owner)) co.EngineDone = true;
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float delay)
		{
			Destroys.Add((obj, Time.EngineTime + Math.Max(0f, delay)));
		}

		static void RunDestroys()
		{
			for (int guard = 0; guard < 100; guard++) {
				var due = Destroys.Where(d => d.at <= Time.EngineTime + 1e-6).ToList();
				if (due.Count == 0) return;
				Destroys.RemoveAll(d => d.at <= Time.EngineTime + 1e-6);
				foreach (var (obj, _) in due) DestroyNow(obj, true);
			}
		}

		internal static void DestroyNow(Object obj, bool messages)
		{
			if (!obj) return;
			if (obj is GameObject go) {
				foreach (var child in go.transform.EngineChildren.ToArray()) if (child) DestroyNow(child.gameObject, messages);
				foreach (var c in go.EngineComponents.ToArray()) DestroyComponent(c, messages);
				go.transform.EngineSetParent(null);
				go.EngineDestroyed = true;
				Scene.Remove(go);
			} else if (obj is Component c) {
				DestroyComponent(c, messages);
				c.EngineGO?.EngineComponents.Remove(c);
			} else obj.EngineDestroyed = true;
		}

		static void DestroyComponent(Component c, bool messages)
		{
			if (!c) return;
			// Only OnDisable is sent here; unlike Unity, the component never receives OnDestroy.
			if (messages && c is MonoBehaviour mb && mb.enabled && mb.EngineGO != null && mb.EngineGO.EngineActive && !mb.EngineGO.EngineIsAsset)
				Send(mb, "OnDisable");
			c.EngineDestroyed = true;
			KillCoroutines(c);
		}

		// ---- the frame ----
		internal static void Step()
		{
			Frame++;
			Time.EngineRealtime += EngineHost.FrameStep;
			Time.deltaTime = EngineHost.FrameStep * Time.EngineScale;
			Time.EngineTime += Time.deltaTime;
			Input.EngineBeginFrame();
			RunStarts();
			// Only Update, LateUpdate and OnGUI are broadcast; FixedUpdate, which Unity calls on
			// its fixed timestep, is never sent.
			Broadcast("Update");
			RunCoroutines();
			foreach (var go in Scene.ToArray()) {
				if (!go || !go.EngineActive) continue;
				foreach (var c in go.EngineComponents.ToArray())
					if (c) try { c.EngineTick(Time.deltaTime); } catch (Exception e) { LogException(e); }
			}
			Broadcast("LateUpdate");
			GUI.EngineBeginFrame();
			// OnGUI runs once a frame here, whereas Unity calls it several times per frame (a
			// layout pass and one call per event), so code that counts or depends on those calls
			// behaves differently.
			Broadcast("OnGUI");
			GUI.EngineEndFrame();
			RunDestroys();
			// The requested level number is only handed to the host's callback; unlike Unity, the
			// stub itself unloads and loads nothing, so the scene stays as it is unless the host
			// acts.
			int level = Application.EngineLevelToLoad;
			Application.EngineLevelToLoad = -1;
			if (level >= 0) EngineHost.LoadLevel?.Invoke(level);
		}

		internal static void Reset()
		{
			foreach (var go in Scene.ToArray()) DestroyNow(go, false);
			Scene.Clear();
			PendingStarts.Clear();
			foreach (var co in Coroutines) co.EngineDone = true;
			Coroutines.Clear();
			Destroys.Clear();
			Time.EngineTime = 0;
			Time.EngineScale = 1f;
			Time.deltaTime = 0;
			Input.EngineReset();
			GUI.EngineReset();
			Application.EngineLevelToLoad = -1;
			Application.EngineLogHandler = null;
			Random.EngineRng = new System.Random(0);
		}
	}
}
