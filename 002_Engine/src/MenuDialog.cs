/*
 * Settings menu that turns button clicks into events. The navigation buttons all go through
 * RaiseClick, which sends OnClick with a ClickAction for the listener to act on. The two mute
 * buttons flip the user's stored mute flags, raise OnSoundSettingsChanged and redraw their on and
 * off sprites through UpdateButtonStates.
 */
using System;
using UnityEngine;

public class MenuDialog : MonoBehaviour
{
    public tk2dUIItem MapButton;
    public tk2dUIItem PurchaseButton;
    public tk2dUIItem HelpButton;
    public tk2dUIItem CloseButton;
    public tk2dUIItem SupportButton;
    public tk2dUIItem MoreGamesButton;
    public tk2dUIItem MuteSound;
    public tk2dUIItem MuteMusic;

    public event EventHandler<MenuEventArgs> OnClick;

    public event Action OnSoundSettingsChanged;

    void Start()
    {
        this.MapButton.OnClick += MapButton_OnClick;
        this.PurchaseButton.OnClick += PurchaseButton_OnClick;
        this.HelpButton.OnClick += HelpButton_OnClick;
        this.CloseButton.OnClick += CloseButton_OnClick;
        this.SupportButton.OnClick += SupportButton_OnClick;
        this.MuteSound.OnClick += MuteSound_OnClick;
        this.MuteMusic.OnClick += MuteMusic_OnClick;
        UpdateButtonStates();
    }

    /// <summary>
    /// The sprites mirror the stored user flags, which is why Start calls this to show the saved
    /// settings on first display.
    /// </summary>
    void UpdateButtonStates()
    {
        if (UserManager.Instance.User.MuteMusic)
        {
            MuteMusic.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_music_off");
        }
        else
        {
            MuteMusic.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_music_on");
        }
        if (UserManager.Instance.User.MuteSound)
        {
            MuteSound.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_effects_off");
        }
        else
        {
            MuteSound.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_effects_on");
        }

    }

    void MuteMusic_OnClick()
    {
        // Only the flag on the user is toggled here; listeners of OnSoundSettingsChanged are told
        // afterwards.
        UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
        var sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        if (this.OnSoundSettingsChanged != null)
        {
            this.OnSoundSettingsChanged();
        }
        UpdateButtonStates();
    }

    void MuteSound_OnClick()
    {
        UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;
        UpdateButtonStates();
        if (this.OnSoundSettingsChanged != null)
        {
            this.OnSoundSettingsChanged();
        }
    }

    void SupportButton_OnClick()
    {
        RaiseClick(ClickAction.Support);
    }

    void MapButton_OnClick()
    {
        RaiseClick(ClickAction.Map);
    }

    void PurchaseButton_OnClick()
    {
        RaiseClick(ClickAction.Purchase);
    }

    void HelpButton_OnClick()
    {
        RaiseClick(ClickAction.Help);
    }

    void CloseButton_OnClick()
    {
        RaiseClick(ClickAction.Close);
    }

    /// <summary>
    /// When nothing is subscribed, no event is sent.
    /// </summary>
    void RaiseClick(ClickAction action)
    {
        if (OnClick != null)
        {
            OnClick(this, new MenuEventArgs() { ClickAction = action });
        }
    }
}

/// <summary>
/// Carries the pressed menu button to OnClick listeners.
/// </summary>
public class MenuEventArgs : EventArgs
{
    public ClickAction ClickAction { get; set; }
}
