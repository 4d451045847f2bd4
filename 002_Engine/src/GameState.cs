/*
 * Drives the top-level flow between lobby, regular play and free spins as states of
 * GameStateMachine, reaching the current screen's slot or bonus machine through GameLogic.
 * PlayingGameState listens to the slot view for free-spin, bonus and double events and to
 * GameLogic for lobby requests. When a feature fires, it drops the slot-view handlers, starts a
 * screen transition and, on TransitionComplete, moves to the matching state. FreeSpinGameState
 * lets the slot's own machine spin until the view reports it cannot afford a spin, then returns to
 * play with the free-spin total added as a BonusWinning.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Engine;

/// <summary>
/// Base for top-level states. CurrentSlot and CurrentBonus are null whenever the current screen
/// machine is not of that type, and TransitionComplete is an empty hook for states to override.
/// </summary>
public class GameState : State
{
    public GameStateMachine GameStateMachine
    {
        get { return StateMachine as GameStateMachine; }
    }

    public GameLogic Game
    {
        get { return (StateMachine as GameStateMachine).Game; }
    }

    public SlotsStateMachine CurrentSlot
    {
        get { return Game.CurrentScreenStateMachine as SlotsStateMachine; }
    }

    public BonusStateMachine CurrentBonus
    {
        get { return Game.CurrentScreenStateMachine as BonusStateMachine; }
    }

    public LobbyLogic Lobby
    {
        get { return (StateMachine as GameStateMachine).Lobby; }
    }

    public virtual void TransitionComplete()
    {

    }
}

public class InitLoadingGameState : GameState
{
    
}

public class LobbyGameState : GameState
{

    public override void EnterState()
    {
        base.EnterState();
        Lobby.ReloadLobby += Lobby_ReloadLobby;
    }

    void Lobby_ReloadLobby()
    {
        StateMachine.TransitionTo(new InitLoadingGameState());
    }

    /// <summary>
    /// When the lobby's screen transition finishes, play begins; a lobby reload instead restarts
    /// from InitLoadingGameState.
    /// </summary>
    public override void TransitionComplete()
    {
        StateMachine.TransitionTo(new PlayingGameState());
    }

    public override void ExitState()
    {
        Lobby.ReloadLobby -= Lobby_ReloadLobby;
        base.ExitState();
    }


}
public class PlayingGameState : GameState
{
    /// <summary>
    /// Credits won on the last spin, captured when double is chosen and handed to DoubleGameState
    /// once the transition completes.
    /// </summary>
    double winningsForDouble;

    public override void EnterState()
    {
        base.EnterState();

        CurrentSlot.View.OnFreeSpin += CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound += View_OnBonusRound;
        CurrentSlot.View.OnDouble += View_OnDouble;
        Game.OnGotoLobby += Game_OnGotoLobby;
        Game.OnDirectSlotJump += Game_OnDirectSlotJump;

        Game.UI.UIAdjustmentsAllowed = true;
    }

    /// <summary>
    /// All three slot-view handlers are removed first, so a second feature event cannot start
    /// another transition while this one runs.
    /// </summary>
    void View_OnDouble(object sender, System.EventArgs e)
    {
        CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
        CurrentSlot.View.OnDouble -= View_OnDouble;

        // Only the Credits entries of the last spin's winnings are summed to form the
        // double-or-nothing stake.
        winningsForDouble = ResourceEx.SumResource(CurrentSlot.LastSpin.AllWinnings(), "Credits");
       
        (Game.DoubleOrNothing as DoubleOrNothingView).UpdatePrompts(winningsForDouble);

        Game.Transition(TransitionTarget.Double, TransitionType.FadeBlack, null);
        Game.TransitionMidway += Game_TransitionMidway;
        Game.TransitionComplete += Double_TransitionComplete;
    }

    void View_OnBonusRound(object sender, System.EventArgs e)
    {
        CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
        CurrentSlot.View.OnDouble -= View_OnDouble;

        Game.Transition(TransitionTarget.Bonus, TransitionType.FadeBlack, new TouchToBeginTransitionDialog());
        Game.TransitionMidway += Game_TransitionMidway;
        Game.TransitionComplete += Bonus_TransitionComplete;

        StatsManager.Instance.FTUEBonus();
    }

    void Double_TransitionComplete(object sender, System.EventArgs e)
    {
        Debug.Log("TRANSITION COMPLETE TO DOUBLE");

        // OnGotoLobby stays subscribed until the transition finishes; OnDirectSlotJump until the
        // state exits.
        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.TransitionComplete -= Double_TransitionComplete;

        StateMachine.TransitionTo(new DoubleGameState(winningsForDouble));
    }
    /// <summary>
    /// Shared by the double and bonus paths; it unsubscribes itself, so it runs once per
    /// transition.
    /// </summary>
    void Game_TransitionMidway(object sender, System.EventArgs e)
    {
        Game.TransitionMidway -= Game_TransitionMidway;
        Game.UI.DeactivateUI();
    }
    void Bonus_TransitionComplete(object sender, System.EventArgs e)
    {
        Debug.Log("TRANSITION COMPLETE TO BONUS");

        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.TransitionComplete -= Bonus_TransitionComplete;

        StateMachine.TransitionTo(new BonusGameState());
    }

    /// <summary>
    /// Buffs for this slot's config name and bet resource are cleared before the lobby loads, and
    /// the state then restarts from InitLoadingGameState.
    /// </summary>
    void Game_OnGotoLobby(object sender, System.EventArgs e)
    {
        UserManager.Instance.User.BuffManager.ClearBuffs( this.CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource );
        Debug.Log("Going");
        Game.LoadLobby();
        
        Debug.Log("Gone");
        StateMachine.TransitionTo(new InitLoadingGameState());
        Debug.Log("Done Transitioning");
    }

    void CurrentSlot_OnFreeSpin(object sender, System.EventArgs e)
    {
        Debug.Log("FREE SPIN TIME");

        CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
        CurrentSlot.View.OnDouble -= View_OnDouble;

        // One named slot shows a pick-reward dialog built from the buff manager's picked and
        // unpicked values; every other slot uses touch-to-begin.
        if (CurrentSlot.SlotMachine.Config.Name == "TempleGates")
        {
            string pickValue;
            List<string> unpickValue;
            UserManager.Instance.User.BuffManager.BuildBuffForTempleGatesFreespin(out pickValue, out unpickValue);

            Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhite, new PickRewardTransitionDialog() { PickedValue = pickValue, UnpickedValue = unpickValue });
        }
        else
        {
            Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhite, new TouchToBeginTransitionDialog());
        }

        Game.TransitionComplete += FreeSpin_TransitionComplete;
        Game.TransitionMidway += FreeSpin_TransitionMidway;

        StatsManager.Instance.FTUEFreeSpin();
    }

    /// <summary>
    /// Shows the FreeSpin resource count, converted to an int, at the transition's midpoint, then
    /// unsubscribes so it runs only once.
    /// </summary>
    void FreeSpin_TransitionMidway(object sender, System.EventArgs e)
    {
        Game.TransitionMidway -= FreeSpin_TransitionMidway;
        Game.UI.ShowFreeSpinCount(Convert.ToInt32(UserManager.Instance.User.GetResource("FreeSpin").Count));
    }

    void FreeSpin_TransitionComplete(object sender, System.EventArgs e)
    {
        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.TransitionComplete -= FreeSpin_TransitionComplete;

        StateMachine.TransitionTo(new FreeSpinGameState());
    }
    
    /// <summary>
    /// A direct jump goes to LobbyGameState instead of reloading, and clears the current slot's
    /// buffs first.
    /// </summary>
    void Game_OnDirectSlotJump(object sender, System.EventArgs e)
    {
        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.OnDirectSlotJump -= Game_OnDirectSlotJump;

        UserManager.Instance.User.BuffManager.ClearBuffs(this.CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);
        StateMachine.TransitionTo(new LobbyGameState());
    }

    
    /// <summary>
    /// Clears the UI flag set on entry. OnDirectSlotJump is removed here because none of the
    /// feature transition handlers remove it.
    /// </summary>
    public override void ExitState()
    {
        Game.OnDirectSlotJump -= Game_OnDirectSlotJump;
        Game.UI.UIAdjustmentsAllowed = false;
        base.ExitState();
    }
}
public class FreeSpinGameState : GameState
{
    /// <summary>
    /// Copy of the slot machine's free-spin total, taken when spinning stops and used once the
    /// transition back completes.
    /// </summary>
    double TotalWinnings;

    public FreeSpinGameState()
    {
    }

    /// <summary>
    /// Zeroes the win display and the auto-spin total, then starts spinning on the slot's own
    /// machine; the round continues until the view raises OnCannotAffordSpin.
    /// </summary>
    public override void EnterState()
    {
        base.EnterState();

        Game.UI.UpdateWin(0, false, false);

        (CurrentSlot as AutoSpinSlotsStateMachine).TotalWinnings = 0;
        (CurrentSlot as AutoSpinSlotsStateMachine).View.OnCannotAffordSpin += FreeSpinGameState_OnCannotAffordSpin;

        (CurrentSlot as AutoSpinSlotsStateMachine).TransitionTo(new SpinningGameState());
    }

    /// <summary>
    /// The total is read before the transition so Game_TransitionComplete can still use it. Sticky
    /// symbols and buffs are cleared, and the ad hooks are set up for the post-bonus ad.
    /// </summary>
    void FreeSpinGameState_OnCannotAffordSpin(object sender, System.EventArgs e)
    {
        TotalWinnings = (CurrentSlot as AutoSpinSlotsStateMachine).TotalWinnings;

        (CurrentSlot as AutoSpinSlotsStateMachine).View.WipeStickySymbols();
        UserManager.Instance.User.BuffManager.ClearBuffs(this.CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);
        (CurrentSlot as AutoSpinSlotsStateMachine).View.OnCannotAffordSpin -= FreeSpinGameState_OnCannotAffordSpin;
        
        Game.TransitionMidway += Game_TransitionMidway;
        Game.Transition(TransitionTarget.MainSlot, TransitionType.FlashWhite, null);
        Game.TransitionComplete += Game_TransitionComplete;

        AdManager.Instance.TriggerAdHook("during_bonus_end_transition");
        AdManager.Instance.WaitingForPostBonusAd = true;
    }

    void Game_TransitionMidway(object sender, System.EventArgs e)
    {
        Game.UI.HideFreeSpinCount();
        Game.TransitionMidway -= Game_TransitionMidway;
    }

    /// <summary>
    /// The free-spin total is appended to the last spin's winnings before play resumes.
    /// RaiseWaitComplete comes after TransitionTo, so PlayingGameState's view handlers are attached
    /// before the slot continues.
    /// </summary>
    void Game_TransitionComplete(object sender, System.EventArgs e)
    {
        Game.TransitionComplete -= Game_TransitionComplete;
        CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));
        StateMachine.TransitionTo(new PlayingGameState());

        CurrentSlot.View.RaiseWaitComplete();
    }

    public override void ExitState()
    {
        base.ExitState();
    }


}
