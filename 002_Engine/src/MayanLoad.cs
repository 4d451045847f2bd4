using UnityEngine;
using System.Collections;

/// <summary>
/// Loading screen that loads LevelToLoad, shows progress while it loads, then reveals a continue
/// button that closes the screen.
/// </summary>
public class MayanLoad : MonoBehaviour {

	public Camera LoadingCamera ;
	public GameObject Content ;
	public int LevelToLoad ;
	public tk2dUIProgressBar Progress ;
	public tk2dUIItem ContinueButton ;
	public Material BGOverride ;
	public GameObject BG ;
	
	private AsyncOperation Async ;

	private IEnumerator Start()
	{
		ContinueButton.gameObject.SetActive(false) ;
		// Additive loading keeps this screen's objects alive beside the new level.
		Async = Application.LoadLevelAdditiveAsync(LevelToLoad) ;
        yield return Async;
		Debug.Log("Loaded") ;
		ContinueButton.gameObject.SetActive(true) ;
		ContinueButton.OnClick += ContinueButton_OnClick ;
		Progress.gameObject.SetActive(false) ;
	}

	/// <summary>
	/// Guards the one-time teardown: the first click destroys this object and starts the bet
	/// reminder, while every click turns modal mode off and hides Content.
	/// </summary>
	private bool registered = false ;
	private void ContinueButton_OnClick ()
	{
		Debug.Log("Destroying!") ;
		var logic = (GameLogic)GameObject.FindObjectOfType(typeof(GameLogic)) ;
		logic.UI.Modal = ModalMode.Off ;
		if( !registered )
		{
			Destroy(this.gameObject) ;
			registered = true ;
			logic.LoadingBetReminder() ;
		}
		Content.SetActive(false) ;
	}
	
	private void Update()
	{
		if( Async != null && Async.progress < 1 )
		{
			Progress.Value = Async.progress ;
		}
	}
}
