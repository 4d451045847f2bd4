using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
/// <summary>
/// Update also runs in the editor, so the backdrop rescales in the Scene view too.
/// </summary>
[ExecuteInEditMode]
public class ChineseGardenBGManager : MonoBehaviour {
	
	public Vector3 startingScale;//This will be the default scale that the cloud BG object will start at
	public AudioSource SlotMusic;
	public AudioSource BonusMusic;
	public GameObject BonusTransition;
	public AudioSource FreeSpinMusic;
	public GameObject FreeSpinTransition;
	
	private float musicVol;
	/// <summary>
	/// Starting at -1 means the first Rescale always applies a scale.
	/// </summary>
	private float curRatio = -1; //this will store the current width/height Aspect ratio of the screen
	
	// Use this for initialization
	void Start () {
		Rescale();//Reset the size to fit the screen
		BonusMusic.gameObject.SetActive(false);
		// Bonus and free-spin modes share the same looping clip.
		BonusMusic.clip  = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_TranquilMusic_Loop") as AudioClip;
		FreeSpinMusic.clip  = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_TranquilMusic_Loop") as AudioClip;
		SlotMusic.clip  = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_Ambience_Loop") as AudioClip;
		UpdateSounds();
		SlotMusic.gameObject.SetActive(true);
		SlotMusic.Play();
	}
	
	void UpdateSounds(){
		if(UserManager.Instance.User.MuteMusic){
			SlotMusic.volume = FreeSpinMusic.volume = BonusMusic.volume = 0;
		}
		else{
			SlotMusic.volume = FreeSpinMusic.volume = BonusMusic.volume = 1	;
		}
	}
	
	// Update is called once per frame
	void Update () {
		//Every frame, check to see if the screen has changed dimensions
		Rescale();
	}
	
	//This is the real meat of the script
	void Rescale(){
		float ratio = (float)Screen.width/(float)Screen.height; //Step 1: get the current width/height of the screen
		if(ratio != curRatio){//Step 2: if the ratio  has changed, we want to update the cloud BGs scale
			curRatio = ratio; //Update the current aspect ratio 
			float standardRatio = 4.0f/3.0f; // We        assume that the camera is set up to have 8 Bkg objects per screen width at the camerae's default orthographic size of 5
			//so that in a 4:3 screen,(which is the standard orthographic) the scale of these objects should be 1x1.
			Vector3 newScale = new Vector3(startingScale.x*ratio/standardRatio,startingScale.y*ratio/standardRatio,startingScale.z);
			this.GetComponent<tk2dSprite>().scale = newScale; //Step 3: Apply our scaling amount
		}
	}
	
	public void ShowFreeSpinTransition(TransitionDialog dialog){
		if(FreeSpinTransition != null){
			FreeSpinTransition.SetActive(true);
		}	
	}
	
	public void ShowBonusTransition(TransitionDialog dialog){
		if(BonusTransition != null){
			BonusTransition.SetActive(true);
		}
	}
	
	public void HideTransition(){
		if(FreeSpinTransition != null){
			FreeSpinTransition.SetActive(false);
		}
		if(BonusTransition != null){
			BonusTransition.SetActive(false);
		}	
	}
	public void FreeSpin(){
		BonusMusic.gameObject.SetActive(false);
		FreeSpinMusic.gameObject.SetActive(true);
		Rescale();//Reset the size to fit the screen
	}
	public void Normal(){
		BonusMusic.gameObject.SetActive(false);
		FreeSpinMusic.gameObject.SetActive(false);
	}
	public void Bonus(){
		BonusMusic.gameObject.SetActive(true);
		FreeSpinMusic.gameObject.SetActive(false);
	}
	public void DoubleOrNothing(){
		BonusMusic.gameObject.SetActive(false);
		FreeSpinMusic.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only the bonus and free-spin sources follow this; SlotMusic keeps its volume during a duck.
	/// </summary>
	public float MusicVolume {
		get { return this.musicVol; }
		set { 
			this.musicVol = value; 
			this.BonusMusic.volume = value;
			this.FreeSpinMusic.volume = value;
		}
	}
	
	public void DuckBGAudio(float time){
		// Only effects longer than 3 seconds duck the music. When music is muted this is skipped,
		// so the volumes stay at 0.
		if(time > 3 && !UserManager.Instance.User.MuteMusic){
			// Stops a fade-up still in progress so it cannot override the 0.3 duck level.
			Holoville.HOTween.HOTween.Kill(this); // kill running volume tweens
			MusicVolume = 0.3f;
			// StopCoroutine by name only stops coroutines started by name, so the restart below
			// must also use the string form. Restarting it means a new long effect resets the wait
			// instead of stacking two fades.
			StopCoroutine("UnduckBGAudio");
			StartCoroutine("UnduckBGAudio", time);
		}
	}
	
	public IEnumerator UnduckBGAudio(float time){
		yield return new WaitForSeconds(time);
		HOTween.To(this, 1, "MusicVolume", 1f);
	}
}
