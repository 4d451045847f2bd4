/*
 * Keeps a slot background sprite fitted to the screen's aspect ratio and switches which music
 * source is active for normal, bonus and free-spin play. Start plays whatever clip the SlotMusic
 * source already holds, at volume 0 or 1 depending on the mute setting. Rescale runs every frame,
 * also in the editor, but only recomputes when width/height changes. Ducking sets a lower volume,
 * waits in a coroutine, then fades back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class HimalayasBGManager : MonoBehaviour
{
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
        UpdateSounds();
        SlotMusic.gameObject.SetActive(true);
        SlotMusic.Play();
    }

    void UpdateSounds()
    {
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
    /// Cached ratio; -1 can never match a real one, so the first call always scales.
    /// </summary>
    float curRatio = -1;
    void Rescale()
    {
        // Example: 1136x640 gives 1.775, a factor of 1.775 / 1.333 ≈ 1.33 on x and y, while z
        // keeps its start value.
        float ratio = (float) Screen.width/Screen.height;
        if (ratio != curRatio)
        {
            curRatio = ratio;
            float targetRatio = 4.0f/3.0f;

            Vector3 newScale = new Vector3(
                startingScale.x*ratio/(targetRatio),
                startingScale.y*ratio/(targetRatio),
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
    /// Only values written here are kept in musicVol; UpdateSounds writes the sources directly, so
    /// the getter reads 0 until the first duck.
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
        // Waits of 3 seconds or less, and muted music, leave the volume alone.
        if (time > 3 && !UserManager.Instance.User.MuteMusic)
        {
            // Kills a pending fade first, or it would keep raising the volume over the 0.3 set
            // next.
            Holoville.HOTween.HOTween.Kill(this);
            MusicVolume = .3f;
            StopCoroutine("UnduckBGAudio");
            // The coroutine is started by name, which is what lets StopCoroutine above cancel an
            // earlier wait.
            StartCoroutine("UnduckBGAudio", time);
        }
    }

    public IEnumerator UnduckBGAudio(float time)
    {
        yield return new WaitForSeconds(time);
        Holoville.HOTween.HOTween.To(this, 1, "MusicVolume", 1);
    }
}
