/*
 * Drives a panel that rewards credits for three social actions: connecting the FB account, liking
 * the fan page and inviting friends. Open fills in the reward amounts from the user's last bundle
 * config, starts a like check with UserManager, and calls UpdateBlocks, which sets each button's
 * sprite and enabled flag through SetButtonToState. Each action handler logs a stats event, logs
 * in first when needed, and grants the login reward before doing its action. Invites run as a
 * chain: InviteChain disables the invite button, and InviteCallback re-enables it, refreshes the
 * targets and may start another round. Every credit grant shows a flyup, plays a sound and raises
 * OnCreditGrant.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBViralDialog : MonoBehaviour
{
    public tk2dUIItem LogInButton;
    public tk2dUIItem LikeButton;
    public tk2dUIItem InviteButton;
    public tk2dUIItem CloseButton;
    public tk2dClippedSprite InviteProgress;
    public tk2dTextMesh FriendRewardAmount;
    public tk2dTextMesh FriendIndividualAmount;
    public tk2dTextMesh LogInRewardAmount;
    public tk2dTextMesh LikeRewardAmount;
    public GameObject Content;

    public FlyupText FlyupTextPrefab;

    public event Action OnClose;

    public event Action OnCreditGrant;

    /// <summary>
    /// Friends still eligible for an invite, refreshed by Instance_OnFBFriendsUpdated; while it is
    /// still null, InviteChain asks UserManager for the list directly.
    /// </summary>
    List<Engine.FBFriend> InviteTargets;
	private void Start()
	{
        LogInButton.OnClick += LogInButton_OnClick;
        LikeButton.OnClick += LikeButton_OnClick;
        InviteButton.OnClick += InviteButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
        // Keeps the invite button in step whenever UserManager reports a new friend list.
        UserManager.Instance.OnFBFriendsUpdated += Instance_OnFBFriendsUpdated;
	}

    void CloseButton_OnClick()
    {
        this.Close();
    }

    

    void InviteButton_OnClick()
    {
        StatsManager.Instance.LogEvent("fbInviteButtonClick",
                                            new Dictionary<string, object>() { { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() } }, false);
        // Runs at once when already logged in, or later as the login callback; a failed login does
        // nothing, so the button keeps its state.
        Action<bool> postLogin = loginSuccess =>
        {
            if (loginSuccess)
            {
                this.GrantLoginReward();
                InviteChain();
            }
        };

        if (FB.IsLoggedIn)
        {
            postLogin(true);
        }
        else
        {
            UserManager.Instance.FBLogin(postLogin);
        }
    }

    /// <summary>
    /// As Open advertises: variant 2 of "FBInvite" pays per friend who installs, any other value
    /// per invitation. InviteCallback re-enables the button.
    /// </summary>
    void InviteChain()
    {
        InviteButton.enabled = false;
        bool perInstall = UserManager.Instance.GetExperiment("FBInvite") == 2;
        // Exactly one gift name is passed and the other is null: InviteBounty when paying per
        // invitation, InstallBounty when paying per install.
        UserManager.Instance.InviteFriends(InviteTargets ?? UserManager.Instance.GetValidInviteFriends(), perInstall ? null : "InviteBounty", perInstall ? "InstallBounty" : null, InviteCallback);
    }

    public void InviteCallback(int count, double reward)
    {
        InviteButton.enabled = true;
        // Refreshes InviteTargets before it is read below, so the decision to continue uses the
        // list left after this round.
        Instance_OnFBFriendsUpdated();
        if (count > 0)
        {
            UserManager.Instance.SetQuestResource("Invites_Sent", count, true);
        }

        // Another round starts only when this round sent at least one invite and eligible friends
        // remain; a round that sent none ends the chain.
        if (count > 0 && InviteTargets.Count > 0)
        {
            InviteChain();
        }

        // ShowInviteReward ignores amounts of zero or less, so rounds without a reward show
        // nothing.
        ShowInviteReward(reward);


    }

    void LikeButton_OnClick()
    {
        StatsManager.Instance.LogEvent("fbLikeButtonClick",
                                            new Dictionary<string, object>() { { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() } }, false);
        Action<bool> postLogin = loginSuccess =>
        {
            if (loginSuccess)
            {
                this.GrantLoginReward();
                // The login reward is granted before the fan page opens outside the app; any like
                // reward comes later from CheckLike, in Open or on resume.
                Application.OpenURL("https://www.facebook.com/" + UserManager.FAN_PAGE_ID + "?ref=app");
            }
        };

        if (FB.IsLoggedIn)
        {
            postLogin(true);
        }
        else
        {
            UserManager.Instance.FBLogin(postLogin);
        }
    }

    void GrantLoginReward()
    {
        // UserManager decides the amount; a result of zero or less means nothing was granted, so
        // there is no flyup, sound or event.
        var amount = UserManager.Instance.GrantLoginReward();
        if (amount > 0)
        {
            var flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
            flyup.SmallMode = true;
            // The flyup starts at the login button's position, shifted by -1 on z.
            flyup.Fire("+" + amount + " Credits", LogInButton.transform.position + new Vector3(0, 0, -1));
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1.0f, 0.0f, -1.0f);
            if (OnCreditGrant != null) OnCreditGrant();
        }
    }

    /// <summary>
    /// Same feedback as GrantLoginReward, anchored on the Like button; the amount comes from the
    /// CheckLike callback.
    /// </summary>
    void ShowLikeReward(double amount)
    {
        if (amount > 0)
        {
            var flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
            flyup.SmallMode = true;
            flyup.Fire("+" + amount + " Credits", LikeButton.transform.position + new Vector3(0, 0, -1));
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1.0f, 0.0f, -1.0f);
            if (OnCreditGrant != null) OnCreditGrant();
        }
    }

    void ShowInviteReward(double amount)
    {
        if (amount > 0)
        {
            var flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
            flyup.SmallMode = true;
            flyup.Fire("+" + amount + " Credits", InviteButton.transform.position + new Vector3(0, 0, -1));
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1.0f, 0.0f, -1.0f);
            if (OnCreditGrant != null) OnCreditGrant();
        }
    }

    void Instance_OnFBFriendsUpdated()
    {
        InviteTargets = UserManager.Instance.GetValidInviteFriends();
        // Invite stays available only while eligible friends exist and the InviteBountyTotal
        // resource is below 50000; otherwise it shows Done and is disabled.
        if (InviteTargets.Count > 0 && UserManager.Instance.User.GetResource("InviteBountyTotal").Count < 50000)
        {
            SetButtonToState(InviteButton, FBViralButtonState.Invite);
        }
        else
        {
            SetButtonToState(InviteButton, FBViralButtonState.Done);
        }
    }

    void LogInButton_OnClick()
    {
        StatsManager.Instance.LogEvent("fbConnectButtonClick",
                                            new Dictionary<string, object>() { { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() } }, false);

        // When already logged in, only the UpdateBlocks call below runs; otherwise the blocks
        // update once now and again when the login callback returns.
        if (!FB.IsLoggedIn)
        {
            UserManager.Instance.FBLogin(result =>
            {
                if (result)
                {
                    this.GrantLoginReward();
                }

                UpdateBlocks();
            });
        }

        UpdateBlocks();
    }

    public void Open()
    {
        if (UserManager.Instance.GetExperiment("FBInvite") == 2)
        {
            // In the per-install variant the headline shows the InstallBounty gift times 1000, so
            // a gift count of 50 displays 50000 through CreditFormat, and the line below shows the
            // per-friend amount.
            FriendRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InstallBounty").Count * 1000, decimalFormat: Util.DecimalFormat.NoDecimals);
            FriendIndividualAmount.text = "(Earn " + Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InstallBounty").Count, decimalFormat: Util.DecimalFormat.NoDecimals) + " credits per friend)";
        }
        else
        {
            FriendRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InviteBounty").Count * 1000, decimalFormat: Util.DecimalFormat.NoDecimals);
            FriendIndividualAmount.text = "(Earn " + Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("InviteBounty").Count, decimalFormat: Util.DecimalFormat.NoDecimals) + " credits per invitation)";
        }
        LikeRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("LikeReward").Count, decimalFormat: Util.DecimalFormat.NoDecimals);
        LogInRewardAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("FBLoginReward").Count, decimalFormat: Util.DecimalFormat.NoDecimals);
        // Each text mesh is committed so that its new string is shown.
        LikeRewardAmount.Commit();
        LogInRewardAmount.Commit();
        FriendRewardAmount.Commit();
        FriendIndividualAmount.Commit();
        // The like check completes through its callback, which refreshes the buttons and shows any
        // like reward; the UpdateBlocks call below sets the state straight away.
        UserManager.Instance.CheckLike((result, amount) =>
        {
            UpdateBlocks();
            ShowLikeReward(amount);
        });
        UpdateBlocks();


        Content.SetActive(true);
        StatsManager.Instance.LogEvent("fbEarnCreditsDialogView",
                                            new Dictionary<string, object>() { { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() } }, false);
    }

    public void Close()
    {
        Content.SetActive(false);
        if (OnClose != null)
        {
            OnClose();
        }
    }

    /// <summary>
    /// SetButtonToState maps each state to a sprite; LogInRequired and Done also disable the
    /// button.
    /// </summary>
    private enum FBViralButtonState
    {
        LogInRequired,
        Done,
        LogIn,
        Like,
        Invite,
    }

    /// <summary>
    /// Logged in: the login block shows Done, the like block shows Done once LikeRewardGranted
    /// reaches 1, and the friend list decides the invite block. Logged out: all three show their
    /// call to action, so every click goes through login first.
    /// </summary>
    private void UpdateBlocks()
    {
        if (FB.IsLoggedIn)
        {
            SetButtonToState(LogInButton, FBViralButtonState.Done);
            if (UserManager.Instance.User.GetResource("LikeRewardGranted").Count >= 1)
            {
                SetButtonToState(LikeButton, FBViralButtonState.Done);
            }
            else
            {
                SetButtonToState(LikeButton, FBViralButtonState.Like);
            }

            Instance_OnFBFriendsUpdated();
        }
        else
        {
            SetButtonToState(LikeButton, FBViralButtonState.Like);
            SetButtonToState(InviteButton, FBViralButtonState.Invite);
            SetButtonToState(LogInButton, FBViralButtonState.LogIn);
        }
    }

    /// <summary>
    /// On resume while the panel is visible, the like is checked again, because the fan page was
    /// opened outside the app.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (Content.activeInHierarchy && (pauseStatus == false))
        {
            UserManager.Instance.CheckLike((result, amount) =>
            {
                UpdateBlocks();
                ShowLikeReward(amount);
            });
        }
    }

    void SetButtonToState(tk2dUIItem button, FBViralButtonState state)
    {
        var sprite = button.GetComponent<tk2dSprite>();
        // The button is enabled first so each state starts clickable; only LogInRequired and Done
        // turn it off again.
        button.enabled = true;
        switch (state)
        {
            case FBViralButtonState.LogInRequired:
                sprite.SetSprite("loginfirst");
                button.enabled = false;
                break;
            case FBViralButtonState.Done:
                sprite.SetSprite("done");
                button.enabled = false;
                break;
            case FBViralButtonState.Like:
                sprite.SetSprite("like");
                break;
            case FBViralButtonState.LogIn:
                sprite.SetSprite("facebookconnect");
                break;
            case FBViralButtonState.Invite:
                sprite.SetSprite("invitefriends");
                break;
        }
    }
}
