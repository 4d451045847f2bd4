/*
 * Coordinates the slot machine scene: it owns the main slot, free spin, bonus and
 * double-or-nothing screens, routes spin and bet input from the UI to the current screen's
 * SlotMachineView, and runs the animated swaps between screens. A screen change starts in
 * Transition, which picks the next screen. A flip first snapshots both screens.
 * ShowTransitionDialog then either completes at once or stores TransitionApproveAction, which
 * UITransitionConfirm runs later. CompleteTransition finishes with a flip, a colour fade or a
 * direct swap, and each path ends in RaiseTransitionComplete. CurrentScreen is the shared state
 * most handlers act on, and the bet is kept here and mirrored to the UI and the Exp symbol value.
 * Awake loads the game config before Start wires the UI, and TieIntoUI is undone by UntieFromUI in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Linq;

public class GameLogic : MonoBehaviour
{
    /// <summary>
    /// Iterated to hide every screen during transitions and searched by LookupScreen; Start
    /// overwrites index 3 with the double-or-nothing clone, so the array needs at least four
    /// entries.
    /// </summary>
    public ScreenBehavior[] Screens;
    public ScreenBehavior MainSlot;
    public ScreenBehavior FreeSpinSlot;
    public ScreenBehavior Bonus;
    public ScreenBehavior DoubleOrNothing;
    /// <summary>
    /// Only instantiated in Start; the clone, not the prefab, becomes DoubleOrNothing.
    /// </summary>
    public ScreenBehavior DoubleOrNothingPrefab;
    public GameObject Background;
    public tk2dSpriteCollectionData ArtSet;
    public HelpDialog HelpDialog;
    public UILogic UI;
    /// <summary>
    /// Passed to UI.SetLargeNotifLocation once at the end of Start.
    /// </summary>
    public float LargeNotifPosition = 0f;
   
    public event EventHandler TransitionComplete;
    public event EventHandler TransitionMidway;
    public event EventHandler<SlotSelectEventArgs> OnSlotSelected;
    public event EventHandler OnGotoLobby;
    public event EventHandler OnDirectSlotJump;
    public event Action OnDoubleOrNothing;
    
    /// <summary>
    /// Makes Update push credits, win, bet and experience to the UI on the first frame only.
    /// </summary>
    private bool initRequired = true;
    /// <summary>
    /// Snapshot objects for the flip transition, created in StartFlipTransition and destroyed
    /// inside the EndFlipTransition sequence.
    /// </summary>
    private GameObject flipOrig;
    private GameObject flipNext;
    /// <summary>
    /// Set by ShowTransitionDialog when a dialog is used and invoked by UITransitionConfirm, so a
    /// confirm must come after a dialog transition has stored it.
    /// </summary>
    private Action TransitionApproveAction;
    /// <summary>
    /// Exists only while SolidColorTransition runs; OnGUI draws it with FadeAlpha as the alpha.
    /// </summary>
    private Texture2D Fade;
    private float FadeAlpha = 1f;
    /// <summary>
    /// UISpin ignores presses until Time.time has passed this value; LockSpinButton moves it
    /// forward.
    /// </summary>
    private float ValidSpinTime = 0f;
    /// <summary>
    /// Time of the latest spin-button press, compared by HoldSpin to tell a continuous hold from a
    /// re-press.
    /// </summary>
    private float lastSpinClick = 0f;
    private bool spinDown = false;
    /// <summary>
    /// Backing field for Bet; assign through the property so the UI and the Exp value stay in step.
    /// </summary>
    private double bet;

    public ScreenBehavior CurrentScreen
    {
        get;
        set;
    }

    public ScreenStateMachine CurrentScreenStateMachine
    {
        get
        {
            // Reads through CurrentScreen, so it follows whichever screen a transition last made
            // current.
            return this.CurrentScreen.GetStateMachine();
        }
    }

    public bool SecondaryUIEnabled
    {
        get;
        set;
    }

    // Use this for initialization
	void Start () {
        // Order matters here: the UI must be found before anything touches it, and DoubleOrNothing
        // must be cloned into Screens before the visibility calls and TieIntoUI loop over screens.
        StatsManager.Instance.QuickEvent("Machine_Started");

		// The UI is looked up in the scene at runtime, replacing any inspector value.
		UI = (UILogic)FindObjectOfType(typeof(UILogic));
		UI.HelpDialog = HelpDialog;
		tk2dUIManager.Instance.UICamera = UI.Camera;
        UI.Camera.gameObject.SetActive(true);        

        //CloneDoubleOrNothing
        DoubleOrNothing = (Instantiate(DoubleOrNothingPrefab) as ScreenBehavior);
        // Replacing the slot means transition loops, LookupScreen and TieIntoUI all see the live
        // clone.
        Screens[3] = DoubleOrNothing;

        // The main slot starts as the only visible screen; the others are hidden, which also
        // resets the bonus views.
        CurrentScreen = this.MainSlot;
        ToggleVisibility(MainSlot, true);
        ToggleVisibility(Bonus, false);
        ToggleVisibility(FreeSpinSlot, false);
        ToggleVisibility(DoubleOrNothing, false);
        
        // Registers this object with the global state machine and tells its current state that the
        // transition into this scene has finished.
        GameStateMachine.Instance.Game = this;
        (GameStateMachine.Instance.CurrentState as GameState).TransitionComplete();

        UI.UIAdjustmentsAllowed = true;
        this.SecondaryUIEnabled = true;
        UI.Modal = ModalMode.Blocked;

        // Width over height of 1.55 or less counts as tablet; for example 1024x768 gives 1.33
        // (tablet) and 1920x1080 gives 1.78 (not).
        AdjustForAspectRatio(((float)Screen.width/(float)Screen.height) <= 1.55f);

        // Tie into UI Events
        TieIntoUI();

        // Started on this behaviour, so the preload coroutine stops when this object is destroyed.
        StartCoroutine(AssetBundleManager.Instance.PreloadLoop(10f, 30f));
        
        # pragma warning disable 0618
        // Calls the obsolete help handler directly, with the warning suppressed; it hides the
        // current screen and background until UIHelpClosed re-enables them.
        this.UI_OnDisplayingHelp();
        # pragma warning restore 0618

        StatsManager.Instance.QuickEvent("Machine_StartComplete");
        UI.SetLargeNotifLocation(this.LargeNotifPosition);

        CheckIncentives();
        // A direction of 0 snaps the stored bet to the nearest valid bet for the player's level
        // without stepping up or down.
        this.Bet = UserManager.Instance.SetBet(this.AdjustBet(0));

        UserManager.Instance.CheckForCompletedAchievements();

        this.UI.ToggleDoubleOrNothing(false);
        this.UI.ToggleWatchToEarn(false);
	}

    /// <summary>
    /// Only the tablet case moves the slot screens; passing false leaves their positions as they
    /// are.
    /// </summary>
    public void AdjustForAspectRatio(bool tablet) {
        UI.AdjustForAspectRatio(tablet);

        if (tablet) {
            MainSlot.transform.position = new Vector3(0f, -50f, 130f);
            FreeSpinSlot.transform.position = new Vector3(0f, -50f, 130f);
        }
    }

    /// <summary>
    /// Every handler added here has a matching removal in UntieFromUI; keep the two lists in step.
    /// </summary>
    private void TieIntoUI() {
        UI.OnUIMenuClicked           += UI_UIMenuClicked;
        UI.OnUIQuestsClicked += UI_OnUIQuestsClicked;
        UI.OnLevelUpDialogClosed += UI_OnLevelUpDialogClosed;
        UI.OnUISpin                  += UISpin;
        UI.OnUISpin_Down             += UISpin_Down;
        UI.OnUISpin_Up               += UISpin_Up;
        UI.OnUIAddBet                += UIAddBet;
        UI.OnUISubBet                += UISubBet;
        UI.OnUITransitionConfirm     += UITransitionConfirm;
        UI.OnGotoLobby               += UI_OnGotoLobby;
        UI.OnJumpToMachine           += UI_OnJumpToMachine;
        UI.OnShakeScreen += UI_OnShakeScreen;
        UI.OnDisplayingHelp += UI_OnDisplayingHelp;
        this.UI.OnMusicPlayed += this.UI_OnMusicPlayed;
        this.UI.OnSoundSettingsChanged += this.UI_OnSoundSettingsChanged;
        this.UI.OnDoubleOrNothing += this.UI_OnDoubleOrNothing;
        AdManager.Instance.OnCreditsRedeemed += Instance_OnCreditsRedeemed;
        AdManager.Instance.OnSaleClicked += Instance_OnSaleClicked;
        
        // Runs after Start has swapped in the double-or-nothing clone, so only the screens
        // actually in use get doober targets and effects.
        foreach(ScreenBehavior screen in this.Screens)
        {
            if (screen is SlotMachineView) {
                (screen as SlotMachineView).DooberTarget = UI.LevelUI.Diamonds;
                (screen as SlotMachineView).BuildEffects();
            }
        }

        UI.RateAppFlow.ShouldFireOnLobbyLoad = true;
    }

    /// <summary>
    /// Opens the purchase dialog first so the purchase for the given id runs with the dialog
    /// showing.
    /// </summary>
    private void Instance_OnSaleClicked(string id)
    {
        UI.PurchaseDialog.Open("Sale", true);
        UI.PurchaseDialog.Purchase(id);
    }

    private void Instance_OnCreditsRedeemed(float credits)
    {
        UI.RedeemedCreditsDialog.Open(credits);
        UI.Modal = ModalMode.Dialog;
    }

    /// <summary>
    /// Called from OnDestroy so the longer-lived UI and AdManager singleton stop calling into this
    /// destroyed object.
    /// </summary>
    private void UntieFromUI()
    {
        UI.OnUIMenuClicked           -= UI_UIMenuClicked;
        UI.OnUIQuestsClicked -= UI_OnUIQuestsClicked;
        UI.OnLevelUpDialogClosed -= UI_OnLevelUpDialogClosed;
        UI.OnUISpin                  -= UISpin;
        UI.OnUISpin_Down             -= UISpin_Down;
        UI.OnUISpin_Up               -= UISpin_Up;
        UI.OnUIAddBet                -= UIAddBet;
        UI.OnUISubBet                -= UISubBet;
        UI.OnUITransitionConfirm     -= UITransitionConfirm;
        UI.OnGotoLobby               -= UI_OnGotoLobby;
        UI.OnJumpToMachine           -= UI_OnJumpToMachine;
        UI.OnShakeScreen -= UI_OnShakeScreen;
        UI.OnDisplayingHelp -= UI_OnDisplayingHelp;
        this.UI.OnMusicPlayed -= this.UI_OnMusicPlayed;
        this.UI.OnSoundSettingsChanged -= this.UI_OnSoundSettingsChanged;
        this.UI.OnDoubleOrNothing -= this.UI_OnDoubleOrNothing;
        
        AdManager.Instance.OnCreditsRedeemed -= Instance_OnCreditsRedeemed;
        AdManager.Instance.OnSaleClicked -= Instance_OnSaleClicked;
    }

    private void UI_OnSoundSettingsChanged()
    {
        // DontRequireReceiver lets the background lack an UpdateSounds method without an error.
        this.Background.SendMessage("UpdateSounds", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Records the requested machine and load type on a new LoadTarget object, notifies listeners,
    /// disables the UI camera and reloads the Slot scene.
    /// </summary>
    private void UI_OnJumpToMachine(string machineName, string loadType)
    {
        StatsManager.Instance.LogEvent("Machine_DirectJump", new Dictionary<string, object>{{"MachineName", machineName}});

        LoadTarget target = new GameObject ("LoadTarget").AddComponent<LoadTarget> ();
        target.MachineName = machineName;
        target.LoadType = loadType;

        if (OnDirectSlotJump != null)
            OnDirectSlotJump(this, EventArgs.Empty);

        UI.Camera.gameObject.SetActive(false);
        Application.LoadLevel ("Slot");
    }

    private void UI_OnGotoLobby(object sender, EventArgs e)
    {
        if (this.OnGotoLobby != null)
            this.OnGotoLobby(sender, e);
    }

    /// <summary>
    /// Clears win animations and stops autospin on every click, but the menu only opens while
    /// secondary UI is enabled.
    /// </summary>
    private void UI_UIMenuClicked()
    {
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();

        this.Autospinning = false;

        if (this.SecondaryUIEnabled)
        {
            this.UI.MenuDialog.gameObject.SetActive(true);
            UI.Modal = ModalMode.Dialog;
        }
    }

    private void UI_OnUIQuestsClicked() {
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();

        this.Autospinning = false;
    }    

    private void UI_OnLevelUpDialogClosed() {
        // Reassigning Bet re-runs its setter, so the Exp symbol value and UI bet are recomputed
        // from the user's state after levelling up.
        this.Bet = this.Bet;
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
        AssetBundleManager.Instance.RefreshBundleConfig();
    }

	/// <summary>
	/// With no blocking dialog the slot view is told its animation is complete at once; otherwise
	/// autospin stops and completion waits for OnDialogBlockComplete.
	/// </summary>
	public void WaitForBlockingDialog() {
        if (!this.UI.HasDialogBlock()) {
            this.CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
            return;
        }

        this.Autospinning = false;
        this.UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;
    }

    private void UI_OnDialogBlockComplete() {
        // Unsubscribing first makes this fire once for each WaitForBlockingDialog call.
        UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete;
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
    }
    
    [Obsolete()]
    public void UIHelpClosed()
    {
        // Restores exactly what UI_OnDisplayingHelp hid and drops the modal block.
        StatsManager.Instance.QuickEvent("Machine_HelpClosed");
        this.HelpDialog.gameObject.SetActive(false);
        this.CurrentScreen.gameObject.SetActive(true);
        this.Background.SetActive(true);
		UI.Modal = ModalMode.Off;
    }

    [Obsolete()]
    private void UI_OnDisplayingHelp()
    {
        this.CurrentScreen.gameObject.SetActive(false);
        this.Background.SetActive(false);
    }

    void Awake() {
        // Awake runs before Start, so the config from the "Game" text resource is in place before
        // any bet or level lookups; it is parsed only once per process.
        if (!GameConfig.Instance.Loaded) {
            TextAsset gameConfigData = Resources.Load("Game") as TextAsset;

            Stream gameConfigFile = new MemoryStream(gameConfigData.bytes);
            GameConfig.Instance.LoadConfig(gameConfigFile);
		}
    }

    void OnDestroy()
    {
        // Saves the user, unhooks events, restores the normal sleep timeout that autospin may have
        // overridden, and flushes pooled symbol views.
        UserManager.Instance.Save(true);
        UntieFromUI();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SymbolViewPool.Instance.FlushAvailable();
    }

    void Update() {
        // Deferred to the first Update so the user data is read after every object's Start has
        // run.
        if (initRequired) {
            UI.UpdateCredits(UserManager.Instance.User.Credits, true);
            UI.UpdateWin(0, false, true);
            this.Bet = UserManager.Instance.User.BetAmount;
            UI.UpdateExp(UserManager.Instance.User.Exp, true);
            initRequired = false;
        }
    }

    public void LoadingBetReminder() {
        // Bets come from the current slot's config for the player's level; the list must not be
        // empty.
        List<Bet> validBets = (CurrentScreen as SlotMachineView).Config.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
        // Shows the reminder when the bet is not the last entry in the list and is under 5% of
        // credits; for example, with 10,000 credits and a top bet of 1,000, a bet of 200 (below
        // 500) triggers it.
        if (this.Bet != validBets[validBets.Count - 1].BetAmount && this.Bet < (UserManager.Instance.User.Credits * .05)) {
            UI.ShowBetReminder();
        }
    }

    void OnGUI() {
        // Draws the fade texture 5 pixels past each screen edge so no border shows at full
        // opacity.
        if (Fade != null && FadeAlpha > 0) {
            GUI.color = new Color(1f, 1f, 1f, FadeAlpha);
            GUI.DrawTexture(new Rect(-5, -5, Screen.width + 10, Screen.height + 10), Fade);
        }
    }

    /// <summary>
    /// Raised when a screen transition is complete and the new screen is ready for input.
    /// </summary>
    public void RaiseTransitionComplete() {
        if (CurrentScreen is SlotMachineView)
        {
            // The notification reports the payline count of the slot that just became current.
            UI.UpdateNotif("Playing " + (this.CurrentScreen as SlotMachineView).Config.Paylines.Count + " lines - Good Luck!");
        }        

        if (this.TransitionComplete != null)
            this.TransitionComplete(this, EventArgs.Empty);
    }

    public void RaiseTransitionMidway() {
        if (this.TransitionMidway != null)
            this.TransitionMidway(this, EventArgs.Empty);
    }

    /// <summary>
    /// Starts/runs the flip transition coroutine.
    /// </summary>
    /// <returns>The flip transition.</returns>
    /// <param name="target">Target.</param>
    /// <param name="nextScreen">Next screen.</param>
    /// <param name="type">Type.</param>
    /// <param name="dialog">Dialog.</param>
    public IEnumerator StartFlipTransition(TransitionTarget target, ScreenBehavior nextScreen, TransitionType type, TransitionDialog dialog) {
        // Waiting for the end of the frame lets the current screen finish rendering before it is
        // snapshotted.
        yield return new WaitForEndOfFrame();

        //Take a snapshot of the current screen
        nextScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;
		// Drag mode is disabled on both screens so no input moves them while their snapshots are
		// taken.
		CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;
        flipOrig = CurrentScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
        UI.FreeSpinSummaryDialog.SetActive(false);

        //Create the next screen
        ToggleVisibility(nextScreen, true);
        ToggleVisibility(CurrentScreen, false);

        //Take a picture of the next screen
        flipNext = nextScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
        
        //Hide both screens
        ToggleVisibility(nextScreen, false);
        ToggleVisibility(CurrentScreen, false);

        // The next snapshot starts edge-on (-90° about Y) at half scale, ready to turn into view
        // in EndFlipTransition.
        flipNext.transform.rotation = Quaternion.Euler(new Vector3(0f, -90f, 0f));
        flipNext.transform.localScale = new Vector3(.5f, .5f, 1f);

        flipOrig.SetActive(true);

        // The old snapshot shrinks to half size over 0.5 s; only when that finishes is the dialog
        // step reached, and its approval calls CompleteTransition and then EndFlipTransition.
        HOTween.To(flipOrig.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(.5f, .5f, 1f))
            .OnComplete(() => {
                ShowTransitionDialog(target, nextScreen, type, dialog);
            }));
        
        yield return null;
    }

    /// <summary>
    /// Ends a flip transition.
    /// </summary>
    /// <param name="screen">New Screen.</param>
    public void EndFlipTransition(ScreenBehavior screen) {
        // A 1.5 s sequence: the old snapshot turns a further 90° (relative) to edge-on and is
        // destroyed, then the new one turns from -90° to face the camera, the large notification
        // clears, and the new one scales back to full size.
        Sequence flipSequence = new Sequence();
        flipSequence.Append(HOTween.To(flipOrig.transform, .5f, new TweenParms().Prop("rotation", Quaternion.Euler(new Vector3(0f, 90f, 0f)), true).Ease(EaseType.Linear)));
        flipSequence.AppendCallback(() => {
            GameObject.Destroy(flipOrig);
            flipNext.SetActive(true);
        });
        flipSequence.Append(HOTween.To(flipNext.transform, .5f, new TweenParms().Prop("rotation", Quaternion.Euler(new Vector3(0f, 90f, 0f)), true).Ease(EaseType.Linear)));

        flipSequence.AppendCallback(() => {
            UI.UpdateLargeNotif(null);
        });

        flipSequence.Append(HOTween.To(flipNext.transform, .5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));

        // Only at the end is the real screen shown, made current and given drag mode back, so
        // transition-complete listeners see the new screen.
        flipSequence.AppendCallback(() => {
            GameObject.Destroy(flipNext);
            ToggleVisibility(screen, true);
            CurrentScreen = screen;
            CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = true;
            RaiseTransitionComplete();
        });
        flipSequence.Play();
    }

    /// <summary>
    /// Lookups a screen by its state machine.
    /// </summary>
    /// <returns>The screen.</returns>
    /// <param name="screenSM">Screen S.</param>
    public ScreenBehavior LookupScreen(ScreenStateMachine screenSM) {
        // Returns the first screen whose state machine is the same instance, or null when none
        // matches.
        foreach (ScreenBehavior screen in Screens) {
            if (screen.GetStateMachine() == screenSM)
                return screen;
        }

        return null;
    }

    /// <summary>
    /// Transition the specified target, becomes the next screen.
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="type">Transition type.</param>
    /// <param name="dialog">Dialog.</param>
    public void Transition(TransitionTarget target, TransitionType type, TransitionDialog dialog = null) {

        // Kills any tweens still running on the UI camera transform before the screen change
        // starts.
        HOTween.Kill(UI.Camera.transform);
        ScreenBehavior nextScreen;

        // Any target other than Bonus, FreeSpinSlot or Double goes to the main slot.
        switch (target) {
            case TransitionTarget.Bonus:
                nextScreen = Bonus;
                break;
            case TransitionTarget.FreeSpinSlot:
                nextScreen = FreeSpinSlot;
                break ;
            case TransitionTarget.Double:
                nextScreen = DoubleOrNothing;
                break;
            default:
                nextScreen = MainSlot;
                break;
        }

        if (type == TransitionType.Flip) {
            StartCoroutine(StartFlipTransition(target, nextScreen, type, dialog));
        } else {
            ShowTransitionDialog(target, nextScreen, type, dialog);
        }
    }

    /// <summary>
    /// Shows the transition dialog.
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="screen">Next screen.</param>
    /// <param name="type">Type.</param>
    /// <param name="dialog">Dialog.</param>
    public void ShowTransitionDialog(TransitionTarget target, ScreenBehavior screen, TransitionType type, TransitionDialog dialog) {
        // With no dialog the transition completes immediately; with a dialog, completion waits for
        // UITransitionConfirm to run TransitionApproveAction.
        if (dialog != null) {
            if (dialog is TouchToBeginTransitionDialog) {
                switch (target) {
                    case TransitionTarget.Bonus:
                        this.Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        this.Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }


                UI.Modal = ModalMode.Dialog;

                TransitionApproveAction = () => {
                    CompleteTransition(screen, type);
                };

                // For touch-to-begin, the shared transition dialog is shown and the player's
                // confirm reaches UITransitionConfirm through the UI event.
                UI.TransitionDialog.SetActive(true);
            } else if (dialog is PickRewardTransitionDialog) {
                switch (target) {
                    case TransitionTarget.Bonus:
                        this.Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        this.Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }


                UI.Modal = ModalMode.Dialog;

                TransitionApproveAction = () => {
                    CompleteTransition(screen, type);
                };

                // For pick-reward, the dialog's own completion triggers the confirm instead of the
                // shared transition dialog.
                dialog.OnComplete += () => {
                    UITransitionConfirm();
                };
               
            }
        } else {
            CompleteTransition(screen, type);
        }
    }

    /// <summary>
    /// Completes a transition.  Toggle the visiblity of the current screen off and next screen on.
    /// </summary>
    /// <param name="screen">Screen.</param>
    /// <param name="type">Type.</param>
    public void CompleteTransition(ScreenBehavior screen, TransitionType type) {
        // Timings in seconds are fade-in, hold and fade-out: a white flash uses 0.1/1/3 and a
        // black fade 1/1/1; any other type swaps screens immediately.
        if (type == TransitionType.Flip) {
            EndFlipTransition(screen);
        } else if (type == TransitionType.FlashWhite) {
            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(1f, 1f, 1f, 1f), .1f, 1f, 3f));
        } else if (type == TransitionType.FadeBlack) {
            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(0f, 0f, 0f, 1f), 1f, 1f, 1f));
		} else {
            UI.UpdateLargeNotif(null);
            // Every screen is hidden first so only the target stays active, whichever screen was
            // current before.
            for (int i = 0; i < Screens.Length; i++) {
                ToggleVisibility(Screens[i], false);
            }

            ToggleVisibility(screen, true);            
            CurrentScreen = screen;
			UI.Camera.transform.position = Vector3.zero;
            RaiseTransitionComplete();
        }
    }

    /// <summary>
    /// Solid color transition by camera texture swatch.
    /// </summary>
    /// <returns>The color transition.</returns>
    /// <param name="screen">Screen.</param>
    /// <param name="color">Color.</param>
    /// <param name="inTime">In time.</param>
    /// <param name="waitTime">Wait time.</param>
    /// <param name="outTime">Out time.</param>
    public IEnumerator SolidColorTransition(ScreenBehavior screen, Color color, float inTime, float waitTime, float outTime, bool hideUI = false) {
        FadeAlpha = 0;
        // A 1x1 texture of the colour is stretched over the screen by OnGUI.
        Fade = new Texture2D(1, 1);
        Fade.SetPixel(0, 0, color);
        Fade.Apply();

        while (FadeAlpha < 1)  {
            // Alpha grows by the frame time over inTime; for example, with inTime 0.1 and 0.02 s
            // steps it reaches 1 after about 5 steps, and the value is then clamped to exactly 1.
            FadeAlpha += Time.deltaTime / inTime;
            yield return new WaitForFixedUpdate();
        }
        FadeAlpha = 1f;
        this.Background.SendMessage("HideTransition", SendMessageOptions.DontRequireReceiver);

		// The swap below happens while the screen is fully covered, so the change of screen is
		// never seen.
		UI.Modal = ModalMode.Off;

        RaiseTransitionMidway();
        for (int i = 0; i < Screens.Length; i++) {
            ToggleVisibility(Screens[i], false);
        }

        ToggleVisibility(screen, true);
        CurrentScreen = screen;

		UI.Camera.transform.position = Vector3.zero;

        yield return new WaitForSeconds(waitTime);

        // Fades back out over outTime after the hold; the texture is destroyed and the completion
        // event raised only once the alpha is 0.
        while (FadeAlpha > 0) {
            FadeAlpha -= Time.deltaTime / outTime;
            yield return new WaitForFixedUpdate();
        }
        FadeAlpha = 0f;

        Destroy(Fade);
        Fade = null;

        RaiseTransitionComplete();
    }

    /// <summary>
    /// Locks the spin button for a given number of seconds.
    /// </summary>
    /// <param name="delta">Time.</param>
    public void LockSpinButton(float delta) {
        // For example, a delta of 2 at Time.time 10 makes UISpin ignore presses until after 12.
        ValidSpinTime = Time.time + delta;
    }

    /// <summary>
    /// UI Spin button down.
    /// </summary>
    public void UISpin_Down() {
        // Any press cancels a running autospin and starts the hold timer.
        spinDown = true;
        lastSpinClick = Time.time;
        StartCoroutine(HoldSpin());
        Autospinning = false;
    }
  
    /// <summary>
    /// UI Spin button up.
    /// </summary>
    public void UISpin_Up() {
        // A short tap spins on release; if HoldSpin has already started autospin, the release adds
        // no extra spin.
        spinDown = false;

        if (!Autospinning)
            this.UISpin();
    }

    public IEnumerator HoldSpin() {
        // After one second, autospin starts only if the button is still down and the latest press
        // is at least 0.9 s old. For example, press at 0, release at 0.5 and press again at 0.8:
        // this coroutine sees 0.2 s and does nothing, and the one from the second press acts at
        // 1.8.
        yield return new WaitForSeconds(1f);
        if (spinDown && Time.time - lastSpinClick >= .9) {
            Autospinning = true;
            this.UISpin();
        }
        yield return null;
    }

    /// <summary>
    /// UI Spin button clicked.  If time invalid, nothing happens, otherwise call spin in the SlotMachineView.
    /// </summary>
    public void UISpin() {
        // The strict comparison means a press exactly at ValidSpinTime is still ignored.
        if (ValidSpinTime < Time.time) {
    
            UI.ClearTweensForSpin();
            
            this.CurrentScreen.GetComponent<SlotMachineView>().Spin();
        }
    }

    /// <summary>
    /// UI Transition confirm.
    /// </summary>
    public void UITransitionConfirm() {
        // Stops autospin and hides the shared dialog before running the stored approval, which
        // continues the transition.
        Autospinning = false;
        UI.TransitionDialog.SetActive(false);
        TransitionApproveAction();        
    }

    /// <summary>
    /// Finds the highest valid bet not above the current one, steps by direction, and clamps to the
    /// list; the scan assumes the bets are in ascending order.
    /// </summary>
    public double AdjustBet(int direction) {
        double oldBet = UserManager.Instance.User.BetAmount;

        List<Bet> validBets = this.CurrentScreen.GetComponent<SlotMachineView>().Config.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);

        int currentBetIndex = 0;
        // With bets 10, 20, 50 and 100 and a current bet of 30, the index stops at 1 (20). A
        // direction of +1 gives 50. A current bet of 5 gives -1, which the clamp lifts to 0 (10).
        for (int i = 0; i < validBets.Count; i++) {
            if (validBets[i].BetAmount > oldBet) {
                currentBetIndex = (i - 1);
                break;
            } else
            {
                currentBetIndex = i;
            }
        }

        currentBetIndex += direction;
        
        if (currentBetIndex < 0)
            currentBetIndex = 0;
        else if (currentBetIndex >= validBets.Count)
            currentBetIndex = validBets.Count - 1;

        return validBets[currentBetIndex].BetAmount;     
    }

    /// <summary>
    /// UI Bet +/- button.  If time invalid, nothing happens, otherwise check with UI if it's okay to add bet.  If so, add to bet.  Show reminder to bet high.
    /// </summary>
    public void UIAddBet() {
        // Every click clears animations and stops autospin, but the bet changes only while
        // secondary UI is enabled; the value from UserManager.SetBet becomes the new Bet.
        if (this.UI.UIAdjustmentsAllowed) {
            this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();

            this.Autospinning = false;

            if (this.SecondaryUIEnabled)
            {
                this.Bet = UserManager.Instance.SetBet(this.AdjustBet(1));
                StatsManager.Instance.LogEvent("clickChangeBet", new Dictionary<string, object>{{"direction", "increase"}});
                this.UI.ShowBetReminder();
            }
        }
    }

    /// <summary>
    /// UI Subtract bet.  If time invalid, nothing happens, otherwise check with UI if it's okay to remove bet.  If so, remove from bet.  Show reminder to bet high.
    /// </summary>
    public void UISubBet() {
        // Mirrors UIAddBet with a step of -1; the clamp in AdjustBet keeps the lowest bet at the
        // bottom.
        if (this.UI.UIAdjustmentsAllowed) {
            this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();

            this.Autospinning = false;

            if (this.SecondaryUIEnabled)
            {
                this.Bet = UserManager.Instance.SetBet(this.AdjustBet(-1));
                StatsManager.Instance.LogEvent("clickChangeBet", new Dictionary<string, object>{{"direction", "decrease"}});
                this.UI.ShowBetReminder();
            }
        }
    }

    public void LoadLobby() {
        this.UI.Modal = ModalMode.Off;
		Application.LoadLevel("LobbyLoader");
    }
    
    /// <summary>
    /// Resets bonus views as their visibility changes. A PickRandomBonusView is reset only when
    /// hidden, a DoubleOrNothingView only when shown, and the other listed bonus views on every
    /// toggle.
    /// </summary>
    public void ToggleVisibility(ScreenBehavior sb, bool value)
    {
        if (!value && sb is PickRandomBonusView)
        {
            (sb as PickRandomBonusView).Reset();
        }
        else if (sb is DealNoDealBonusView)
        {
            (sb as DealNoDealBonusView).Reset();
        }
        else if (sb is FindPairBonusView)
        {
            (sb as FindPairBonusView).Reset();
        }
        else if (sb is HiLoBonusView)
        {
            (sb as HiLoBonusView).Reset();
        }
        else if (value && sb is DoubleOrNothingView)
        {
            (sb as DoubleOrNothingView).Reset();
        }
        else if (sb is WheelBonusView)
        {
            (sb as WheelBonusView).Reset();
        }

        sb.gameObject.SetActive(value);
        
        // On show, the background is sent a message named by the screen's ScreenType, or
        // "DoubleOrNothing" for that view, so it can match the screen.
        if (value) {
            if (sb is DoubleOrNothingView) {
                this.Background.SendMessage("DoubleOrNothing", SendMessageOptions.DontRequireReceiver);
            } else {
                this.Background.SendMessage(sb.ScreenType, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Reads and writes the flag on the current screen's slots state machine, so it follows
    /// CurrentScreen.
    /// </summary>
    public bool Autospinning {
        get {
            return (this.CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() as SlotsStateMachine).Autospinning;
        }
        set {
            // An AutoSpinSlotsStateMachine gets the flag alone, without the button art or sleep
            // changes.
            if (!(this.CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() is AutoSpinSlotsStateMachine)) {
                if (value) {
                    this.UI.SetSpinButtonArt("slotmachine_button_spin_auto");
                    this.UI.CancelReenableSleep();                    
                    // Keeps the device awake during autospin; turning autospin off hands sleep
                    // back to the UI's re-enable timer.
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                } else {
                    this.UI.SetSpinButtonArt("slotmachine_button_spin");
                    this.UI.StartReenableSleep();                    
                }
            }

            (this.CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() as SlotsStateMachine).Autospinning = value;
        }
    }

    void OnApplicationQuit()
    {
        StatsManager.Instance.SessionEnd();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Resuming starts a new stats session and re-checks incentives and account links, while
        // pausing ends the session.
        if (!pauseStatus)
        {
            StatsManager.Instance.SessionStart();
            CheckIncentives();
            UserManager.Instance.LinkCheck();
        }
        else
        {
            StatsManager.Instance.SessionEnd();
        }
    }

    public void ShowAllPaylines() {
        if (CurrentScreen is SlotMachineView) {
            (CurrentScreen as SlotMachineView).ShowAllPaylines();
        }
    }

    public double Bet {
        get {
            return this.bet;
        }
        set {
            this.bet = value;

            if (this.CurrentScreen is SlotMachineView)
            {
                // The Exp symbol's pooled value is the payout scaled to this bet times the user's
                // exp multiplier; for example, a scaled count of 5 with a multiplier of 2 gives
                // 10.
                Payout exp = (this.CurrentScreen as SlotMachineView).Config.Payouts.Find((Payout p) => p.Symbol.Name == "Exp");
                if (exp != null)
                {
                    SymbolViewPool.Instance.ChangeExpValue(exp.GetScaledPayout(value, UserManager.Instance.User, 1).Count * UserManager.Instance.GetExpMultiplier());
                }
            }

            UI.Bet = this.bet;
        }
    }

    public void DisplayFreeSpinDialog(double amount) {
        UI.DisplayFreeSpinDialog(amount);
        
        AudioClip clip = Resources.Load("Audio/AdventureSlots_Sting_YouWonResults") as AudioClip;
        float clipTime = SlotsAudioManager.Instance.Play(clip);
        // Background audio is ducked for the sting's length plus 5 seconds.
        DuckBGAudio(5f + clipTime);
    }

    public void DuckBGAudio(float time) {
        this.Background.SendMessage("DuckBGAudio", time, SendMessageOptions.DontRequireReceiver);    
    }

    private void UI_OnShakeScreen() {
        this.CurrentScreen.Shake(0f);
    }

    private void UI_OnMusicPlayed(float musicLength) {
        DuckBGAudio(musicLength);
    }

    public void CheckIncentives() {
        List<Incentive> rewards = IncentiveManager.Instance.CollectRewards();

        bool giveCredits = false;
        // The nested breaks stop at the first reward that holds a resource named "Credits", the
        // only case that refreshes the credits display.
        foreach (Incentive incentive in rewards) {
            if (incentive.Reward != null && incentive.Reward.Count > 0) {
                foreach (Resource resource in incentive.Reward) {
                    if (resource.Name == "Credits") {
                        giveCredits = true;
                        break;
                    }
                }
                if (giveCredits) {
                    break;
                }
            }
        }

        if (giveCredits) {
            UI.UpdateCredits(UserManager.Instance.User.Credits, false);
            StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
        }

        // The user is saved on every check, whether or not anything was collected.
        UserManager.Instance.Save(true);

        StatsManager.Instance.QuickEvent("Incentives_Checked");
    }

    public bool TryRateAppFlow(double winMultiplier) {
        return UI.TryRateAppFlow(winMultiplier);
    }

    private void UI_OnDoubleOrNothing() {
        if (this.OnDoubleOrNothing != null) {
            this.OnDoubleOrNothing();
        }
    }

    public void ToggleDoubleOrNothing(bool visible) {
        // When the "DON" experiment returns 4, the button is hidden whatever the caller asked.
        if (UserManager.Instance.GetExperiment("DON") == 4) {
            visible = false;
        }

        this.UI.ToggleDoubleOrNothing(visible);
    }

    public void ToggleWatchToEarn(bool visible) {
        // Ineligibility forces the button hidden, and an impression is logged only when it is
        // actually shown.
        if (!AdManager.Instance.EligableForWatchToEarn()) {
            visible = false;
        }

        this.UI.ToggleWatchToEarn(visible);

        if (visible) {
            AdManager.Instance.LogEvent("watchToEarnButtonImpression", "megabet");
        }
    }

    public void ShowWatchToEarnDialog() {
        // Opens the dialog and switches the UI to dialog-modal mode so input behind it is blocked.
        UI.WatchToEarnDialog.Open("afterBonus", false);
        UI.Modal = ModalMode.Dialog;
    }
}
