using System;
using UnityEngine;

/// <summary>
/// Two bundles seen as one: a name is looked up in the first, then in the second, which may be
/// null.
/// </summary>
[Serializable]
public class asset_proxy_pair : asset_proxy {
	private AssetBundle second;

	public static asset_proxy NewPair(AssetBundle first, AssetBundle second) {
		asset_proxy_pair p = new asset_proxy_pair();
		p.bundle = first;
		p.second = second;
		return p;
	}

	public override UnityEngine.Object Load(string name) {
		UnityEngine.Object found = base.Load(name);
		if (!found && second)
			found = second.Load(name);
		return found;
	}
}
