/*
 * Keeps loaded asset bundles as [bundle, filename] pairs with a running byte total. Lookup is a
 * linear scan that returns the first matching filename or null, and unloading clears the list and
 * resets the total to zero.
 */
using UnityEngine;

[System.Serializable]
public class assets_cache_array {
	public UnityScript.Lang.Array assets = new UnityScript.Lang.Array() ;
	public int assets_total_size = 0 ;
	
	[Boo.Lang.DuckTyped]
	public object GetAsset(string filename) {
		for(var i=0 ; i<assets.length ; i++) {
			var element = (object[])assets[i];
			if((string)element[1] == filename) {
				return element[0];
			}
		}
		return null ;
	}
	
	public int AssetsTotalSize() {
		return assets_total_size ;
	}
	
	public void Add(string filename, AssetBundle asset, int assetLength) {
		// Duplicate filenames are appended again, so lookups return the earlier entry while both
		// lengths count toward the total.
		assets.Add(new object[] { asset, filename }) ;
		assets_total_size += assetLength ;
	}

	public void UnloadAllAssets() {
		for(var i=0 ; i<assets.length ; i++) {
			((AssetBundle)((object[])assets[i])[0]).Unload(true) ;
		}
		assets.Clear() ;
		assets_total_size = 0 ;
	}
	
	public int CompressCacheToSize(int size) { // return compressed size
		return 0 ;
	}

}
