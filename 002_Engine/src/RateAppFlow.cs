using System;
using Engine;
using UnityEngine;

/// <summary>
/// Asks for a store rating after a big win. It fires at most once per visit to a machine
/// (GameLogic arms it through ShouldFireOnLobbyLoad when a machine loads), only while the
/// "RateMyApp" experiment is on, and never again once the player has gone to the store. The
/// dates are kept on the user: "RateAppShown" (last prompt) and "RateAppRated".
/// </summary>
public class RateAppFlow : MonoBehaviour
{
    public GameObject Content;
    public tk2dUIItem RateButton;
    public tk2dUIItem LaterButton;
    /// <summary>
    /// The smallest win, as a multiple of the bet, that brings up the prompt.
    /// </summary>
    public float MinWinMultiplier = 10f;

    public event Action OnClose;
    /// <summary>
    /// For a credit change made by the flow. RateAppConfig holds no reward, so rating grants
    /// nothing and this is not raised.
    /// </summary>
    public event Action OnCreditUpdate;

    void Start()
    {
        RateButton.OnClick += RateButton_OnClick;
        LaterButton.OnClick += LaterButton_OnClick;
    }

    public bool ShouldFireOnLobbyLoad { get; set; }

    public bool IsOpen
    {
        get
        {
            return Content.activeSelf;
        }
    }

    /// <summary>
    /// Returns true when the prompt opened; the caller then holds the modal until OnClose.
    /// </summary>
    public bool TryFire(double winMultiplier)
    {
        User user = UserManager.Instance.User;
        if (!ShouldFireOnLobbyLoad
            || IsOpen
            || winMultiplier < MinWinMultiplier
            || UserManager.Instance.GetExperiment("RateMyApp") <= 0
            || user.GetDate("RateAppRated").HasValue)
        {
            return false;
        }

        ShouldFireOnLobbyLoad = false;
        user.SetDate("RateAppShown", DateTime.UtcNow);
        UserManager.Instance.Save(true);
        StatsManager.Instance.QuickEvent("RateApp_Shown");

        Content.SetActive(true);
        return true;
    }

    void RateButton_OnClick()
    {
        UserManager.Instance.User.SetDate("RateAppRated", DateTime.UtcNow);
        UserManager.Instance.Save(true);
        StatsManager.Instance.QuickEvent("RateApp_Rated");

        Application.OpenURL(PlatformConstants.RateAppConfig.Url);
        Close();
    }

    void LaterButton_OnClick()
    {
        StatsManager.Instance.QuickEvent("RateApp_Later");
        Close();
    }

    /// <summary>
    /// Hidden before OnClose, because UILogic's handler asks IsOpen whether a dialog still blocks.
    /// </summary>
    void Close()
    {
        Content.SetActive(false);
        if (OnClose != null) OnClose();
    }
}
