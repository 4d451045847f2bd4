/*
 * Drives the slot machine's on-screen interface. It turns button presses into events for the game
 * code, and turns game results into animated credit, bet, win and board displays. Start wires the
 * child dialogs' and the user manager's events to private handlers. Those handlers open dialogs,
 * refresh displays from UserManager.Instance.User and pass results on through this class's own
 * events. Most handlers set the shared Modal property, which shows or hides a backdrop as dialogs
 * open and close. Completed quests wait in a queue so that only one completion dialog is open at a
 * time, and the count-up and pulse animations run as HOTween tweens held in fields so a newer
 * update can stop or finish an older one.
 */
using UnityEngine;
using System.Collections;
using Engine;
using System.Collections.Generic;
using System;
using System.IO;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class UILogic : MonoBehaviour
{
    /// <summary>
    /// Objects switched on and off together by ActivateUI and DeactivateUI.
    /// </summary>
    public GameObject[] SlotUI;
    public GameObject ModalBG;
    public tk2dUIItem QuestButton;
    public tk2dUIItem MoreGamesButton;
    public tk2dUIItem DoubleOrNothingButton;
    public tk2dUIItem WatchToEarnButton;
    public tk2dTextMesh CreditDisplay;
    public tk2dTextMesh BetDisplay;
    public tk2dTextMesh WinDisplay;
    public tk2dTextMesh NotifDisplay;
    public tk2dTextMesh LargeNotifDisplay;
    public tk2dTextMesh BoardWinDisplay;
    public GameObject TransitionDialog;
    public LevelUpDialog LevelUpDialog;
    public GameObject FreeSpinSummaryDialog;
    public MenuDialog MenuDialog;
    public OutOfCreditsDialog OutOfCreditsDialog;
    public BigWin BigWin;
    public GameObject BetReminderDialog;
    public tk2dTextMesh BetReminderAmount;
    public HelpDialog HelpDialog;
    public PurchaseDialog PurchaseDialog;
    public RateAppFlow RateAppFlow;
    public QuestDialog QuestDialog;
    public QuestCompleteDialog QuestCompleteDialog;
    public GiftDialog GiftDialog;
    public WatchToEarnDialog WatchToEarnDialog;
    public RedeemedCreditsDialog RedeemedCreditsDialog;
    public LevelUI LevelUI;

    public DooberEmitter SpinDooberEmitter;

    public tk2dSprite SpinButtonArt;
    public tk2dTextMesh SpinButtonText;

    public Camera FlipCamera;
    public Camera Camera;

    /// <summary>
    /// Every event below is raised only after a null check, so an event with no subscriber is
    /// simply skipped.
    /// </summary>
    public event Action OnShakeScreen;
    public event Action OnDisplayingHelp;
    public event Action<float> OnMusicPlayed;
    public event Action OnDoubleOrNothing;
    public event Action OnDialogBlockComplete;
    public event Action OnQuestCompleteDialogOpen;
    public event Action<string> OnRewardRedeemed;
    public event Action OnUIMenuClicked;
    public event Action OnUIQuestsClicked;
    public event Action OnUISpin_Down;
    public event Action OnUISpin_Up;
    public event Action OnUISpin;
    public event Action OnUIAddBet;
    public event Action OnUISubBet;
    public event Action OnUITransitionConfirm;
    public event EventHandler OnGotoLobby;
    public event Action OnSoundSettingsChanged;
    public event Action OnLevelUpDialogClosed;
    public event Action<string, string> OnJumpToMachine;

    /// <summary>
    /// Quests waiting for the completion dialog, oldest first; index 0 is the next one shown. It is
    /// created in Start, so it is null until Start has run.
    /// </summary>
    public List<Achievement> QuestCompletionDialogQueue;

    /// <summary>
    /// CreditTween and BoardWinCountTween animate this object's Credits and BoardWin properties by
    /// name, so renaming those properties breaks the tweens without any compile error.
    /// </summary>
    Tweener CreditTween;
    Tweener BoardWinCountTween;
    
    /// <summary>
    /// WinTween pulses the win display's scale. BoardWinTween runs the board display from its
    /// appearance to its hand-off into the win total.
    /// </summary>
    Sequence WinTween;
    Sequence BoardWinTween;
    Sequence BigWinTween;

    /// <summary>
    /// Backing values for Credits, BoardWin and Win; write them through the properties so the text
    /// meshes are refreshed.
    /// </summary>
    double credits;
    double boardWin;
    double win;
    ModalMode modal;
    
    void Start()
    {
        FlipCamera.transparencySortMode = TransparencySortMode.Orthographic;
        FlipCamera.gameObject.SetActive (false);

        MenuDialog.OnClick += MenuDialog_OnClick;
        MenuDialog.OnSoundSettingsChanged += MenuDialog_OnSoundSettingsChanged;

        LevelUpDialog.OnComplete += LevelUpDialog_OnComplete;
        LevelUpDialog.OnGotoNewMachine += LevelUpDialog_OnGotoNewMachine;

        OutOfCreditsDialog.OnClose += OutOfCreditsDialog_OnClose;
        OutOfCreditsDialog.OnBuy += OutOfCreditsDialog_OnBuy;

        PurchaseDialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
        PurchaseDialog.OnClose += PurchaseDialog_OnClose;

        BigWin.OnShakeScreen += BigWinShake;
        BigWin.OnMusicPlayed += BigWin_OnMusicPlayed;

        RateAppFlow.OnClose += RateAppFlow_OnClose;
        RateAppFlow.OnCreditUpdate += RateAppFlow_OnCreditUpdate;

        // The queue must exist before the QuestComplete subscription below can deliver a quest
        // into it.
        QuestCompletionDialogQueue = new List<Achievement>();
        QuestDialog.OnClose += QuestDialog_OnClose;
        QuestCompleteDialog.OnClose += QuestCompleteDialog_OnClose;
        QuestCompleteDialog.OnReward += QuestCompleteDialog_OnReward;

        DoubleOrNothingButton.OnClick += DoubleOrNothingButton_OnClick;
        QuestButton.OnClick += UIQuests;

        UserManager.Instance.QuestComplete += Instance_QuestComplete;
        UserManager.Instance.OnRewardLink += Instance_OnRewardLink;

        UserManager.Instance.OnGiftLink += Instance_OnGiftLink;
        UserManager.Instance.OnGiftLinkFailed += Instance_OnGiftLinkFailed;

        WatchToEarnButton.OnClick += WatchToEarnButton_OnClick;
        RedeemedCreditsDialog.OnClose += RedeemedCreditsDialog_OnClose;
        
        WatchToEarnDialog.OnClose += WatchToEarnDialog_OnClose;
        GiftDialog.OnClose += GiftDialog_OnClose;
        
        // Blocked hides the backdrop just as Off does; the handlers later move Modal between Off
        // and Dialog.
        Modal = ModalMode.Blocked;

        QuestDialog.Init ();
    }

    void WatchToEarnDialog_OnClose ()
    {
        Modal = ModalMode.Off;
    }

    void RedeemedCreditsDialog_OnClose ()
    {
        // The user's credits have already changed; this rolls the display up to the new total and
        // plays the roll-up sound.
        UpdateCredits(UserManager.Instance.User.Credits);
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
        Modal = ModalMode.Off;
    }

    private void WatchToEarnButton_OnClick ()
    {
        // The modal comes up before the dialog opens, and the button is hidden while the dialog is
        // in use.
        Modal = ModalMode.Dialog;
        WatchToEarnDialog.Open("megabet");
        ToggleWatchToEarn(false);
    }

    void DoubleOrNothingButton_OnClick ()
    {
        if (OnDoubleOrNothing != null) {
            OnDoubleOrNothing();
        }
    }

    public void ToggleDoubleOrNothing (bool visible)
    {
        DoubleOrNothingButton.gameObject.SetActive (visible);
    }

    public void ToggleWatchToEarn (bool visible)
    {
        // The button is changed only when a full-screen ad is ready. Otherwise both showing and
        // hiding are ignored, and the button keeps its current state.
        if (AdManager.Instance.HasFullScreenAdReady) {
            WatchToEarnButton.gameObject.SetActive (visible);
        }
    }

    void QuestCompleteDialog_OnReward ()
    {
        // Credits and experience are re-read from the user, and the listeners are then told with a
        // null message.
        UpdateCredits (UserManager.Instance.User.Credits);
        UpdateExp (UserManager.Instance.User.Exp);

        if (OnRewardRedeemed != null) {
            OnRewardRedeemed(null);
        }
    }

    void QuestCompleteDialog_OnClose ()
    {
        Debug.Log ("Quest complete close");
        // Opens the next queued quest if there is one. Only when the queue is empty does the modal
        // end and the block-complete event fire, so listeners hear it once per run of dialogs.
        if (!PumpQuestCompletionDialogQueue ()) {
            Modal = ModalMode.Off;

            if (OnDialogBlockComplete != null) {
                OnDialogBlockComplete();
            }
        }
    }
    
    public bool HasDialogBlock ()
    {
        // True while a quest dialog is open or waiting, or while the rate flow is open.
        // RateAppFlow_OnClose uses this to decide whether the block is finished.
        if (QuestCompletionDialogQueue.Count > 0 || QuestCompleteDialog.IsOpen || RateAppFlow.IsOpen) {
            return true;
        }

        return false;
    }

    void Instance_QuestComplete (Achievement quest)
    {
        Debug.Log ("QUEsT COMPLETE");

        // A quest reported twice while still queued is kept once. A quest that has already been
        // removed and shown can be queued again.
        if (!QuestCompletionDialogQueue.Contains(quest)) {
            QuestCompletionDialogQueue.Add (quest);
        }

        PumpQuestCompletionDialogQueue ();
    }

    public bool PumpQuestCompletionDialogQueue ()
    {
        // Does nothing while a completion dialog is open; QuestCompleteDialog_OnClose calls back
        // here to open the next one. Example: three quests arriving together open the first now,
        // then one more on each close.
        if (!QuestCompleteDialog.IsOpen && QuestCompletionDialogQueue.Count > 0) {
            Debug.Log ("Quest complete open");
            Modal = ModalMode.Dialog;

            QuestCompleteDialog.Open (QuestCompletionDialogQueue [0]);
            // The head is removed after Open receives it, so the queue holds only quests not yet
            // shown.
            QuestCompletionDialogQueue.RemoveAt (0);

            if (OnQuestCompleteDialogOpen != null) {
                OnQuestCompleteDialogOpen ();
            }

            return true;
        }
        return false;
    }

    public void AdjustForAspectRatio (bool tablet)
    {
        // The tablet layout places both buttons side by side at the same height; the other layout
        // stacks them in one column at the same x.
        if (tablet) {
            QuestButton.transform.localPosition = new Vector3 (136.8281f, -12.2243f, 0);
            MoreGamesButton.transform.localPosition = new Vector3 (254.9583f, -12.2243f, 0);
        } else {
            QuestButton.transform.localPosition = new Vector3 (20.39435f, -84.22122f, 0);
            MoreGamesButton.transform.localPosition = new Vector3 (20.39435f, -144.3485f, 0);
        }
    }

    void QuestDialog_OnClose ()
    {
        Modal = ModalMode.Off;
        UserManager.Instance.CheckForCompletedAchievements ();
    }
    
    void Instance_OnRewardLink (string rewardID)
    {
        // The download runs as a coroutine on this MonoBehaviour, so it ends if this object is
        // destroyed.
        StartCoroutine (RedeemReward (rewardID));
    }

    void Instance_OnGiftLink (TangoFriend friend, string giftType)
    {
        Modal = ModalMode.Dialog;

        // The callback given to the dialog plays the roll-up sound, refreshes credits and reports
        // a fixed message. Closing is handled separately by GiftDialog_OnClose.
        GiftDialog.OpenWithGift (friend, giftType, delegate() {
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
            UpdateCredits(UserManager.Instance.User.Credits);
            
            if (OnRewardRedeemed != null) {
                OnRewardRedeemed ("Gift Redeemd");
            }
        });
    }

    void Instance_OnGiftLinkFailed (TangoGiftStatus status)
    {
        Modal = ModalMode.Dialog;

        GiftDialog.OpenWithError (status);
    }

    void GiftDialog_OnClose ()
    {
        Modal = ModalMode.Off;
    }

    /// <summary>
    /// Instance_OnRewardLink runs this as a coroutine. Yielding the WWW request suspends it until
    /// the download finishes.
    /// </summary>
    public IEnumerator RedeemReward (string rewardID)
    {
        // A null reward ID becomes empty, and the ID is escaped with Uri.EscapeDataString so it
        // travels as one path segment; for example "a b" becomes "a%20b".
        WWW usermodwww = new WWW (PlatformConstants.S3_BASE + "/Rewards/" + Uri.EscapeDataString (rewardID ?? string.Empty) + ".bytes");
        
        yield return usermodwww;
        
        // On a download error nothing happens and no event fires. The same is true when
        // TryExecuteMod returns false.
        if (string.IsNullOrEmpty (usermodwww.error)) {
            
            Stream s = new MemoryStream (usermodwww.bytes);
            UserMod userMod = new UserMod (s);
            
            // The mod is applied to the current user. Only on success is the event logged with the
            // mod's version, the credit display refreshed and the mod's message passed on.
            if (userMod.TryExecuteMod (UserManager.Instance.User)) {
                StatsManager.Instance.LogEvent ("Reward_Executed", new Dictionary<string, object> {
                    {
                        "Version",
                        userMod.Version
                    }
                });

                UpdateCredits(UserManager.Instance.User.Credits);

                if (OnRewardRedeemed != null) {
                    OnRewardRedeemed (userMod.Message);
                }
            }
        }
        yield return null;
    }
    
    void RateAppFlow_OnCreditUpdate ()
    {
        UpdateCredits (UserManager.Instance.User.Credits);
    }

    void Update ()
    {
        // In Unity the Android back button also arrives as Escape. The user is saved before the
        // lobby event is raised.
        if (UIAdjustmentsAllowed && Input.GetKeyDown (KeyCode.Escape)) {
            UserManager.Instance.Save (true);
            
            if (OnGotoLobby != null) {
                OnGotoLobby(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Kills the board sequence and the count tweens so they do not write to this object's displays
    /// after it is destroyed.
    /// </summary>
    void OnDestroy ()
    {
        if (BoardWinTween != null) {
            BoardWinTween.Kill ();
        }
        if (BoardWinCountTween != null) {
            BoardWinCountTween.Kill ();
        }
        if (CreditTween != null) {
            CreditTween.Kill ();
        }
    }

    /// <summary>
    /// Relays the big-win music length to this class's listeners.
    /// </summary>
    void BigWin_OnMusicPlayed (float musicLength)
    {
        if (OnMusicPlayed != null) {
            OnMusicPlayed (musicLength);
        }
    }

    public void BigWinShake ()
    {
        if (OnShakeScreen != null) {
            OnShakeScreen();
        }
    }

    public void ActivateUI ()
    {
        foreach (GameObject uiElement in SlotUI)
        {
            uiElement.SetActive(true);
        }

        // The more-games button is not forced on with the rest; its own ShouldShow value decides
        // whether it appears.
        MoreGamesButton.gameObject.SetActive (MoreGamesButton.GetComponent<MoreGamesButton> ().ShouldShow);
    }

    public void DeactivateUI ()
    {
        foreach (GameObject uiElement in SlotUI) {
            uiElement.SetActive(false);
        }
    }

    public void UIMenu ()
    {   
        // Ignored while UIAdjustmentsAllowed is false, like the Escape key in Update; the quests
        // button has no such check.
        if (UIAdjustmentsAllowed && OnUIMenuClicked != null) {
            OnUIMenuClicked();
        }
    }

    public void UIQuests()
    {
        if (OnUIQuestsClicked != null) {
            OnUIQuestsClicked();
        }

        // Listeners hear of the click first. Then the backdrop comes up, and the dialog is
        // refreshed before it opens.
        Modal = ModalMode.Dialog;
        QuestDialog.Refresh ();
        QuestDialog.Open ();
    }

    public void UISpin_Down ()
    {
        if (OnUISpin_Down != null) {
            OnUISpin_Down ();
        }
    }

    public void UISpin_Up ()
    {
        if (OnUISpin_Up != null) {
            OnUISpin_Up ();
        }
    }
    
    public void UISpin ()
    {
        if (OnUISpin != null) {
            OnUISpin();
        }
    }

    public void UIAddBet ()
    {
        if (OnUIAddBet != null) {
            OnUIAddBet();
        }
    }

    public void UISubBet ()
    {
        if (OnUISubBet != null) {
            OnUISubBet();
        }
    }

    public void UITransitionConfirm ()
    {
        if (OnUITransitionConfirm != null) {
            OnUITransitionConfirm ();
        }
    }

    void MenuDialog_OnClick (object sender, MenuEventArgs e)
    {
        // The menu hides itself for every choice. Close and Support turn the modal off here.
        // Purchase hands the modal to the purchase dialog, whose close handler ends it. Map and
        // Help leave the modal as it is.
        MenuDialog.gameObject.SetActive (false);
        
        switch (e.ClickAction) {
        case ClickAction.Close:
            Modal = ModalMode.Off;
            break;
        case ClickAction.Map:
            StatsManager.Instance.QuickEvent("UI_Menu_ReturnToMap");
            if (OnGotoLobby != null) {
                OnGotoLobby(this, EventArgs.Empty);
            }
            break;
        case ClickAction.Purchase:
            Modal = ModalMode.Dialog;
            PurchaseDialog.Open("menu", false);
            break;
        case ClickAction.Help:
            StatsManager.Instance.QuickEvent("UI_Menu_Help");
            HelpDialog.gameObject.SetActive (true);
            if (OnDisplayingHelp != null) {
                OnDisplayingHelp();
            }
            break;
        case ClickAction.Support:
            StatsManager.Instance.QuickEvent ("UI_Menu_Support", true);
            UserManager.Instance.InvokeSupportEmail ("Menu", null);
            Modal = ModalMode.Off;
            break;
        }
    }

    void MenuDialog_OnSoundSettingsChanged ()
    {
        if (OnSoundSettingsChanged != null) {
            OnSoundSettingsChanged();
        }
    }

    public void UpdateCredits (double value, bool instant = false)
    {
        // if we have a credit tween, cancel it
        if (CreditTween != null) {
            CreditTween.Kill ();
            CreditTween = null;
        }

        // The roll-up runs at one bet per second, sped up so it never takes more than 10 seconds.
        // Example: a bet of 100 and a gain of 500 take 5 seconds. A gain of 5000 would take 50, so
        // the speed becomes 500 per second and the roll takes 10.
        double speed = UserManager.Instance.User.BetAmount;

        double delta = value - Credits;
        double creditTime = delta / speed;

        if (creditTime > 10) {
            speed = delta / 10;
        }

        // Losses and instant updates set the display at once; only increases animate. SpeedBased
        // makes HOTween read the second argument as units per second rather than as a duration.
        if (value < Credits || instant) {
            Credits = value;
        } else {
            CreditTween = HOTween.To (this, (float)speed,
                                            new TweenParms ().Prop ("Credits", new PlugDouble (value)).SpeedBased ());
        }
    }

    public void UpdateWin (double value, bool delta = false, bool instant = false)
    {
        if (WinTween != null) {
            WinTween.Kill ();
        }

        // With delta set, the value is added to the win already shown, as ShowBoardWin does when
        // its own delta flag is set.
        if (!delta) {
            Win = value;
        } else {
            Win = Win + value;
        }

        // A nonzero win pulses the display to 1.2 scale and back over 0.3 seconds; a zero win only
        // updates the text.
        if (Win != 0) {
            WinTween = new Sequence ();
            WinTween.Append (HOTween.To (WinDisplay.transform, 0.15f, new TweenParms ().Prop ("localScale", new Vector3 (1.2f, 1.2f, 1.2f)).Ease(EaseType.Linear)));
            WinTween.Append (HOTween.To (WinDisplay.transform, 0.15f, new TweenParms ().Prop ("localScale", new Vector3 (1f, 1f, 1f)).Ease (EaseType.Linear)));
            WinTween.Play ();
        }
    }

    public void ShowBoardWin (double value, float time, bool delta, bool scrolling)
    {
        // An earlier board display is completed rather than killed, so it reaches its end instead
        // of stopping halfway. The count tween is killed because BoardWin is about to be set anew.
        if (BoardWinTween != null) {
            BoardWinTween.Complete ();
        }
        if (BoardWinCountTween != null) {
            BoardWinCountTween.Kill ();
        }

        float tweenTime = 0.5f;

        if (scrolling) {
            tweenTime = 0.5f;
        }

        // Hold time left after the fixed steps. Example: time 3 gives 3 - 1.7 = 1.3. The sequence
        // below then waits 0.5, scales in for 0.2, holds for 1.3 and flies out for 0.5, which is
        // 2.5 seconds in all.
        float displayTime = time - (tweenTime + 0.2f + 1f);

        // Scrolling counts BoardWin up from 0 to the value over the hold time. The count is
        // delayed by the same 0.5 seconds the sequence waits, so it starts when the display
        // appears.
        if (scrolling) {
            BoardWin = 0;
            BoardWinCountTween = HOTween.To (this, displayTime, new TweenParms ().Prop ("BoardWin", new PlugDouble (value)).Delay (tweenTime));
        } else {
            BoardWin = value;
        }

        // Each run starts the display large near the top. The sequence then shrinks it to normal
        // size and moves it to the win display's world position at half size.
        BoardWinDisplay.transform.localPosition = new Vector3 (0, 280, 0);
        BoardWinDisplay.transform.localScale = new Vector3 (3f, 3f, 3f);

        BoardWinTween = new Sequence ();
        BoardWinTween.AppendInterval (tweenTime);
        BoardWinTween.AppendCallback (delegate() {
            BoardWinDisplay.gameObject.SetActive (true);
        });
        BoardWinTween.Append (HOTween.To (BoardWinDisplay.transform, 0.2f, new TweenParms ().Prop ("localScale", new Vector3 (1f, 1f, 1f))));
        BoardWinTween.AppendInterval (displayTime);
        BoardWinTween.Append (HOTween.To (BoardWinDisplay.transform, 0.5f, new TweenParms ().Prop ("position", WinDisplay.transform.position).Prop("localScale", new Vector3 (0.5f, 0.5f, 0.5f))));
        // The win total changes only at the end of the sequence, so the win display lags the board
        // display by the whole run.
        BoardWinTween.AppendCallback (delegate() {
            BoardWinDisplay.gameObject.SetActive (false);
            UpdateWin (value, delta);
        });
        BoardWinTween.Play ();
    }

    /// <summary>
    /// The big-win object receives its time and type before it is switched on; CancelBigWin passes
    /// cancellation to the same object.
    /// </summary>
    public void ShowBoardBigWin (float time, BigWinType type)
    {
        BigWin.FireBigWin (time, type);
        BigWin.gameObject.SetActive (true);
    }

    public void CancelBigWin ()
    {
        BigWin.CancelBigWin();
    }

    public void ShowBoardText (string text, float time)
    {

        // Uses the same reset as ShowBoardWin, so text and win runs share one board display and a
        // text run and a win run never play on it at once.
        if (BoardWinTween != null) {
            BoardWinTween.Complete ();
        }
        if (BoardWinCountTween != null) {
            BoardWinCountTween.Kill ();
        }

        // Unlike ShowBoardWin there is no delay and no fly-out: the text appears at once, scales
        // in for 0.2 seconds, stays for the given time and then hides.
        BoardWinDisplay.text = text;
        BoardWinDisplay.Commit ();
        BoardWinDisplay.transform.localPosition = new Vector3 (0, 280, 0);
        BoardWinDisplay.transform.localScale = new Vector3 (3f, 3f, 3f);

        BoardWinTween = new Sequence ();
        BoardWinTween.AppendCallback (delegate() {
            BoardWinDisplay.gameObject.SetActive (true);
        });
        BoardWinTween.Append (HOTween.To (BoardWinDisplay.transform, 0.2f, new TweenParms ().Prop ("localScale", new Vector3 (1f, 1f, 1f))));
        BoardWinTween.AppendInterval (time);
        BoardWinTween.AppendCallback (delegate() {
            BoardWinDisplay.gameObject.SetActive (false);
        });
        BoardWinTween.Play ();
    }

    public void StopShowBoardWin ()
    {
        if (BoardWinTween != null) {
            BoardWinTween.Complete ();
        }
    }

    public void UpdateNotif (string text)
    {
        NotifDisplay.text = text;
        NotifDisplay.Commit ();
    }

    public void SetLargeNotifLocation (float y)
    {
        // Only the height changes; x and z keep their current values.
        Vector3 pos = LargeNotifDisplay.transform.localPosition;
        pos.y = y;
        LargeNotifDisplay.transform.localPosition = pos;
    }
    
    public void UpdateLargeNotif (string text)
    {
        // Null or empty text hides the large notice instead of showing a blank one.
        if (string.IsNullOrEmpty (text)) {
            LargeNotifDisplay.gameObject.SetActive (false);
        } else {
            LargeNotifDisplay.gameObject.SetActive (true);
            LargeNotifDisplay.text = text;
            LargeNotifDisplay.Commit ();
        }
    }

    public void UpdateExp (double value, bool instant = false)
    {
        // Instant sets the level UI's value directly; otherwise LevelUI animates toward it.
        if (instant) {
            LevelUI.Exp = value;
        } else {
            LevelUI.StartAnimation (value);
        }
    }

    public double Credits {set {
            credits = value;
            // The scale drops to 5 from 10,000,000 credits upward and returns to 6 below that.
            // Example: 12,000,000 sets scale 5, and a later 9,999,999 sets it back to 6.
            CreditDisplay.text = Util.CreditFormat (credits, false, false, Util.DecimalFormat.NoDecimalsOverMillion);

            if (credits >= 10000000) {
                if (CreditDisplay.scale.x > 5) {
                    CreditDisplay.scale = new Vector3 (5, 5, 5);
                }
            } else if (credits < 10000000) {
                if (CreditDisplay.scale.x < 6) {
                    CreditDisplay.scale = new Vector3 (6, 6, 6);
                }
            }

            CreditDisplay.Commit ();
        }get {
            return credits;
        }}

    public double BoardWin {set {
            boardWin = value;
            // The count tween writes this property on each step, so the text is reformatted and
            // committed every frame of a scroll.
            BoardWinDisplay.text = Util.CreditFormat (boardWin);
            BoardWinDisplay.Commit ();
        }get {
            return boardWin;
        }}

    public double Win {set {
            win = value;
            // Uses the same size rule as Credits but the default credit formatting.
            WinDisplay.text = Util.CreditFormat (win);

            if (win >= 10000000) {
                if (WinDisplay.scale.x > 5) {
                    WinDisplay.scale = new Vector3 (5, 5, 5);
                }
            } else if (win < 10000000) {
                if (WinDisplay.scale.x < 6) {
                    WinDisplay.scale = new Vector3 (6, 6, 6);
                }
            }

            WinDisplay.Commit ();
        }get {
            return win;
        }}

    public void FinalizeWin ()
    {
        // Rewrites the text from the stored win without touching the scale or starting a pulse.
        WinDisplay.text = Util.CreditFormat (win);
        WinDisplay.Commit ();
    }

    public double Bet {
        set {
            // Write-only. Sizing depends on the length of the formatted string, not on the number:
            // more than five characters sets scale 5, and five or fewer sets 6.
            string betstring = Util.CreditFormat (value, true, true);

            if (betstring.Length > 5) {
                if (BetDisplay.scale.x > 5) {
                    BetDisplay.scale = new Vector3 (5, 5, 5);
                }
            } else if (betstring.Length <= 5) {
                if (BetDisplay.scale.x < 6) {
                    BetDisplay.scale = new Vector3 (6, 6, 6);
                }
            }

            BetDisplay.text = betstring;
            BetDisplay.Commit ();
        }
    }

    public void ShowLevelUpDialog (Level newLevel)
    {
        // The dialog is shown before the modal turns on; LevelUpDialog_OnComplete turns the modal
        // off again.
        LevelUpDialog.DisplayLevelUp (newLevel);
        Modal = ModalMode.Dialog;
    }

    void LevelUpDialog_OnComplete (object sender, EventArgs e)
    {
        Modal = ModalMode.Off;
        
        // A level whose DialogType is "Bet" shows the bet reminder after the level-up dialog
        // closes.
        if (UserManager.Instance.User.Level.DialogType == "Bet")
        {
            ShowBetReminder();
        }

        if (OnLevelUpDialogClosed != null) {
            OnLevelUpDialogClosed();
        }
    }

    void LevelUpDialog_OnGotoNewMachine ()
    {
        // Finds the first bundle whose Level matches the user's current level number. List.Find
        // returns null when none matches, and the player is then sent to the lobby instead.
        BundleDescription bundleDescription = UserManager.Instance.User.LastBundleConfig.Bundles.Find(delegate(BundleDescription b) {
           return (b.Level == UserManager.Instance.User.Level.LevelNum);
        });
        if (bundleDescription != null) {
            string machineName = bundleDescription.Name;
            string loadType = bundleDescription.LoadType;
            if (OnJumpToMachine != null) {
                OnJumpToMachine (machineName, loadType);
            }
        }
        else {
            if (OnGotoLobby != null) {
                OnGotoLobby(this, EventArgs.Empty);
            }
        }
    }

    public void DisplayFreeSpinDialog(double amount) {
        FreeSpinSummaryDialog.SetActive (true);

        // The amount uses default number formatting, not Util.CreditFormat, and it goes to the
        // first text mesh found among the children.
        FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().text = "You won " + amount + " credits!";
        FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().Commit();
        
        // The dialog starts at y 400, drops to 0 with an overshoot ease in 0.5 seconds, stays 2.5
        // seconds and hides: 3 seconds in all. It never changes Modal.
        FreeSpinSummaryDialog.transform.localPosition = new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 400, FreeSpinSummaryDialog.transform.localPosition.z);
        
        Sequence arrivalTween = new Sequence ();
        arrivalTween.Append (HOTween.To (FreeSpinSummaryDialog.transform, 0.5f, new TweenParms ().Prop ("localPosition", new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 0, FreeSpinSummaryDialog.transform.localPosition.z)).Ease (EaseType.EaseOutBack)));
        arrivalTween.AppendInterval (2.5f);
        arrivalTween.AppendCallback (delegate() {
            FreeSpinSummaryDialog.SetActive(false);
        });
        arrivalTween.Play ();
    }

    public void ShowFreeSpinCount(int count) {
        SetSpinButtonArt ("slotmachine_button_freespin");

        SpinButtonText.gameObject.SetActive (true);
        SpinButtonText.text = count.ToString ();
        SpinButtonText.Commit ();

        // Any pending restore started by HideFreeSpinCount is stopped first, so the screen stays
        // awake for the whole free-spin run.
        CancelReenableSleep ();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void HideFreeSpinCount() {
        SetSpinButtonArt ("slotmachine_button_spin");
        SpinButtonText.gameObject.SetActive (false);
        // The system sleep setting returns 60 seconds after the free spins end, unless
        // ShowFreeSpinCount cancels the wait.
        StartReenableSleep ();
    }

    public void SpinExp (int count)
    {
        Vector3 emitterLocation = new Vector3 (-60, 60, 0);

        StartCoroutine (DelayedDooberSpray (count));
    }

    IEnumerator DelayedDooberSpray (int count)
    {
        // Emission happens two frame ends after SpinExp is called.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        SpinDooberEmitter.Emit (count, 0.2f, Rect.MinMaxRect (-50, 100, 50, 40));

        yield return null;
    }

    /// <summary>
    /// Gates the Escape key and the menu button; it stays false until something sets it.
    /// </summary>
    public bool UIAdjustmentsAllowed { get; set; }

    public void SetSpinButtonArt(string name) {
        SpinButtonArt.SetSprite (name);
    }

    public ModalMode Modal {
        get {
            return modal;
        }

        set {
            modal = value;

            // Off and Blocked both hide the backdrop. Dialog, UI and Machine show it, each at its
            // own z depth.
            if (modal == ModalMode.Off || modal == ModalMode.Blocked) {
                ModalBG.SetActive (false);
            } else {
                ModalBG.SetActive (true);
                Vector3 pos = ModalBG.transform.localPosition;

                switch (modal) {
                    case ModalMode.Dialog: pos.z = -18.38f; break;
                    case ModalMode.UI: pos.z = 237.137f; break;
                    case ModalMode.Machine: pos.z = 998.077f; break;
                }

                ModalBG.transform.localPosition = pos;
            }
        }
    }

    public void DisplayOutOfCreditsDialog ()
    {
        OutOfCreditsDialog.gameObject.SetActive (true);
        // The ad hook fires each time this dialog opens.
        AdManager.Instance.TriggerAdHook ("sale_out_of_credits");

        Modal = ModalMode.Dialog;
    }

    void OutOfCreditsDialog_OnBuy ()
    {
        OutOfCreditsDialog.gameObject.SetActive (false);
        // Modal stays on Dialog while the purchase dialog replaces this one;
        // PurchaseDialog_OnClose turns it off.
        PurchaseDialog.Open("ooCreditsDialog", false);
    }

    void OutOfCreditsDialog_OnClose ()
    {
        Modal = ModalMode.Off;
        OutOfCreditsDialog.gameObject.SetActive (false);
    }

    void PurchaseDialog_OnPurchaseComplete (object sender, EventArgs e)
    {
        // Credits are refreshed from the user's stored value, so the display rolls up to whatever
        // the purchase added.
        UpdateCredits (UserManager.Instance.User.Credits);
    }

    void PurchaseDialog_OnClose (object sender, EventArgs e)
    {
        Modal = ModalMode.Off;
    }

    void RateAppFlow_OnClose ()
    {
        Modal = ModalMode.Off;
        
        // The block-complete event waits while quest dialogs are open or queued;
        // QuestCompleteDialog_OnClose fires it once they finish.
        if (!HasDialogBlock ()) {
            if (OnDialogBlockComplete != null) {
                OnDialogBlockComplete();
            }
        }
    }

    public void ShowBetReminder ()
    {
        StatsManager.Instance.QuickEvent("UI_BetReminderShown");
        // In Unity, StopCoroutine with a name stops only coroutines that were started with that
        // name, which is why both calls use the string. A repeat call restarts the 3-second timer.
        StopCoroutine ("TriggerBetReminder");
        StartCoroutine ("TriggerBetReminder");
    }
    
    public IEnumerator TriggerBetReminder ()
    {
        // The amount shown is SymbolViewPool.Instance.ExpValue, formatted as credits.
        BetReminderAmount.text = Util.CreditFormat(SymbolViewPool.Instance.ExpValue);
        BetReminderAmount.Commit ();

        BetReminderDialog.SetActive (true);
        yield return new WaitForSeconds (3);
        BetReminderDialog.SetActive (false);
    }

    public void ClearTweensForSpin ()
    {
        // Completing these tweens jumps the credit and win displays to their final values before a
        // new spin starts.
        if (CreditTween != null && !CreditTween.isComplete) {
            CreditTween.Complete();
        }
        
        if (WinTween != null && !WinTween.isComplete) {
            WinTween.Complete();
        }
    }

    public void CancelReenableSleep ()
    {
        StopCoroutine ("ReenableSleep");
    }

    public void StartReenableSleep ()
    {
        // An earlier restore is stopped first, so only one 60-second wait is ever pending.
        StopCoroutine ("ReenableSleep");
        StartCoroutine ("ReenableSleep");
    }

    IEnumerator ReenableSleep ()
    {
        yield return new WaitForSeconds(60);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        yield return null;
    }

    public bool TryRateAppFlow (double winMultiplier)
    {
        // The modal turns on only when the flow actually fires; RateAppFlow_OnClose turns it off.
        if (RateAppFlow.TryFire(winMultiplier)) {
            Modal = ModalMode.Dialog;
            return true;
        }

        return false;
    }
}
