/*
 * Coroutine that fetches an asset bundle, through Unity's versioned cache when caching is enabled,
 * and leaves one asset from it in Obj, or null if the download fails.
 */
using UnityEngine;
using System.Collections;

public class AssetBundleLoader {

	public Object Obj;
	
	public IEnumerator LoadBundle<T>(string url, int version, string assetName, string assetPath)
		where T : Object
	{
		Obj = null;

		WWW download;

		if(Caching.enabled)
		{
			while(!Caching.ready){ yield return null; }
			download = WWW.LoadFromCacheOrDownload(url, version);
		}
		else
		{
			download = new WWW(url);
		}

		Debug.Log("LOADING: " + url);

		yield return download;

		if (download.error != null)
		{
			Debug.LogError(download.error);
			download.Dispose();
			yield break;
		}

		AssetBundle assetBundle = download.assetBundle;
		download.Dispose();
		download = null;

		// An empty or null name falls back to the bundle's main asset; otherwise the asset is
		// loaded by name, filtered by type T.
		if (assetName == string.Empty || assetName == null)
		{
			Obj = assetBundle.mainAsset;
		}
		else
		{
			Obj = assetBundle.Load(assetName, typeof(T));
		}

		// Unload(false) frees the bundle itself but keeps the asset already in Obj.
		assetBundle.Unload(false);
	}
}
