using System;
using Engine;
using UnityEngine;

/// <summary>
/// Offers a rewarded video through AdManager. The dialog grants nothing: a watched video's
/// credits come back later through AdManager.OnCreditsRedeemed, whose listeners open the
/// RedeemedCreditsDialog.
/// </summary>
public class WatchToEarnDialog : MonoBehaviour
{
    public GameObject Content;
    public tk2dTextMesh Message;
    public tk2dUIItem WatchButton;
    public tk2dUIItem CloseButton;

    public event Action OnClose;

    string placement;

    void Start()
    {
        WatchButton.OnClick += WatchButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
    }

    /// <summary>
    /// placement names where the offer comes from ("lobby", "afterCollect", "afterBonus",
    /// "megabet") for the ad analytics. showBonusTimer is set only by the lobby's Watch button,
    /// which stands in for the Collect button while the daily bonus is locked; the message then
    /// also says when the bonus is ready, as that button's countdown does (4 h after
    /// LastCollection).
    /// </summary>
    public void Open(string placement, bool showBonusTimer = false)
    {
        this.placement = placement;

        string message = "Watch a video to earn free credits!";
        if (showBonusTimer)
        {
            TimeSpan remaining = TimeSpan.FromHours(4) - (DateTime.Now - UserManager.Instance.User.LastCollection);
            message = string.Format("Your bonus is ready in {0}:{1:00}:{2:00}.\r\n", remaining.Hours, remaining.Minutes, remaining.Seconds) + message;
        }
        Message.text = message;
        Message.Commit();

        Content.SetActive(true);
        AdManager.Instance.LogEvent("watchToEarnDialogImpression", placement);
    }

    /// <summary>
    /// When no video is ready after all, the dialog stays open and says so.
    /// </summary>
    void WatchButton_OnClick()
    {
        if (AdManager.Instance.ShowVideo(placement))
        {
            Close();
        }
        else
        {
            Message.text = "Sorry, no video is available right now.\r\nPlease try again later.";
            Message.Commit();
        }
    }

    void CloseButton_OnClick()
    {
        AdManager.Instance.LogEvent("watchToEarnDialogDeclined", placement);
        Close();
    }

    void Close()
    {
        Content.SetActive(false);
        if (OnClose != null) OnClose();
    }
}
