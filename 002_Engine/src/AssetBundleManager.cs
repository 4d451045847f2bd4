/*
 * Keeps a single persistent component that downloads remote asset bundles into Unity's cache
 * before they are needed. RefreshBundleConfig builds LoadQueue from the user's last bundle config,
 * taking remote bundles whose preload level the user's level has reached and that are not yet
 * cached. PreloadLoop then downloads one queued bundle per cycle. PromoteDownload starts a bundle
 * at once, outside the queue. CurrentDownloads holds each request in flight, so GetProgress can
 * report it and a bundle is not downloaded twice at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public class AssetBundleManager : MonoBehaviour {
    private string platformFolder;

    private Dictionary<BundleDescription, WWW> CurrentDownloads;
    private Queue<BundleDescription> LoadQueue;

    private static AssetBundleManager instance;

    public bool PromotedDownloadFailure;

    private AssetBundleManager()
    {
        platformFolder = "Android/";
        PromotedDownloadFailure = false;
        CurrentDownloads = new Dictionary<BundleDescription, WWW>();
    }

    /// <summary>
    /// On first access, uses a manager already in the scene or creates a GameObject carrying one.
    /// </summary>
    public static AssetBundleManager Instance { get { if (instance == null) { instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager; if (instance == null) { instance = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>(); } } return instance; } }

    void Awake()
    {
        // Keeps the manager and its running downloads alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void RefreshBundleConfig()
    {
        LoadQueue = new Queue<BundleDescription>();

        UpdatePreloadQueue();
    }

public bool IsMachineLoaded(string name)
{
        BundleDescription bundle = UserManager.Instance.User.LastBundleConfig.Bundles.Find(b => { return b.Name == name; });

        if (bundle != null)
        {
            // Counts as loaded only if that exact version of the bundle's URL, built from the
            // Android folder and game version, is in Unity's cache.
            return (Caching.IsVersionCached(bundle.GetURL(platformFolder, PlatformConstants.GAME_VERSION + "/"), bundle.Version));
        }

        return false;
    }
public void PromoteDownload(string name)
{

	BundleDescription bundle = UserManager.Instance.User.LastBundleConfig.Bundles.Find(b => { return b.Name == name; });
	
	// A bundle already in CurrentDownloads is not started again; a failure of this download sets
	// PromotedDownloadFailure.
	if(bundle != null && !CurrentDownloads.ContainsKey(bundle)){
		
		StartCoroutine(Preload(bundle, true));
		
	}
}

    public void UpdatePreloadQueue()
    {
        foreach (BundleDescription bundle in UserManager.Instance.User.LastBundleConfig.Bundles)
        {
            // LoadQueue must already exist, which RefreshBundleConfig ensures. For example, a
            // remote bundle with PreloadLevel 5 is queued once the user reaches level 5, unless it
            // is cached or already queued.
            if (bundle.LoadType == "Remote" && bundle.PreloadLevel <= UserManager.Instance.User.Level.LevelNum && !this.IsMachineLoaded(bundle.Name) && !LoadQueue.Contains(bundle))
            {
                LoadQueue.Enqueue(bundle);
            }
        }
    }

    public IEnumerator PreloadLoop(float delay, float frequency)
    {
        yield return new WaitForSeconds(delay);

        // Builds the queue on the first run if nothing has refreshed it before.
        if (LoadQueue == null)
        {
            RefreshBundleConfig();
        }

        while (true)
        {
            if (LoadQueue.Count > 0)
            {
                // Waits for each preload to finish, so queued bundles download one at a time, with
                // frequency seconds between them.
                yield return StartCoroutine(Preload(LoadQueue.Dequeue()));
            }

            yield return new WaitForSeconds(frequency);
        }
    }

    public IEnumerator Preload(BundleDescription bundle, bool promoted = false)
    {
        Debug.Log("PRELOADING: " + bundle.GetURL(platformFolder, PlatformConstants.GAME_VERSION + "/"));

        AssetBundleLoader loader = new AssetBundleLoader();

        string url = bundle.GetURL(platformFolder, PlatformConstants.GAME_VERSION + "/");
        int version = bundle.Version;
        string assetName = bundle.Name;

        WWW download;

        if (Caching.enabled)
        {
            while (!Caching.ready) { yield return null; }
            download = WWW.LoadFromCacheOrDownload(url, version);
        }
        else
        {
            download = new WWW(url);
        }

        Debug.Log("LOADING: " + url);

        // A bundle that started downloading meanwhile (promoted, or dequeued by the loop) is left
        // to that download, since adding it twice to CurrentDownloads would throw.
        if (CurrentDownloads.ContainsKey(bundle)) { download.Dispose(); yield break; }

        CurrentDownloads.Add(bundle, download);

        yield return download;

        if (download.error != null)
        {
            Debug.LogError(download.error);
            download.Dispose();

            CurrentDownloads.Remove(bundle);

            if (promoted)
                PromotedDownloadFailure = true;

            yield break;
        }

        AssetBundle assetBundle = download.assetBundle;
        download.Dispose();
        download = null;

        // The bundle is only wanted in the cache, so it is unloaded at once.
        assetBundle.Unload(false);

        CurrentDownloads.Remove(bundle);

        Debug.Log("DONE PRELOADING: " + bundle.GetURL(platformFolder, PlatformConstants.GAME_VERSION + "/"));
    }

    public float GetProgress(string name)
    {
        foreach (BundleDescription b in CurrentDownloads.Keys)
        {
            if (b.Name == name)
            {
                return CurrentDownloads[b].progress;
            }
        }

        // Returns 0 for a name with no download in progress, which includes finished and failed
        // ones.
        return 0f;
    }
}
