using System;
using UnityEngine;

/// <summary>
/// Looks effect prefabs up by name in a downloaded bundle.
/// </summary>
[Serializable]
public class asset_proxy {
	protected AssetBundle bundle;

	public static asset_proxy New(AssetBundle b) {
		asset_proxy p = new asset_proxy();
		p.bundle = b;
		return p;
	}

	/// <summary>
	/// The bundle's asset of that name, or null.
	/// </summary>
	public virtual UnityEngine.Object Load(string name) {
		return bundle ? bundle.Load(name) : null;
	}
}
