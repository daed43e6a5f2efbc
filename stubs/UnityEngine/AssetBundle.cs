// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest (headless): the objects of a parsed stand-in bundle (BundleFormat.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		internal readonly List<GameObject> EngineRoots = new List<GameObject>();
		internal readonly List<Object> EngineAssets = new List<Object>();
		bool engineUnloaded;

		public Object mainAsset { get { return engineUnloaded || EngineRoots.Count == 0 ? null : EngineRoots[0]; } }

		public Object Load(string name)
		{
			if (engineUnloaded) return null;
			foreach (var go in EngineRoots) if (go && go.name == name) return go;
			foreach (var a in EngineAssets) if (a && a.name == name) return a;
			return null;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			var asset = Load(name);
			return new AssetBundleRequest { asset = asset != null && type != null && !type.IsInstanceOfType(asset) ? null : asset };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			engineUnloaded = true;
			if (!unloadAllLoadedObjects) return;
			foreach (var go in EngineRoots) Destroy(go);
			foreach (var a in EngineAssets) Destroy(a);
		}
	}

	public class AssetBundleRequest : IEngineWait
	{
		public Object asset { get; internal set; }
		/// <summary>
		/// The request is done at once, unlike Unity, where a LoadAsync request finishes on a later
		/// frame.
		/// </summary>
		bool IEngineWait.EngineDone { get { return true; } }
	}
}
