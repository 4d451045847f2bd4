/*
 * Runs the jungle-slot background. Start fits the child sprites to the screen's aspect ratio,
 * loads three looping music clips and starts the base loop. Update repeats the fit every frame,
 * but the work is only redone when the width-to-height ratio changes. FreeSpin, Normal, Bonus and
 * DoubleOrNothing choose which music object is active. The Show and Hide methods toggle the
 * transition overlays. DuckBGAudio drops all music to 0.3 and fades it back to 1 after a delay.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

[ExecuteInEditMode]
public class TempleGatesBGManager : MonoBehaviour
{
    public Vector3 startingScale;
    public AudioSource BonusMusic;
    public GameObject BonusTransition;
	public AudioSource FreeSpinMusic;
	public TempleGatesFreespinTransition FreeSpinTransition;
    public AudioSource SlotMusic;
	public GameObject FreeSpinParticles;
	/// <summary>
	/// Local positions at 4:3, indexed like the transform's children, so there must be at least one
	/// entry per child.
	/// </summary>
	public Vector3[] ChildrenPos;

	private float curRatio = -1;
	private float musicVol;
		
	void Start()
    {	
		Rescale();
        BonusMusic.gameObject.SetActive(false);
        SlotMusic.clip = Resources.Load("Audio/Music/AdventureSlots_JungleAmbience_Loop") as AudioClip;
        BonusMusic.clip = Resources.Load("Audio/Music/AdventureSlots_TempleMusic_Loop") as AudioClip;
        FreeSpinMusic.clip = Resources.Load("Audio/Music/AdventureSlots_FreeSpinMusic_Loop") as AudioClip;
	    UpdateSounds();
        SlotMusic.Play();
	}

	void UpdateSounds() 
	{
		if (UserManager.Instance.User.MuteMusic) {
			SlotMusic.volume = FreeSpinMusic.volume = BonusMusic.volume = 0f;
		}
		else {
			SlotMusic.volume = FreeSpinMusic.volume = BonusMusic.volume = 1f;
		}
	}
	
	/// <summary>
	/// ExecuteInEditMode makes this run in the editor too, so resizing the game view refits the
	/// sprites.
	/// </summary>
	void Update()
	{
		//dynamic scaling for debugging in editor
		Rescale();
	}
	
	void Rescale()
	{	
		//scaling stuff
		float ratio = (float)Screen.width / (float)Screen.height;
		
		if (ratio != curRatio)
		{
			curRatio = ratio;
			float xToYRatio = 4f/3f;
			// Example: at 16:9 the ratio is about 1.778, and dividing by 4/3 gives 1.333, so x and
			// y grow by a third. At 4:3 the factor is 1 and startingScale is used unchanged. z is
			// never scaled.
			Vector3 newScale = new Vector3(startingScale.x*ratio/xToYRatio, startingScale.y*ratio/xToYRatio, startingScale.z);
			
			for(int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				child.transform.position = Vector3.zero;
                child.localPosition = ChildrenPos[i]*(ratio/xToYRatio);
				child.GetComponent<tk2dSprite>().scale = newScale;
			}
		}
	}
	
	public void ShowFreeSpinTransition(TransitionDialog dialog)
	{
		if(FreeSpinTransition != null)
        {
			FreeSpinTransition.gameObject.SetActive(true);
			FreeSpinTransition.Init(dialog as PickRewardTransitionDialog);
		}
	}
	
	public void ShowBonusTransition(TransitionDialog dialog)
	{
		if (BonusTransition != null) {
			BonusTransition.SetActive(true);
		}
	}
	
	public void HideTransition()
	{
		if (FreeSpinTransition != null) {
			FreeSpinTransition.gameObject.SetActive(false);
		}

        if (BonusTransition != null) {
            BonusTransition.SetActive(false);
        }
	}
	
    //Chang to the free spin background
	public void FreeSpin()
	{	
        BonusMusic.gameObject.SetActive(false);
        SlotMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(true);
		Rescale();
	}
	
    //Change to the normal background
	public void Normal()
	{
        BonusMusic.gameObject.SetActive(false);
        SlotMusic.gameObject.SetActive(true);
        FreeSpinMusic.gameObject.SetActive(false);
	}

    public void Bonus()
    {
        BonusMusic.gameObject.SetActive(true);
        FreeSpinMusic.gameObject.SetActive(false);
        SlotMusic.gameObject.SetActive(false);
    }

    public void DoubleOrNothing()
    {
        BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(false);
        SlotMusic.gameObject.SetActive(false);
    }

    public float MusicVolume
    {
	    get
	    {
	        return musicVol;
	    }
	    set
	    {
	        musicVol = value;
	        BonusMusic.volume = value;
            FreeSpinMusic.volume = value;
            SlotMusic.volume = value;
	    }
	}

    public void DuckBGAudio(float time)
    {
        // Ducks only for waits of over 3 seconds, and never while music is muted. Killing this
        // object's tweens stops a running fade-up from overwriting the 0.3. Restarting the
        // coroutine resets the delay rather than stacking two.
        if (time > 3 && !UserManager.Instance.User.MuteMusic)
        {
            HOTween.Kill(this);
            MusicVolume = .3f;
            StopCoroutine("UnduckBGAudio");
            StartCoroutine("UnduckBGAudio", time);
        }
    }

    public IEnumerator UnduckBGAudio(float time)
    {
        yield return new WaitForSeconds(time);
        // Fades MusicVolume back to 1 over one second. HOTween finds the property by its name, so
        // the name must stay.
        HOTween.To(this, 1f, "MusicVolume", 1f);
    }
}
