/*
 * Runs the loading scene for a slot machine. It reads the LoadTarget left in the scene, animates
 * the progress bar to half, sets the theme, and then gets the machine prefab either from Resources
 * or from a remote asset bundle. End fills the bar, destroys the LoadTarget and this loader, and
 * instantiates the prefab. A missing bundle, a failed download or the Escape key sends the player
 * to the LobbyLoader scene.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Engine;

public class SlotLoader : MonoBehaviour
{

    public tk2dUIProgressBar Progress;
    public Camera LoadCam;

    private IEnumerator Start()
    {
		StatsManager.Instance.QuickEvent("MachineLoad_Started");
		LoadCam.transparencySortMode = TransparencySortMode.Orthographic;
        LoadTarget target = (LoadTarget)FindObjectOfType(typeof(LoadTarget));
        if (target == null)
        {
			StatsManager.Instance.QuickEvent("MachineLoad_CouldNotFindTarget");
            Application.LoadLevel("LobbyLoader");
        }

        Progress.Value = 0;

		AdManager.Instance.TriggerAdHook("slot_machine_load");

        // The first half of the bar is a fixed 0.5 s animation and does not follow download
        // progress.
        yield return HOTween.To(Progress, 0.5f, new TweenParms().Prop("Value", 0.5f)).WaitForCompletion();

        // Only ChineseGarden uses the FarEast theme; every other machine gets Mayan.
        if (target.MachineName == "ChineseGarden")
        {
            UserManager.Instance.CurrentTheme = "FarEast";
        }
        else
        {
            UserManager.Instance.CurrentTheme = "Mayan";
        }

		StatsManager.Instance.FTUEMilestone("ftue_load_"+target.MachineName);

        if (target.LoadType == "Local")
        {
            // Local machines load their prefab from Resources under SlotBundles, named after the
            // machine.
            StartCoroutine(End((GameObject)Resources.Load("SlotBundles/" + target.MachineName)));
        }
        else
        {
            StartCoroutine(Download(target));
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel("LobbyLoader");
        }

    }

    IEnumerator End(GameObject instantiateTarget)
    {
		StatsManager.Instance.QuickEvent("MachineLoad_Completing");
        // Stops any tween still running on the bar before the final one to 1.
        HOTween.Kill(Progress);

        yield return StartCoroutine(HOTween.To(Progress, 0.5f, new TweenParms().Prop("Value", 1)).WaitForCompletion());

        LoadTarget target = (LoadTarget)FindObjectOfType(typeof(LoadTarget));
        Destroy(target.gameObject);

        // Destroy takes effect at the end of the frame, so the Instantiate and the event after it
        // still run.
        Destroy(gameObject);
        Instantiate(instantiateTarget);

		StatsManager.Instance.QuickEvent("MachineLoad_Instantiated");
    }

    IEnumerator Download(LoadTarget target)
    {

        AssetBundleLoader assetBundleLoader = new AssetBundleLoader();

        BundleDescription bundle = UserManager.Instance.User.LastBundleConfig.GetBundle(target.MachineName);

        Debug.Log("Downloading: " + target.MachineName);

        // A machine missing from the bundle config goes back to the lobby.
        if (bundle == null) { Application.LoadLevel("LobbyLoader"); yield break; }

        string platformFolder = "Android" + "/";

        // The asset is looked up by the machine name as a GameObject; the prefab path argument is
        // not used by LoadBundle.
        yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(bundle.GetURL(platformFolder, PlatformConstants.GAME_VERSION + "/"), bundle.Version, target.MachineName, "Assets/ExternalBundles/" + target.MachineName + ".prefab"));

        // If the download fails, the player goes back to the lobby, as with no bundle.
        if (assetBundleLoader.Obj != null)
        {
            StartCoroutine(End((GameObject)assetBundleLoader.Obj));
        }
        else
        {
            Application.LoadLevel("LobbyLoader");
        }

    }
}
