/*
 * Drives a slot background: keeps a tk2d sprite scaled to the screen's aspect ratio and switches
 * between ambient, bonus and free-spin audio as the game changes mode. Start loads the clips from
 * Resources, applies the player's mute setting and starts the ambient loop. Update calls Rescale
 * every frame, but Rescale only does work when the ratio changes. DuckBGAudio lowers the bonus and
 * free-spin volume for a while, then a coroutine and a HOTween fade bring it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GreatWallBGManager : MonoBehaviour {
    public Vector3 startingScale;
    public AudioSource SlotMusic;
    public AudioSource BonusMusic;
    public GameObject BonusTransition;
    public AudioSource FreeSpinMusic;
    public GameObject FreeSpinTransition;

    private float musicVol;

    // Use this for initialization
    void Start()
    {
        Rescale();
        BonusMusic.gameObject.SetActive(false);
        BonusMusic.clip = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_TranquilMusic_Loop") as AudioClip;
        FreeSpinMusic.clip = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_TranquilMusic_Loop") as AudioClip;
        SlotMusic.clip = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_Ambience_Loop") as AudioClip;
        UpdateSounds();
        SlotMusic.gameObject.SetActive(true);
        SlotMusic.Play();
    }

    void UpdateSounds() {
        if (UserManager.Instance.User.MuteMusic)
            SlotMusic.volume = BonusMusic.volume = FreeSpinMusic.volume = 0;
        else
            SlotMusic.volume = BonusMusic.volume = FreeSpinMusic.volume = 1;
    }

    // Update is called once per frame
    void Update()
    {
        Rescale();
    }

    /// <summary>
    /// Starts at -1, which a positive width/height ratio never equals, so the first Rescale always
    /// applies a scale.
    /// </summary>
    float curRatio = -1;
    void Rescale()
    {
        // Example: 1920x1080 gives 1.778, so x and y become startingScale times 1.778 / 1.333 =
        // 1.333; on a 4:3 screen the start scale is kept.
        float ratio = (float)Screen.width / Screen.height;
        if (ratio != curRatio)
        {
            curRatio = ratio;
            float targetRatio = 4.0f/3.0f;

            Vector3 newScale = new Vector3(
                startingScale.x * ratio / (targetRatio),
                startingScale.y * ratio / (targetRatio),
                startingScale.z);

            GetComponent<tk2dSprite>().scale = newScale;
        }
    }

    public void ShowFreeSpinTransition(TransitionDialog dialog)
    {
        if (FreeSpinTransition != null)
            FreeSpinTransition.SetActive(true);
    }

    public void ShowBonusTransition(TransitionDialog dialog)
    {
        if (BonusTransition != null)
            BonusTransition.SetActive(true);
    }

    public void HideTransition()
    {
       
        if (FreeSpinTransition != null)
            FreeSpinTransition.SetActive(false);

        if (BonusTransition != null)
            BonusTransition.SetActive(false);
    }

    public void FreeSpin()
    {
        BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(true);
        Rescale();
    }

    public void Normal()
    {
        BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(false);
    }

    public void Bonus()
    {
        BonusMusic.gameObject.SetActive(true);
        FreeSpinMusic.gameObject.SetActive(false);
    }

    public void DoubleOrNothing()
    {
        BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(false);
    }

    /// <summary>
    /// HOTween tweens this property by name; setting it changes the bonus and free-spin sources
    /// only, and SlotMusic keeps its volume.
    /// </summary>
    public float MusicVolume
    {
        get { return musicVol; }
        set
        {
            musicVol = value;
            BonusMusic.volume = value;
            FreeSpinMusic.volume = value;
        }
    }

    public void DuckBGAudio(float time)
    {
        if (time > 3 && !UserManager.Instance.User.MuteMusic)
        {
            // Stops any fade still running on this object, so a fade back to 1 from an earlier
            // duck cannot override the new 0.3.
            Holoville.HOTween.HOTween.Kill(this);
            MusicVolume = .3f;
            // Restarting the coroutine by name resets the wait, so a second duck during the first
            // extends the quiet period. Example: DuckBGAudio(5) holds 0.3 for 5 s, then fades to 1
            // over 1 s.
            StopCoroutine("UnduckBGAudio");
            StartCoroutine("UnduckBGAudio", time);
        }
    }

    public IEnumerator UnduckBGAudio(float time)
    {
        yield return new WaitForSeconds(time);
        Holoville.HOTween.HOTween.To(this, 1, "MusicVolume", 1);
    }
}
