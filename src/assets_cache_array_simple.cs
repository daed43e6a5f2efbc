/*
 * Caches asset bundles as [bundle, filename, hit count, byte length] entries and keeps them
 * roughly ordered by hit count, highest first. Each GetAsset hit bumps the count and moves the
 * entry forward by one swap, so CompressCacheToSize can pop less-used entries from the tail.
 */
using UnityEngine;

[System.Serializable]
public class assets_cache_array_simple {
	public UnityScript.Lang.Array assets = new UnityScript.Lang.Array() ;
	public int assets_total_size = 0 ;
	
	[Boo.Lang.DuckTyped]
	public object GetAsset(string filename) {
		for(var i=0 ; i<assets.length ; i++) {
			var element = (object[])assets[i];
			if((string)element[1] == filename) {
				element[2] = (int)element[2] + 1 ; // counter
				ElementCounterIncremented(element, i) ;
				return element[0];
			}
		}
		return null ;
	}
	
	public int AssetsTotalSize() {
		return assets_total_size ;
	}
	
	public void ElementCounterIncremented(object element, int elementIndex) {
		var fields = (object[])element ;
		var debug = false ;
		var counter = (int)fields[2] ;
		// Walks toward the front to find the nearest entry with a strictly higher count, then the
		// hit entry trades places with the slot just behind it; e.g. counts [5,3,3,2] with index 3
		// hit (now 3): index 0 holds 5, so indices 1 and 3 swap.
		for(var i=elementIndex-1 ; i>=0 ; i--) {
			var other_element = (object[])assets[i] ;
			if((int)other_element[2] > counter) { // counter
				var new_index = i+1 ;
				if(new_index == elementIndex) { // do nothing
					if(debug)Debug.Log("ElementCounterChanged: do nothing "+fields[1]) ;
				}
				else {
					SwapElements(new_index, elementIndex) ;
					if(debug)Debug.Log("ElementCounterChanged: swap elements "+fields[1]) ;
				}
				return;
			}
		}
		// if counter is not greater than any other counter
		if(elementIndex != 0)
			SwapElements(0, elementIndex) ;
		if(debug)Debug.Log("ElementCounterChanged: dont move "+fields[1]) ;
	}
	
	public void SwapElements(int i1, int i2) {
		var e1 = assets[i1] ;
		assets[i1] = assets[i2] ;
		assets[i2] = e1 ;
	}
	
	public void Add(string filename, AssetBundle asset, int assetLength) {
		assets.Add(new object[] { asset, filename, 1, assetLength }) ;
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
		var ret = 0 ;
		// Pops from the tail, the low-count end, until the total fits or the list is empty;
		// Unload(false) keeps objects already loaded from the bundle.
		while(assets_total_size > size && assets.length>0) {
			var asset = (object[])assets[assets.length-1] ;
			var len = (int)asset[3] ;
			assets_total_size -= len ;
			ret += len ;
			((AssetBundle)asset[0]).Unload(false) ;
			assets.Pop() ;
		}
		return ret ;
	}

}
