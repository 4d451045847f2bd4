/*
 * Manages the treasure-room background. It fits the non-bonus sprites and the bonus sprite to the
 * screen's aspect ratio. It swaps between the bonus background and the non-bonus set, and switches
 * bonus and free-spin music on and off. It shares the rescale and ducking logic of
 * TempleGatesBGManager but has no base slot music. Free-spin and normal modes show the same
 * backgrounds and differ only in music.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

[ExecuteInEditMode]
public class TreasureRoomBGManager : MonoBehaviour
{
	
	public Vector3 startingScale;
    public AudioSource BonusMusic;
	public GameObject BonusTransition;
	public AudioSource FreeSpinMusic;
	public GameObject FreeSpinTransition;
	public GameObject FreeSpinParticles;
	public GameObject BonusBG;
	/// <summary>
	/// Paired by index with ChildrenPos, which needs at least as many entries.
	/// </summary>
	public GameObject[] NonBonusBG;
	public Vector3[] ChildrenPos;

	private float curRatio = -1;
	private float musicVol;
	
	void Start()
	{	
		Rescale();
        BonusMusic.gameObject.SetActive(false);
        BonusMusic.clip = Resources.Load("Audio/Music/AdventureSlots_TempleMusic_Loop") as AudioClip;
        FreeSpinMusic.clip = Resources.Load("Audio/Music/AdventureSlots_FreeSpinMusic_Loop") as AudioClip;
        UpdateSounds();
	}

	void UpdateSounds() 
	{
		if (UserManager.Instance.User.MuteMusic) {
			FreeSpinMusic.volume = BonusMusic.volume = 0f;
		}
		else {
			FreeSpinMusic.volume = BonusMusic.volume = 1f;
		}
	}
	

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
			Vector3 newScale = new Vector3(startingScale.x*ratio/xToYRatio, startingScale.y*ratio/xToYRatio, startingScale.z);
			
			for(int i = 0; i < NonBonusBG.Length; i++)
			{
				Transform child = NonBonusBG[i].transform;
				child.transform.position = Vector3.zero;
				// Offsets scale by the same factor as sizes. At 16:9, a 4:3 offset of (3,0,0)
				// becomes (4,0,0), since 1.778 / 1.333 = 1.333.
				child.localPosition = ChildrenPos[i]*(ratio/xToYRatio);
				child.GetComponent<tk2dSprite>().scale = newScale;
			}
			
			// BonusBG gets the new scale only; its position stays as set in the scene.
			BonusBG.GetComponent<tk2dSprite>().scale = newScale;
		}
	}
	
	public void ShowFreeSpinTransition(TransitionDialog dialog)
	{
		if(FreeSpinTransition != null) {
			// FreeSpinTransition is a plain GameObject here, so showing it only activates it.
			FreeSpinTransition.gameObject.SetActive(true);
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
		BonusBG.SetActive(false);
		foreach (GameObject go in NonBonusBG) {
			go.SetActive(true);
		}

        BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(true);
        // The free-spin and bonus clips are started explicitly with Play once their objects are
        // active.
        FreeSpinMusic.Play();
        Rescale();
	}
	
    //Change to the normal background
	public void Normal()
	{
		BonusBG.SetActive(false);
		foreach (GameObject go in NonBonusBG) {
			go.SetActive(true);
		}

	    BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(false);
	}

    public void Bonus()
    {
		BonusBG.SetActive(true);
		foreach (GameObject go in NonBonusBG) {
			go.SetActive(false);
		}

        BonusMusic.gameObject.SetActive(true);
        BonusMusic.Play();
        FreeSpinMusic.gameObject.SetActive(false);
    }

    /// <summary>
    /// Silences both tracks while leaving the current backgrounds as they are.
    /// </summary>
    public void DoubleOrNothing()
    {
        BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(false);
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
	    }
	}

    public void DuckBGAudio(float time)
    {
        // Ducks to 0.3 only for waits of over 3 seconds, and only when music isn't muted. Killing
        // tweens and restarting the coroutine lets a new duck cut short an earlier fade-up or
        // pending delay.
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
        // HOTween finds MusicVolume by name, so the property's name and public setter must stay.
        HOTween.To(this, 1f, "MusicVolume", 1f);
    }
}
