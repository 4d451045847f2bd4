/*
 * Runs the lobby scene. On Start it finds the shared UI and dialogs and hooks button and dialog
 * events to handlers, most of which toggle ModalBG and refresh the credit and experience displays.
 * It then starts a network coroutine that applies a per-user mod and a bundle config, and reveals
 * buttons that depend on remote or experiment state. A one-second coroutine counts down the
 * four-hour bonus cooldown on the collect or watch button, and collecting grants the bonus with
 * effects and a delayed video offer. Choosing a machine either promotes its download or writes
 * MachineName and LoadType into LoadTarget and loads the Slot scene; OnDisable removes handlers
 * from dialogs and singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using System.IO;
using Engine;

public class LobbyLogic : MonoBehaviour
{
    public LobbyLevelUI LevelUI;
    /// <summary>
    /// Map cards whose OnPlayClicked is routed to CardPlayClicked in SetupUI.
    /// </summary>
    public MapCard[] Cards;
    public tk2dUIItem CrossPromoSprite;
    public tk2dUIItem PurchaseButton;
    public tk2dUIItem EarnButton;
    public NotifJewel EarnButtonNotif;
    public tk2dUIItem InviteFriendsButton;
    public tk2dSprite EarnButtonSprite;
    public tk2dUIItem CollectButton;
    public tk2dUIItem WatchButton;
    public tk2dUIItem OffersButton;
    public tk2dTextMesh CreditsText;
    public PurchaseDialog PurchaseDialog;
    /// <summary>
    /// Dimming backdrop shown while any dialog is open. Each open path sets it active and the
    /// matching close handler hides it again.
    /// </summary>
    public GameObject ModalBG;
    public DooberEmitter CoinEmitter;
    public NetworkIssuesDialog NetworkIssuesDialog;
    public FlyupText FlyupTextPrefab;
    public tk2dSpriteCollectionData LobbySpriteData;
    public tk2dUIItem NextLobbyButton;
    public tk2dUIItem LastLobbyButton;
    public tk2dUIItem QuestButton;
    public tk2dSprite EarnDoinker;
    public AudioSource Music;
    public tk2dUIItem LeaderboardButton;
    public tk2dSpriteCollectionData BGData;
    public UserModNotif ModNotif;
    /// <summary>
    /// The LoadTarget this lobby keeps. Start destroys every other LoadTarget in the scene, and
    /// TransitionToSlot writes the chosen machine into this one.
    /// </summary>
    public LoadTarget LoadTarget;

    UILogic UI;
    FBViralDialog FBViralDialog;
    CollectBonusDialog CollectDialog;
    QuestDialog QuestDialog;
    RedeemedCreditsDialog RedeemedCreditsDialog;
    WatchToEarnDialog WatchToEarnDialog;
    /// <summary>
    /// Endless bounce sequence on the collect button once the bonus is ready. BuildCollectionTimer
    /// kills it before starting a new countdown.
    /// </summary>
    Sequence CollectionButtonLoop;
    Tweener CreditTween;

    /// <summary>
    /// Backing field for Credits. Write it through the property so the text mesh stays in sync.
    /// </summary>
    double credits;
    /// <summary>
    /// Yoyo tween from ShowEarnDoinker. It clears itself on completion and is killed in OnDisable.
    /// </summary>
    Tweener EarnDoinkerLoop;

    public event EventHandler<SlotSelectEventArgs> OnSlotSelected;
    public event EventHandler TransitionComplete;
    /// <summary>
    /// Raised after a UserMod with a message has been applied, so a listener can rebuild the lobby.
    /// </summary>
    public event System.Action ReloadLobby;

    void Start()
    {
        Debug.Log("Lobby Loaded");
        StatsManager.Instance.QuickEvent("Lobby_Started");
        // UI must exist in the scene, because several dialogs are taken from it and SetupUI
        // subscribes to its events without null checks.
        UI = (UILogic)FindObjectOfType(typeof(UILogic));
        UI.Camera.gameObject.SetActive(false);

        FBViralDialog = FindObjectOfType<FBViralDialog>();
        QuestDialog = FindObjectOfType<QuestDialog>();
        RedeemedCreditsDialog = UI.RedeemedCreditsDialog;
        WatchToEarnDialog = UI.WatchToEarnDialog;
        
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        GameStateMachine.Instance.Lobby = this;
        // Only an initial load or a lobby re-entry moves the state machine into LobbyGameState;
        // any other current state is left as it is.
        if (GameStateMachine.Instance.CurrentState is InitLoadingGameState || GameStateMachine.Instance.CurrentState is LobbyGameState)
        {
            GameStateMachine.Instance.TransitionTo(new LobbyGameState());
        }

        // SetupUI runs before the bonus reset and save so every handler is attached before
        // anything below can raise events.
        SetupUI();
        UserManager.Instance.ResetBonuses();
        UserManager.Instance.Save(true);

        // Keeps only the LoadTarget referenced by this lobby, so TransitionToSlot fills the single
        // instance left in the scene.
        UnityEngine.Object[] loadTargets = UnityEngine.Object.FindObjectsOfType(typeof(LoadTarget));
        foreach (UnityEngine.Object loadTarget in loadTargets)
        {
            if (loadTarget != LoadTarget)
            {
                Destroy(((LoadTarget)loadTarget).gameObject);
            }
        }

        CheckIncentives();
        // StartCoroutine runs DoNetworkUpdates synchronously only up to its first web request
        // yield. The button hides below therefore happen before the coroutine can reveal those
        // buttons.
        StartCoroutine(DoNetworkUpdates());
        StatsManager.Instance.ForceUpload();
        StatsManager.Instance.QuickEvent("Lobby_StartCompleted");
        UserManager.Instance.BackupSave();
        UserManager.Instance.CheckForCompletedAchievements();
        // Hidden until DoNetworkUpdates learns the TangoManager authentication and install state.
        EarnButton.gameObject.SetActive(false);
        InviteFriendsButton.gameObject.SetActive(false);

        if(UserManager.Instance.User.MuteMusic)
        {
            Music.volume = 0;
        }
        else
        {
            Music.volume = 1;
        }

        LobbyUpdateFriendData();
        OffersButton.gameObject.SetActive(false);
        LeaderboardButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// Refreshes friend data now and reschedules itself every 600 seconds through Invoke, so it
    /// repeats for as long as the component lives.
    /// </summary>
    void LobbyUpdateFriendData()
    {
        TangoManager.Instance.UpdateFriendData();
        Invoke("LobbyUpdateFriendData", 600);
    }
	// Update is called once per frame
	void Update ()
    {
        // Escape is also the key Unity reports for the Android back button, so back quits the app
        // from the lobby.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
	}

    

    /// <summary>
    /// Collects pending incentive rewards and refreshes the incentive list. If any collected reward
    /// contains a "Credits" resource, it rolls the display up to the saved credit total and plays
    /// the payout sounds. The user is saved in every case. It runs at Start and again on every
    /// resume from pause.
    /// </summary>
    public void CheckIncentives()
    {
        List<Incentive> collected = IncentiveManager.Instance.CollectRewards();
        IncentiveManager.Instance.RefreshIncentives();

        // The flag lets the inner break also end the outer loop, so scanning stops at the first
        // incentive that carries credits.
        bool found = false;
        foreach (Incentive incentive in collected)
        {
            if (incentive.Reward != null && incentive.Reward.Count > 0)
            {
                foreach (Resource r in incentive.Reward)
                {
                    if (r.Name == "Credits")
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    break;
                }
            }
        }

        if (found)
        {
            // Only the display changes here. The credits themselves were already added by
            // CollectRewards, and UpdateCredits tweens up to the saved value.
            UpdateCredits(UserManager.Instance.User.Credits);
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_PayoutSting_Long_01") as AudioClip);

            StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
        }
        
        UserManager.Instance.Save(true);

        StatsManager.Instance.QuickEvent("Incentives_Checked");
    }

    /// <summary>
    /// Runs once per lobby load in this order: per-user mod, then bundle config, then button
    /// reveals, then the ad redeem loop, cross promotion, leaderboard and ad hook. A failed request
    /// is logged and skipped, and it never stops the steps that follow.
    /// </summary>
    IEnumerator DoNetworkUpdates()
    {
        string platformFolder = "Android/";

        WWW usermodwww = new WWW(PlatformConstants.S3_BASE + "/Users/" + UserManager.Instance.User.UserID + "/UserMod.bytes");
        yield return usermodwww;

        if (string.IsNullOrEmpty(usermodwww.error))
        {
            StatsManager.Instance.QuickEvent("UserMod_Found", true);
            Stream s = new MemoryStream(usermodwww.bytes);
            UserMod userMod = new UserMod(s);
            // Only a mod that reports successful execution is logged. If it also carries a
            // message, the notice is shown over ModalBG and ReloadLobby is raised.
            if (userMod.TryExecuteMod(UserManager.Instance.User))
            {
                StatsManager.Instance.LogEvent("UserMod_Executed", new Dictionary<string, object>()
                {
                    { "Version", userMod.Version }
                }, sendImmediately: true);

                if (!string.IsNullOrEmpty(userMod.Message))
                {
                    ModNotif.Text.text = userMod.Message;
                    ModNotif.Text.Commit();
                    ModNotif.gameObject.SetActive(true);
                    ModalBG.SetActive(true);
                    if(ReloadLobby != null)
                    {
                        ReloadLobby();
                    }
                }
            }
        }
        else
        {
            Debug.Log("No UserMod found!");
        }

        WWW bundlewww = new WWW(PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Bundles.bytes");
        yield return bundlewww;

        if (string.IsNullOrEmpty(bundlewww.error))
        {
            StatsManager.Instance.QuickEvent("BundleFile_Found");
            Stream s = new MemoryStream(bundlewww.bytes);
            BundleConfig bundleConfig = new BundleConfig(s);
            // A downloaded config replaces the stored one only if it lists at least as many
            // bundles. For example, 11 downloaded against 12 stored keeps the stored config.
            if (bundleConfig.Bundles.Count >= UserManager.Instance.User.LastBundleConfig.Bundles.Count)
            {
                StatsManager.Instance.QuickEvent("BundleFile_Applied");
                UserManager.Instance.User.LastBundleConfig = bundleConfig;
            }
        }

        // Runs whether or not the download succeeded, so the asset bundle manager always works
        // from the current LastBundleConfig.
        AssetBundleManager.Instance.RefreshBundleConfig();

        StatsManager.Instance.SendExperimentStats();

        // If authenticated, both earn and invite are shown. If not installed, the earn button is
        // reskinned to an install prompt, and EarnButton_OnClick then calls InstallTango. If
        // installed but not authenticated, both buttons stay hidden.
        if (TangoManager.Instance.IsAuthenticated())
        {
            EarnButton.gameObject.SetActive(true);
            InviteFriendsButton.gameObject.SetActive(true);
            EarnDoinker.gameObject.SetActive(false);
        }
        else if(!TangoManager.Instance.IsInstalled())
        {
            EarnButton.gameObject.SetActive(true);
            EarnDoinker.gameObject.SetActive(false);
            EarnButtonSprite.SetSprite("button_installtango");
        }

        if(UserManager.Instance.GetExperiment("OfferWall") > 0)
        {
            OffersButton.gameObject.SetActive(true);
        }

        StartCoroutine(AdRedeemScan());

        // Cross promotion needs level 6 or higher and a promo returned for the "Lobby" placement.
        // The sprite stays hidden until SetupPromoImage finishes downloading the image.
        if (CrossPromoSprite != null && UserManager.Instance.User.Level.LevelNum > 5)
        {
            CrossPromotion promo = UserManager.Instance.User.LastBundleConfig.GetCrossPromotion(UserManager.Instance.User, "Lobby", Application.platform == RuntimePlatform.IPhonePlayer);
            if (promo != null)
            {
                StartCoroutine(SetupPromoImage(promo, promo.ImageURL));
                // The click handler captures this promo, so each click registers and logs the same
                // promotion and opens its LinkURL.
                CrossPromoSprite.OnClick += () =>
                {
                    UserManager.Instance.User.LastBundleConfig.RegisterCrossPromoClick(UserManager.Instance.User, promo);
                    Application.OpenURL(promo.LinkURL);
                    StatsManager.Instance.LogEvent("CrossPromoClick", new Dictionary<string, object>
                    {
                        { "promoID", promo.ID },
                        { "source", promo.Placement }
                    });
                };
            }
        }

        if (UserManager.Instance.GetExperiment("GameCenter") == 2 || UserManager.Instance.User.GetDate("GameCenterAuth").HasValue)
        {
            LeaderboardManager.Instance.Init();
        }

        if (LeaderboardManager.Instance.CheckLeaderboardExists())
        {
            LeaderboardButton.gameObject.SetActive(true);
        }

        // LoadedLobbyOnce lives on the AdManager singleton, so it outlasts lobby reloads. The
        // first lobby of a session fires "session_start" and each later one fires
        // "return_to_lobby".
        if (AdManager.Instance.LoadedLobbyOnce)
        {
            AdManager.Instance.TriggerAdHook("return_to_lobby");
        }
        else
        {
            AdManager.Instance.TriggerAdHook("session_start");
            AdManager.Instance.LoadedLobbyOnce = true;
        }
    }

    /// <summary>
    /// Downloads the promo image and wraps the whole texture in a one-sprite collection named
    /// "Image", with the anchor at its centre. The sprite is shown, and the first view registered
    /// and logged, only on success; on error only a log line is written.
    /// </summary>
    public IEnumerator SetupPromoImage(CrossPromotion promo, string image)
    {
        Debug.Log("Attempting load of: " + image);
        WWW imageDownload = new WWW(image);
        yield return imageDownload;

        if (string.IsNullOrEmpty(imageDownload.error))
        {
            Debug.Log("Image loaded");
            Texture2D texture = imageDownload.texture;
            float side = Mathf.Min(texture.width, texture.height);
            float halfSide = side / 2f;
            tk2dSpriteCollectionData promoSpriteData = tk2dSpriteCollectionData.CreateFromTexture(texture, tk2dSpriteCollectionSize.Default(), new string[] { "Image" }, new Rect[] { new Rect(0, 0, texture.width, texture.height) }, new Vector2[] { new Vector2(texture.width / 2f, texture.height / 2f) });
            CrossPromoSprite.GetComponent<tk2dSprite>().SetSprite(promoSpriteData, "Image");
            CrossPromoSprite.gameObject.SetActive(true);
            UserManager.Instance.User.LastBundleConfig.RegisterCrossPromoFirstView(UserManager.Instance.User, promo);
            StatsManager.Instance.LogEvent("CrossPromoView", new Dictionary<string, object>
            {
                { "promoID", promo.ID },
                { "source", promo.Placement }
            });
        }
        else
        {
            Debug.Log("Error loading profile image: " + image);
        }
    }

    /// <summary>
    /// Wires the lobby to its cards, buttons, dialogs and singletons. It also sets the starting
    /// credit and experience values without animation and starts the collection countdown.
    /// </summary>
    void SetupUI()
    {
        foreach (MapCard card in Cards)
        {
            card.OnPlayClicked += CardPlayClicked;
        }

        this.NetworkIssuesDialog.OnClose += NetworkIssuesDialog_OnClose;
        this.PurchaseButton.OnClick += PurchaseButton_OnClick;
        this.CollectButton.OnClick += CollectButton_OnClick;
        this.WatchButton.OnClick += WatchButton_OnClick;
        this.EarnButton.OnClick += EarnButton_OnClick;
        this.InviteFriendsButton.OnClick += InviteFriendsButton_OnClick;

        this.FBViralDialog.OnClose += FBViralDialog_OnClose;
        this.FBViralDialog.OnCreditGrant += FBViralDialog_OnCreditGrant;

        // Assigned directly rather than through UpdateCredits, so the lobby opens showing the
        // saved total with no roll-up.
        this.Credits = UserManager.Instance.User.Credits;
        this.LevelUI.Exp = UserManager.Instance.User.Exp;
        StartCoroutine(BuildCollectionTimer());

        // The serialized PurchaseDialog field is replaced by whatever instance is found in the
        // scene, and the purchase hooks are attached only when one exists.
        this.PurchaseDialog = (PurchaseDialog)FindObjectOfType(typeof(PurchaseDialog));
        if (this.PurchaseDialog != null)
        {
            this.PurchaseDialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
            this.PurchaseDialog.OnClose += PurchaseDialog_OnClose;
            // Leftover purchase items are consumed once the completion handler is attached, so any
            // credits they grant reach the display through PurchaseDialog_OnPurchaseComplete.
            this.PurchaseDialog.ConsumeLeftoverItems();
        }

        CollectDialog = (CollectBonusDialog)FindObjectOfType(typeof(CollectBonusDialog));
        CollectDialog.OnClose += CollectDialog_OnClose;
        CollectDialog.OnCollect += CollectDialog_OnCollect;

        if (NextLobbyButton != null)
        {
            NextLobbyButton.OnClick += NextLobbyButton_OnClick;
        }

        if (LastLobbyButton != null)
        {
            LastLobbyButton.OnClick += LastLobbyButton_OnClick;
        }

        UI.OnRewardRedeemed += UI_OnRewardRedeemed;
        UI.OnQuestCompleteDialogOpen += UI_OnQuestCompleteDialogOpen;
        UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;

        QuestButton.OnClick += QuestButton_OnClick;
        QuestDialog.OnClose += QuestDialog_OnClose;

        RedeemedCreditsDialog.OnClose += RedeemedCreditsDialog_OnClose;

        WatchToEarnDialog.OnClose += WatchToEarnDialog_OnClose;

        LeaderboardButton.OnClick += LeaderboardButton_OnClick;

        AdManager.Instance.OnCreditsRedeemed += Ads_OnCreditsRedeemed;
        AdManager.Instance.OnSaleClicked += Ads_OnSaleClicked;

        OffersButton.OnClick += OffersButton_OnClick;

        // Placed after the UI subscriptions above, so any UI events it leads to reach this lobby's
        // handlers.
        UserManager.Instance.CheckForCompleteQuests();
    }

    void LeaderboardButton_OnClick()
    {
        LeaderboardManager.Instance.ShowLeaderboard(PlatformConstants.HIGHEST_WIN_LEADERBOARD_NAME);
    }

    /// <summary>
    /// Opens the purchase dialog in "Sale" mode and starts the purchase of the clicked item at
    /// once, without a second tap.
    /// </summary>
    void Ads_OnSaleClicked(string id)
    {
        PurchaseDialog.Open("Sale", true);
        PurchaseDialog.Purchase(id);
    }

    void InviteFriendsButton_OnClick()
    {
        TangoManager.Instance.InvokeInvite();
    }

    void CollectDialog_OnClose()
    {
        ModalBG.SetActive(false);
    }

    void WatchToEarnDialog_OnClose()
    {
        ModalBG.SetActive(false);
    }

    void RedeemedCreditsDialog_OnClose()
    {
        ModalBG.SetActive(false);
        UpdateCredits(UserManager.Instance.User.Credits);
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
    }

    void WatchButton_OnClick()
    {
        WatchToEarnDialog.Open("lobby", true);
        ModalBG.gameObject.SetActive(true);
    }

    void OffersButton_OnClick()
    {
        AdManager.Instance.ShowOfferWall();
        // Besides showing the offer wall, this fires the earn button's notification jewel.
        EarnButtonNotif.Trigger();
    }

    /// <summary>
    /// Shows ModalBG before opening the dialog. Its close handler hides ModalBG and rolls the
    /// display up to the new total.
    /// </summary>
    void Ads_OnCreditsRedeemed(float amount)
    {
        ModalBG.gameObject.SetActive(true);
        RedeemedCreditsDialog.Open(amount);
    }

    void UI_OnDialogBlockComplete()
    {
        ModalBG.SetActive(false);        
    }

    void UI_OnQuestCompleteDialogOpen()
    {
        ModalBG.SetActive(true);
    }

    void FBViralDialog_OnCreditGrant()
    {
        UpdateCredits(UserManager.Instance.User.Credits);
    }

    void QuestDialog_OnClose()
    {
        ModalBG.SetActive(false);
        UserManager.Instance.CheckForCompletedAchievements();
    }

    void QuestButton_OnClick()
    {
        ModalBG.SetActive(true);
        QuestDialog.Open();
    }

    void FBViralDialog_OnClose()
    {
        ModalBG.SetActive(false);
    }

    /// <summary>
    /// If TangoManager reports the app is not installed, the click starts an install. Otherwise it
    /// sends a gift invite and logs the friend counts returned through out parameters.
    /// </summary>
    void EarnButton_OnClick()
    {
        if(!TangoManager.Instance.IsInstalled())
        {
            TangoManager.Instance.InstallTango();
        }
        else
        {
            TangoManager.Instance.InvokeGift("TangoGift");

            //TANGO STATS HOOKS
            string currentApp, currentNonApp, total;
            TangoManager.Instance.GetStatFriendCount(out currentApp, out currentNonApp, out total);

            StatsManager.Instance.TangoLogEvent("tangoLobbyGiftButtonClick", new Dictionary<string, object>
            {
                { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() },
                { "userID", UserManager.Instance.User.UserID },
                { "currentAppFriends", currentApp },
                { "currentNonAppFriends", currentNonApp },
                { "currentTangoFriends", total }
            });
        }
    }

    void UI_OnRewardRedeemed(string msg)
    {
        UpdateCredits(UserManager.Instance.User.Credits);
        UpdateExp(UserManager.Instance.User.Exp);
    }

    void LastLobbyButton_OnClick()
    {
        // Changes the lobby index on the user and reloads the LobbyLoader scene, which builds the
        // lobby for that index.
        UserManager.Instance.User.CurrentLobby--;
        Application.LoadLevel("LobbyLoader");
    }

    void NextLobbyButton_OnClick()
    {
        UserManager.Instance.User.CurrentLobby++;
        Application.LoadLevel("LobbyLoader");
    }

    private void NetworkIssuesDialog_OnClose()
    {
        this.NetworkIssuesDialog.gameObject.SetActive(false);
        ModalBG.SetActive(false);
    }

    /// <summary>
    /// Counts down the four-hour cooldown since LastCollection, updating once per second. While an
    /// ad is ready and the user qualifies for watch-to-earn, the watch button shows the time;
    /// otherwise the collect button does. When time runs out it shows the collect button with a
    /// looping bounce. It is restarted after each collection.
    /// </summary>
    IEnumerator BuildCollectionTimer()
    {
        CollectButton.GetComponentInChildren<tk2dSprite>().SetSprite("button_bonus_disabled");

        // Killing the relative bounce midway can leave the button up to 15 units off, so the
        // button is put back at a fixed position and scale.
        if (CollectionButtonLoop != null)
        {
            CollectionButtonLoop.Kill();
            CollectionButtonLoop = null;
            CollectButton.transform.localScale = Vector3.one;
            CollectButton.transform.localPosition = new Vector3(5.443512f, -6.63501f, 0);
        }

        while (DateTime.Now - UserManager.Instance.User.LastCollection < TimeSpan.FromHours(4))
        {
            // Example: collected 1 h 23 m 05 s ago leaves 2 h 36 m 55 s, shown as "2:36:55". Hours
            // never exceeds 3 here because the loop only runs while less than four hours have
            // passed.
            TimeSpan remaining = TimeSpan.FromHours(4) - (DateTime.Now - UserManager.Instance.User.LastCollection);

            bool ShowWatchButton = AdManager.Instance.EligableForWatchToEarn() && AdManager.Instance.HasFullScreenAdReady;

            if (ShowWatchButton)
            {
                WatchButton.gameObject.SetActive(true);
                CollectButton.gameObject.SetActive(false);
                WatchButton.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                WatchButton.GetComponentInChildren<tk2dTextMesh>().Commit();
            }
            else
            {
                WatchButton.gameObject.SetActive(false);
                CollectButton.gameObject.SetActive(true);
                CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();
            }
            yield return new WaitForSeconds(1);
        }

        WatchButton.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(true);

        // The cycle is a relative rise of 15 over 0.3 s, a drop of 15 over 0.5 s with bounce, then
        // a 1 s pause. That is 1.8 s per cycle, repeating without end (-1 loops) until killed.
        CollectionButtonLoop = new Sequence(new SequenceParms().Loops(-1));
        CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 15, 0), true).Ease(EaseType.EaseOutQuad)));
        CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, -15, 0), true).Ease(EaseType.EaseOutBounce)));
        CollectionButtonLoop.AppendInterval(1);
        CollectionButtonLoop.Play();

        CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
        CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();
        CollectButton.GetComponentInChildren<tk2dSprite>().SetSprite("button_bonus_collect");

        yield return null;
    }

    /// <summary>
    /// Detaches the handlers from the dialogs, the UI and the AdManager singleton, which can
    /// outlive this lobby, so their events do not reach a disabled lobby. It also stops the doinker
    /// tween.
    /// </summary>
    void OnDisable()
    {
        this.PurchaseDialog.OnPurchaseComplete -= PurchaseDialog_OnPurchaseComplete;
        this.PurchaseDialog.OnClose -= PurchaseDialog_OnClose;

        this.FBViralDialog.OnClose -= FBViralDialog_OnClose;
        this.FBViralDialog.OnCreditGrant -= FBViralDialog_OnCreditGrant;

        QuestDialog.OnClose -= QuestDialog_OnClose;

        UI.OnQuestCompleteDialogOpen -= UI_OnQuestCompleteDialogOpen;
        UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete;

        CollectDialog.OnClose -= CollectDialog_OnClose;
        CollectDialog.OnCollect -= CollectDialog_OnCollect;

        RedeemedCreditsDialog.OnClose -= RedeemedCreditsDialog_OnClose;

        WatchToEarnDialog.OnClose -= WatchToEarnDialog_OnClose;

        UI.OnRewardRedeemed -= UI_OnRewardRedeemed;

        AdManager.Instance.OnCreditsRedeemed -= Ads_OnCreditsRedeemed;
        AdManager.Instance.OnSaleClicked -= Ads_OnSaleClicked;

        RedeemedCreditsDialog.OnClose -= RedeemedCreditsDialog_OnClose;

        if (EarnDoinkerLoop != null)
        {
            EarnDoinkerLoop.Kill();
            EarnDoinkerLoop = null;
        }
    }

    void PurchaseDialog_OnClose(object sender, EventArgs e)
    {
        this.ModalBG.SetActive(false);
    }

    void PurchaseDialog_OnPurchaseComplete(object sender, EventArgs e)
    {
        UpdateCredits(UserManager.Instance.User.Credits);
    }

    /// <summary>
    /// Rechecks the cooldown because it is reached both from the dialog and directly from
    /// CollectButton_OnClick. The user is saved right after CollectBonus. Then the credit display
    /// is refreshed after 1 s and the countdown restarts; everything below runs only when
    /// CollectBonus returns a resource.
    /// </summary>
    void CollectDialog_OnCollect()
    {
        if (DateTime.Now - UserManager.Instance.User.LastCollection > TimeSpan.FromHours(4))
        {
            Resource collectBonus = UserManager.Instance.User.CollectBonus();
            UserManager.Instance.Save(true);
            // The coroutine reads User.Credits again after its 1 s wait, so the display also
            // includes the friend bonus added a few lines below.
            StartCoroutine(DelayedCreditUpdate(UserManager.Instance.User.Credits));
            StartCoroutine(BuildCollectionTimer());

            if (collectBonus != null)
            {
                double friendBonus = TangoManager.Instance.GetFriendBonus();
                
                // The friend bonus is added to the user's credits and to the bonus total, so the
                // flyup, stats and low-balance check use the combined amount. For example, 500
                // plus a friend bonus of 50 shows "+550 Credits".
                UserManager.Instance.User.UpdateResource(new Resource(){ Name = "Credits", Count = friendBonus});
                collectBonus.Count += friendBonus;

                SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
                UserManager.Instance.User.Stats.TrackInflow("dailyBonus", collectBonus.Count);

                StatsManager.Instance.LogEvent("collectDailyBonus", new Dictionary<string, object>
                    {
                        { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() },
                        { "tangoEnabled", TangoManager.Instance.IsAuthenticated().ToString()}
                    }, sendImmediately: true, currencyAmount: collectBonus.Count);

                CoinEmitter.Emit(60, 3, Rect.MinMaxRect(-50, 100, 50, 40));

                FlyupText givenBonus = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
                givenBonus.Fire("+" + collectBonus.Count + " Credits", new Vector3(240.0954f, -164.8704f, 412f));

                // Compares credits minus the combined bonus with LowBalanceThreshold0, and grants
                // win points when that figure is below the threshold. For example, 600 credits
                // after a 550 bonus gives 50.
                if (UserManager.Instance.User.Credits - collectBonus.Count < UserManager.Instance.User.Level.LowBalanceThreshold0)
                {
                    UserManager.Instance.User.GrantWinPoints(UserManager.Instance.User.Level.WinPointsOnCollect);
                }

                IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();

                UserManager.Instance.SetQuestResource("Daily_Bonus_Collected", 1, true);

                // Offers a watch-to-earn video 3 s after collecting, if one is ready and the user
                // qualifies.
                Invoke("PostCollectionVideo", 3); 
            }
        }
    }

    /// <summary>
    /// Does nothing until more than four hours have passed. Authenticated users confirm through the
    /// collect dialog; all others collect at once.
    /// </summary>
    void CollectButton_OnClick()
    {
        if (DateTime.Now - UserManager.Instance.User.LastCollection > TimeSpan.FromHours(4))
        {
            if (TangoManager.Instance.IsAuthenticated())
            {
                CollectDialog.Open();
                ModalBG.SetActive(true);
            }
            else
            {
                CollectDialog_OnCollect();
            }
        }
    }

    public void PostCollectionVideo()
    {
        if (AdManager.Instance.EligableForWatchToEarn() && AdManager.Instance.HasFullScreenAdReady)
        {
            WatchToEarnDialog.Open("afterCollect", false);
            ModalBG.SetActive(true);
        }
    }

    IEnumerator DelayedCreditUpdate(double Credits)
    {
        yield return new WaitForSeconds(1);
        UpdateCredits(UserManager.Instance.User.Credits);
    }

    void PurchaseButton_OnClick()
    {
        this.PurchaseDialog.Open("lobby", false);
        ModalBG.SetActive(true);
    }

    /// <summary>
    /// Local machines load straight away. A remote machine loads only if its bundle is already
    /// loaded; otherwise its download is promoted and the card shows progress. A previous promoted
    /// download failure shows the network dialog once and clears the flag, so the next tap tries
    /// again.
    /// </summary>
    void CardPlayClicked(object sender, MachineClickedEvent e)
    {
        Debug.Log(e.MachineName + " " + e.LoadType);
        if (e.LoadType == "Remote")
        {
            if(AssetBundleManager.Instance.PromotedDownloadFailure)
            {
                this.NetworkIssuesDialog.gameObject.SetActive(true);
                ModalBG.SetActive(true);

                AssetBundleManager.Instance.PromotedDownloadFailure = false;
                (sender as MapCard).ClearDownloadBar();
            }
            else
            {
                if(AssetBundleManager.Instance.IsMachineLoaded(e.MachineName))
                {
                    TransitionToSlot(e.MachineName, e.LoadType);
                }
                else
                {
                    AssetBundleManager.Instance.PromoteDownload(e.MachineName);
                    StartCoroutine((sender as MapCard).AwaitDownload());
                }
            }
        }
        else
        {
            TransitionToSlot(e.MachineName, e.LoadType);
        }
    }

    /// <summary>
    /// Logs the choice, fills the kept LoadTarget with the machine name and load type, then loads
    /// the "Slot" scene.
    /// </summary>
    public void TransitionToSlot(string name, string type)
    {
        StatsManager.Instance.LogEvent("selectMachine", new Dictionary<string, object>
        {
            { "machine", name }
        });

        Debug.Log("TRANSITIONING TO " + name);
        LoadTarget.MachineName = name;
        LoadTarget.LoadType = type;
        Application.LoadLevel("Slot");
    }

    public void UpdateExp(double value, bool instant = false)
    {
        this.LevelUI.Exp = value;
    }

    /// <summary>
    /// A drop, or an instant call, is applied at once. A rise is tweened over 5 s through the
    /// Credits property, so the text counts up. For example, 100 to 250 climbs for five seconds.
    /// </summary>
    public void UpdateCredits(double value, bool instant = false)
    {
        if(value < Credits || instant)
        {
            Credits = value;
        }
        else
        {
            // HOTween finds the property by the string "Credits" and writes it each step, so
            // renaming the property stops this tween from updating it.
            CreditTween = HOTween.To(this, 5, new TweenParms().Prop("Credits", new PlugDouble(value)));
        }
    }

    public double Credits
    {
        get { return credits; }
        set 
        { 
            credits = value;
            // Example: 1234567.5 shows as "1,234,567.50" and 0 shows as "0.00".
            CreditsText.text = string.Format("{0:#,###0.00}", credits);
            CreditsText.Commit();
        }
    }

    void OnApplicationQuit()
    {
        Debug.Log("Lobby Session End Quit");
        StatsManager.Instance.SessionEnd();
    }

    /// <summary>
    /// Pausing ends the stats session. Resuming clears the notification id, collects incentives
    /// earned in the background, starts a new session and runs the link check.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            Debug.Log("Lobby Session End Pause");
            StatsManager.Instance.SessionEnd();
        }
        else
        {
            Debug.Log("Lobby Session Start Pause");
            ELANManager.ClearNotifID();
            CheckIncentives();
            StatsManager.Instance.SessionStart();
            UserManager.Instance.LinkCheck();
        }
    }

    /// <summary>
    /// Counts each showing in the "EarnDoinkerShown" resource. The doinker then swings between two
    /// x positions in 8 yoyo loops of 0.5 s, four round trips over 4 s, and hides when the tween
    /// completes.
    /// </summary>
    void ShowEarnDoinker()
    {
        UserManager.Instance.User.GetResource("EarnDoinkerShown").Count++;

        EarnDoinker.gameObject.SetActive(true);
        EarnDoinker.transform.localPosition = new Vector3(-64.11111f, -12.87804f, 0);

        EarnDoinkerLoop = HOTween.To(EarnDoinker.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-102, -12.87804f, 0)).Loops(8).OnComplete(() =>
            {
                EarnDoinker.gameObject.SetActive(false);
                EarnDoinkerLoop = null;
            }));

        EarnDoinkerLoop.loopType = LoopType.Yoyo;
    }

    /// <summary>
    /// Asks AdManager to redeem points every 30 s, for as long as this component's coroutines keep
    /// running.
    /// </summary>
    IEnumerator AdRedeemScan()
    {
        while(true)
        {
            AdManager.Instance.RedeemPoints();

            yield return new WaitForSeconds(30);
        }       
    }
}
