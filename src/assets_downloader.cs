/*
 * Downloads Unity asset bundles from a base URL, keeps them in a shared static cache, and can
 * instantiate each bundle's main asset. Single and batch download coroutines register each pending
 * WWW in downloads under its filename, so that it can be looked up or cancelled, and remove the
 * entry once the request finishes. Loaded bundles go into the static assets cache along with their
 * byte size, and instances created from them are kept in objects for DeleteAllObjects. www_last
 * holds the most recent active request, which Update and OnGUI turn into an on-screen percentage.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class assets_downloader : MonoBehaviour
{
	private Array objects;

	/// <summary>
	/// Each element is a two-item array of a WWW request and its filename, the pairing that
	/// GetDownloadedAsset and RemoveDownloadedAsset search.
	/// </summary>
	private Array downloads;

	private Array loaded;

	/// <summary>
	/// Set while a download coroutine is running and cleared at its end; while it is null, Update
	/// starts ProgressHide.
	/// </summary>
	private object www_last;

	private string progress;

	public static assets_cache_with_priorities assets = new assets_cache_with_priorities();

	public assets_downloader()
	{
		objects = new object[0];
		downloads = new object[0];
		loaded = new object[0];
	}

	public void Update()
	{
		if (RuntimeServices.ToBool(www_last))
		{
			// Turns fractional progress into a whole percentage string, rounded up: 0.423 becomes
			// 42.3, then 43, then "43%".
			progress = RuntimeServices.op_Addition(Mathf.Ceil(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.GetProperty(www_last, "progress"), 100))), "%");
		}
		else
		{
			StartCoroutine(ProgressHide());
		}
	}

	public IEnumerator AssetDownload_(string basePath, string filename, bool autocreate)
	{
		UnityEngine.AssetBundle bundle = (UnityEngine.AssetBundle)RuntimeServices.Coerce(GetAsset(filename), typeof(UnityEngine.AssetBundle));
		// A cache hit skips the network and goes straight to the optional instantiation below.
		if ((UnityEngine.Object)bundle == (UnityEngine.Object)null)
		{
			WWW www = new UnityEngine.WWW(RuntimeServices.op_Addition(RuntimeServices.op_Addition(basePath, filename), ".unity3d"));
			www_last = www;
			downloads.Add(new object[] {www, filename});
			yield return www;
			bool wwwLoaded = false;
			// A response body containing "404 Not Found" counts as a failure even when the request
			// reports no error.
			if (www.isDone && www.error == null && !www.data.Contains("404 Not Found"))
			{
				wwwLoaded = true;
			}
			if (wwwLoaded)
			{
				RemoveDownloadedAsset(filename);
				// The cache is checked again after the wait, since another coroutine may have
				// stored the same file meanwhile, and in that case the cached bundle is reused.
				if (!RuntimeServices.ToBool(assets.GetAsset(filename)))
				{
					bundle = www.assetBundle;
					assets.Add(filename, bundle, www.bytes.Length);
				}
				else
					bundle = (UnityEngine.AssetBundle)RuntimeServices.Coerce(GetAsset(filename), typeof(UnityEngine.AssetBundle));
			}
			else
			{
				RemoveDownloadedAsset(filename);
				funcs.Print(RuntimeServices.op_Addition("\tFile not found: ", filename));
			}
		}
		if ((UnityEngine.Object)bundle != (UnityEngine.Object)null && autocreate)
		{
			AssetCreate(filename);
		}
		www_last = null;
	}

	public IEnumerator AssetsDownload_(string basePath, Array filenames, bool autocreate)
	{
		// Cached files are filtered out first, so only missing bundles are requested.
		Array nonCachedFiles = new Array();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator((object)filenames);
		while (enumerator.MoveNext())
		{
			object f = enumerator.Current;
			UnityEngine.AssetBundle bundle = (UnityEngine.AssetBundle)RuntimeServices.Coerce(GetAsset((string)RuntimeServices.Coerce(f, typeof(string))), typeof(UnityEngine.AssetBundle));
			if ((UnityEngine.Object)bundle == (UnityEngine.Object)null)
			{
				nonCachedFiles.Add(f);
			}
		}
		Array wwws = new Array();
		IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator((object)nonCachedFiles);
		while (enumerator2.MoveNext())
		{
			object f = enumerator2.Current;
			var www = new UnityEngine.WWW((string)RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", basePath, f), ".unity3d"), typeof(string)));
			www_last = www;
			downloads.Add(new object[] {www, f});
			// Entry layout is request, filename, done flag, loaded bundle (null until success);
			// the later loops read these by index.
			var entry = new object[4];
			entry[0] = www;
			entry[1] = f;
			entry[2] = false;
			entry[3] = null;
			wwws.Add(entry);
		}
		// Each frame, every request is polled, and bundlesDone counts how many are finished; the
		// loop ends when all are. An empty or fully cached list skips the loop and does not yield.
		for (int bundlesDone = 0; bundlesDone < wwws.length; )
		{
			IEnumerator enumerator3 = UnityRuntimeServices.GetEnumerator((object)wwws);
			while (enumerator3.MoveNext())
			{
				object entry = enumerator3.Current;
				if (RuntimeServices.ToBool(RuntimeServices.GetSlice(entry, string.Empty, new object[] {2})))
				{
					continue;
				}
				UnityEngine.WWW www = (UnityEngine.WWW)RuntimeServices.Coerce(RuntimeServices.GetSlice(entry, string.Empty, new object[] {0}), typeof(UnityEngine.WWW));
				if (!(www.isDone || www.error != null))
				{
					continue;
				}
				// The flag is set before the result is checked, so a failed request also counts as
				// done and is never looked at again.
				RuntimeServices.SetSlice(entry, string.Empty, new object[] {2, true});
				bundlesDone++;
				RemoveDownloadedAsset((string)RuntimeServices.Coerce(RuntimeServices.GetSlice(entry, string.Empty, new object[] {1}), typeof(string)));
				bool wwwLoaded = false;
				if (www.isDone && www.error == null && !www.data.Contains("404 Not Found"))
				{
					wwwLoaded = true;
				}
				if (wwwLoaded)
				{
					RuntimeServices.SetSlice(entry, string.Empty, new object[] {3, www.assetBundle});
					assets.Add((string)RuntimeServices.Coerce(RuntimeServices.GetSlice(entry, string.Empty, new object[] {1}), typeof(string)), (UnityEngine.AssetBundle)RuntimeServices.Coerce(RuntimeServices.GetSlice(entry, string.Empty, new object[] {3}), typeof(UnityEngine.AssetBundle)), www.bytes.Length);
				}
				else
				{
					funcs.Print((string)RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", "\tFile not found: ", RuntimeServices.GetSlice(entry, string.Empty, new object[] {1})), typeof(string)));
				}
			}
			yield return null;
		}
		if (autocreate)
		{
			IEnumerator enumerator4 = UnityRuntimeServices.GetEnumerator((object)wwws);
			while (enumerator4.MoveNext())
			{
				object entry = enumerator4.Current;
				// Only entries whose slot 3 received a bundle are instantiated; failed files are
				// skipped.
				if (RuntimeServices.ToBool(RuntimeServices.GetSlice(entry, string.Empty, new object[] {3})))
				{
					AssetCreate((string)RuntimeServices.Coerce(RuntimeServices.GetSlice(entry, string.Empty, new object[] {1}), typeof(string)));
				}
			}
		}
		www_last = null;
	}

	public IEnumerator AssetDownload(string filename, bool autocreate)
	{
		yield return StartCoroutine(AssetDownload_(@params.url_assets, filename, autocreate));
	}

	public IEnumerator AssetsDownload(Array filenames, bool autocreate)
	{
		yield return StartCoroutine(AssetsDownload_(@params.url_assets, filenames, autocreate));
	}

	public IEnumerator AssetDownloadCached()
	{
		// For a stored value v, this fetches "characters/v/animations/0_1" and "0_2" first, then
		// the model "characters/v/v", all without instantiating them.
		string lastOpponent = PlayerPrefs.GetString("lastopponent", string.Empty);
		if (lastOpponent != string.Empty)
		{
			funcs.Print(RuntimeServices.op_Addition("\tLoad last opponent model: ", lastOpponent));
			string assetpath = RuntimeServices.op_Addition(RuntimeServices.op_Addition("characters/", lastOpponent), "/animations/");
			yield return StartCoroutine(AssetsDownload((Array)(System.Array)new string[] {
				RuntimeServices.op_Addition(assetpath, "0_1"),
				RuntimeServices.op_Addition(assetpath, "0_2")
			}, false));
			string assetname = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("characters/", lastOpponent), "/"), lastOpponent);
			StartCoroutine(DownloadCachedTimer());
			yield return StartCoroutine(AssetDownload(assetname, false));
			if (RuntimeServices.ToBool(GetAsset(assetname)))
			{
				funcs.Print("\tLast opponent is loaded");
			}
		}
	}

	public IEnumerator AssetDownloadWhileExists(GameObject owner, string filename, bool autocreate)
	{
		// StartCoroutine runs the download up to its first yield, so the downloads entry already
		// exists when it is looked up next; for a cached file there is no entry, www is null, and
		// the loop is skipped.
		StartCoroutine(AssetDownload(filename, autocreate));
		WWW www = (WWW)RuntimeServices.Coerce(GetDownloadedAsset(filename), typeof(WWW));
		while (www != null)
		{
			if (www.isDone)
			{
				yield break;
			}
			yield return null;
			// Once owner has been destroyed, Unity's overloaded comparison treats it as null; the
			// request is then unregistered and disposed.
			if (!(owner != null))
			{
				RemoveDownloadedAsset(filename);
				www.Dispose();
				yield break;
			}
		}
	}

	[DuckTyped]
	public object GetDownloadedAsset(string filename)
	{
		if (downloads.length > 0)
		{
			for (int i = 0; i < downloads.length; i++)
			{
				// Returns the request of the first entry whose filename matches, or null if none
				// does.
				if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(downloads[i], string.Empty, new object[] {1}), filename))
				{
					return RuntimeServices.GetSlice(downloads[i], string.Empty, new object[] {0});
				}
			}
		}
		return null;
	}

	public void RemoveDownloadedAsset(string filename)
	{
		if (downloads.length > 0)
		{
			// Walks backwards so that RemoveAt does not shift unvisited entries, which lets every
			// duplicate filename be removed.
			for (int i = downloads.length - 1; i >= 0; i--)
			{
				if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(downloads[i], string.Empty, new object[] {1}), filename))
				{
					downloads.RemoveAt(i);
				}
			}
		}
	}

	public IEnumerator DownloadCachedTimer()
	{
		yield return new WaitForSeconds(5 * @params.game_speed);
	}

	[DuckTyped]
	public object AssetCreate(string filename)
	{
		UnityEngine.AssetBundle bundle = (UnityEngine.AssetBundle)RuntimeServices.Coerce(GetAsset(filename), typeof(UnityEngine.AssetBundle));
		if ((UnityEngine.Object)bundle != (UnityEngine.Object)null)
		{
			object obj = UnityEngine.Object.Instantiate(bundle.mainAsset);
			// Cuts the last seven characters from the instance's name, which removes the "(Clone)"
			// suffix that Instantiate appends.
			RuntimeServices.SetProperty(obj, "name", UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(obj, "name"), "Substring", new object[] {
				0,
				RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetProperty(RuntimeServices.GetProperty(obj, "name"), "length"), 7)
			}, typeof(MonoBehaviour)));
			// Only an instance that tests as true is tracked and returned; otherwise the method
			// returns null.
			if (RuntimeServices.ToBool(obj))
			{
				objects.Add(obj);
				return obj;
			}
		}
		return null;
	}

	public UnityEngine.AssetBundle AssetGetBundle(string filename)
	{
		UnityEngine.AssetBundle bundle = (UnityEngine.AssetBundle)RuntimeServices.Coerce(GetAsset(filename), typeof(UnityEngine.AssetBundle));
		if (bundle != (UnityEngine.Object)null)
		{
			return bundle;
		}
		return null;
	}

	[DuckTyped]
	public object GetAsset(string filename)
	{
		return assets.GetAsset(filename);
	}

	public void CompressCache()
	{
		assets.CompressCacheToSize(@params.ASSETS_CACHE_SIZE);
	}

	public void UnloadAllAssets()
	{
		assets.UnloadAllAssets();
	}

	/// <summary>
	/// Destroys every instance that AssetCreate made and empties the list, without touching the
	/// cached bundles.
	/// </summary>
	public void DeleteAllObjects()
	{
		if (objects != null)
		{
			object obj = default(object);
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator((object)objects);
			while (enumerator.MoveNext())
			{
				obj = enumerator.Current;
				UnityEngine.Object.Destroy((UnityEngine.Object)RuntimeServices.Coerce(obj, typeof(UnityEngine.Object)));
				UnityRuntimeServices.Update(enumerator, obj);
			}
			objects.Clear();
		}
	}

	public void OnGUI()
	{
		GUI.Label(new Rect(UnityEngine.Screen.width - 35, 5, 100, 20), progress);
	}

	public IEnumerator ProgressHide()
	{
		yield return new WaitForSeconds(2 * @params.game_speed);
		// The text is cleared only if no download started during the wait.
		if (!RuntimeServices.ToBool(www_last))
		{
			progress = string.Empty;
		}
	}

	public void Main()
	{
	}
}
