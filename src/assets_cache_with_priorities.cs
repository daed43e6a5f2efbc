/*
 * Sorts each bundle into an inner cache by priority_func, which sends filenames containing
 * "character" to index 1 and others to 0. Inner caches are created on demand from
 * inner_cache_class and called by reflection. Lookups and trimming both start at index 0, so
 * priority 1 is trimmed last.
 */
using UnityEngine;

[System.Serializable]
public class assets_cache_with_priorities {
	public UnityScript.Lang.Array caches = new UnityScript.Lang.Array() ;
	public System.Type inner_cache_class = typeof(assets_cache_array_simple) ;
	
	private static object CallCache(object cache, string method, params object[] args) {
		return cache.GetType().GetMethod(method).Invoke(cache, args) ;
	}
	
	public int priority_func(object filename) {
		if(((string)filename).Contains("character"))
			return 1 ;
		else
			return 0 ;
	}
	
	[Boo.Lang.DuckTyped]
	public object GetAsset(string filename) {
		for(var i=0 ; i<caches.length ; i++) {
			var result = CallCache(caches[i], "GetAsset", filename) ;
			// UnityEngine.Object's bool conversion is false for null or destroyed objects, so such
			// results fall through to the next cache.
			if(result as UnityEngine.Object) {
				return result ;
			}
		}
		return null ;
	}
	
	public int AssetsTotalSize() {
		var ret = 0 ;
		for(var i=0 ; i<caches.length ; i++) {
			ret += (int)CallCache(caches[i], "AssetsTotalSize") ;
		}
		return ret ;
	}

	public void Add(string filename, AssetBundle asset, int assetLength) {
		var priority = priority_func(filename) ;
		while(caches.length <= priority) {
			caches.Add(System.Activator.CreateInstance(inner_cache_class)) ;
		}
		var cache = caches[priority] ;
		CallCache(cache, "Add", filename, asset, assetLength) ;
	}
	
	public void UnloadAllAssets() {
		for(var i=0 ; i<caches.length ; i++) {
			CallCache(caches[i], "UnloadAllAssets") ;
		}
	}
	
	public int CompressCacheToSize(int size) { // return compressed size
		var total_size = this.AssetsTotalSize() ;
		if(total_size <= size)
			return 0 ;
			
		var total_compress = total_size-size ;
		for(var i=0 ; i<caches.length ; i++) {
			if(total_compress <= 0)
				break ;
			var cache = caches[i] ;
			var cache_size = (int)CallCache(cache, "AssetsTotalSize") ;
			if(cache_size > 0) {
				// Each cache is asked to shrink to its size minus the remaining excess, or to 0 if
				// the excess is larger; e.g. excess 300 with sizes 200 then 500 gives targets 0,
				// then 400.
				var to_cache_comp_size = 0 ;
				if(cache_size > total_compress)
					to_cache_comp_size = cache_size-total_compress ;
				total_compress -= (int)CallCache(cache, "CompressCacheToSize", to_cache_comp_size) ;
			}
		}
		return total_size-this.AssetsTotalSize() ;
	}

}
