/*
 * Runs a jungle slot background: the tk2d sprite is rescaled whenever the screen aspect changes,
 * and each game mode switches which music source is active and which sprite is shown. Free spins
 * also swap the shader. Start loads three looping clips from Resources, applies the mute setting
 * and plays the ambient loop. Ducking drops all three sources to 0.3 for the given time, then a
 * coroutine fades MusicVolume back to 1 with HOTween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class JungleBGManager : MonoBehaviour {
    public Vector3 startingScale;
    public AudioSource BonusMusic;
    public GameObject BonusTransition;
    public AudioSource FreeSpinMusic;
    public GameObject FreeSpinTransition;
    public AudioSource SlotMusic;
    
    private float musicVol;

    // Use this for initialization
    void Start()
    {
        Rescale();
        BonusMusic.gameObject.SetActive(false);

        // Clips are assigned before UpdateSounds and Play, so the ambient loop starts with its
        // clip and the muted or full volume already set.
        SlotMusic.clip = Resources.Load("Audio/Music/AdventureSlots_JungleAmbience_Loop") as AudioClip;
        BonusMusic.clip = Resources.Load("Audio/Music/AdventureSlots_TempleMusic_Loop") as AudioClip;
        FreeSpinMusic.clip = Resources.Load("Audio/Music/AdventureSlots_FreeSpinMusic_Loop") as AudioClip;

        UpdateSounds();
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
    void Update () {
        Rescale();
    }

    /// <summary>
    /// -1 never equals a real width/height ratio, so Rescale applies a scale on its first call.
    /// </summary>
    float curRatio = -1;
    void Rescale()
    {
        // Example: at 2048x1536 the ratio is 1.333 and the sprite keeps startingScale; at 1280x720
        // x and y grow by 1.778 / 1.333 = 1.333.
        float ratio = (float) Screen.width/Screen.height;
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
        // The ambient loop is switched off too, so only the free-spin music plays.
        SlotMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(true);

        GetComponent<tk2dSprite>().SetSprite("M1_background");
        // Shader.Find looks the shader up by name; reading renderer.material gives this renderer
        // its own material copy, so the swap affects only this background.
        GetComponent<MeshRenderer>().material.shader = Shader.Find("Custom/tk2d/NightBlendVertexColor");
        Rescale();
    }

    public void Normal()
    {
        BonusMusic.gameObject.SetActive(false);
        SlotMusic.gameObject.SetActive(true);
        FreeSpinMusic.gameObject.SetActive(false);
        
        GetComponent<tk2dSprite>().SetSprite("M1_background");
        // Restores the standard tk2d blend shader after free spins.
        GetComponent<MeshRenderer>().material.shader = Shader.Find("tk2d/BlendVertexColor");
    }

    public void Bonus()
    {
        BonusMusic.gameObject.SetActive(true);
        FreeSpinMusic.gameObject.SetActive(false);
        SlotMusic.gameObject.SetActive(false);
        
        // Only the sprite changes; the shader stays as the last FreeSpin or Normal call set it.
        GetComponent<tk2dSprite>().SetSprite("M1_bonus");
    }

    public void DoubleOrNothing()
    {
        BonusMusic.gameObject.SetActive(false);
        FreeSpinMusic.gameObject.SetActive(false);
        SlotMusic.gameObject.SetActive(false);
    }

    /// <summary>
    /// Covers all three sources, so a duck also lowers the ambient loop.
    /// </summary>
    public float MusicVolume
    {
        get { return musicVol; }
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
        // Short waits of 3 seconds or less, and muted music, are ignored.
        if (time > 3 && !UserManager.Instance.User.MuteMusic)
        {
            // Stops a fade from an earlier duck, so it cannot push the volume back up over the
            // 0.3.
            Holoville.HOTween.HOTween.Kill(this);
            MusicVolume = .3f;
            StopCoroutine("UnduckBGAudio");
            // Restarting by name resets the timer; a duck of 6 s holds 0.3 for 6 s, then fades
            // back to 1 over 1 s.
            StartCoroutine("UnduckBGAudio", time);
        }
    }

    public IEnumerator UnduckBGAudio(float time)
    {
        yield return new WaitForSeconds(time);
        Holoville.HOTween.HOTween.To(this, 1, "MusicVolume", 1);
    }
}
