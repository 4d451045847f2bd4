/*
 * Loader screen that hides the UILogic camera, starts loading the scene named "Lobby" plus the
 * user's current lobby in the background, and mirrors the load progress into a progress bar.
 */
using UnityEngine;
using Engine;
using Holoville.HOTween;

public class LobbyLoaderLogic : MonoBehaviour
{
    

    public tk2dUIProgressBar ProgressBar;
    
    private AsyncOperation Async;
    public Camera LoadCam;
    // Use this for initialization
    void Start()
    {
        LoadCam.transparencySortMode = TransparencySortMode.Orthographic;
        UILogic ui = (UILogic)GameObject.FindObjectOfType(typeof(UILogic));
        ui.Camera.gameObject.SetActive(false);
        Async = Application.LoadLevelAsync("Lobby" + UserManager.Instance.User.CurrentLobby);
    }

    // Update is called once per frame
    void Update()
    {


        if (Async != null)
        {
            // The load's progress is a 0 to 1 fraction, copied into the bar every frame.
            ProgressBar.Value = Async.progress;
        }
    }
}
