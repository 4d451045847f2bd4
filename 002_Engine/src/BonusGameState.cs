/*
 * Runs a bonus round from the main slot game. On entry it subscribes to the bonus view's
 * completion event, starts the bonus state machine in the sub-state that matches the bonus
 * machine's type, and hides the main UI. When the view completes, it copies the bonus total and
 * fades back to the main slot. The UI comes back at the fade's midpoint. When the fade completes,
 * the total is added to the last spin as a bonus winning and play resumes.
 */
using UnityEngine;
using System;
using Engine;

public class BonusGameState : GameState
{
    /// <summary>
    /// Copied when the view completes, so that Game_TransitionComplete, which runs later, can still
    /// add it to the spin.
    /// </summary>
    private double TotalWinnings;
    /// <summary>
    /// Kept so that ExitState unsubscribes from the same view object that EnterState subscribed to.
    /// </summary>
    private IBonusView BonusView;
    
    public override void EnterState()
    {
        base.EnterState();
        
        BonusView = CurrentBonus.View;
        BonusView.OnComplete += View_OnComplete;
        
        // A bonus machine of any other type starts no sub-state, so OnComplete never fires and
        // this state only ends on a transition from elsewhere; ExitState then unsubscribes.
        if (CurrentBonus.Machine is PickRandomBonusMachine)
        {
            CurrentBonus.TransitionTo(new PickRandomGameState());
        }
        else if (CurrentBonus.Machine is DealNoDealBonusMachine)
        {
            CurrentBonus.TransitionTo(new StartDealNoDealState());
        }
        else if (CurrentBonus.Machine is FindPairBonusMachine)
        {
            CurrentBonus.TransitionTo(new FindPairGameState());
        }
        else if (CurrentBonus.Machine is HiLoBonusMachine)
        {
            CurrentBonus.TransitionTo(new StartHiLoState());
        }
        else if (CurrentBonus.Machine is WheelBonusMachine)
        {
            CurrentBonus.TransitionTo(new WheelGameState());
        }
        
        Game.UI.DeactivateUI();
    }

    void View_OnComplete()
    {
        CurrentBonus.View.OnComplete -= View_OnComplete;
        
        TotalWinnings = CurrentBonus.TotalWinnings;
        
        Game.TransitionComplete += Game_TransitionComplete;
        Game.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack);
        Game.TransitionMidway += Game_TransitionMidway;
        AdManager.Instance.TriggerAdHook("during_bonus_end_transition");
        AdManager.Instance.WaitingForPostBonusAd = true;
    }

    void Game_TransitionMidway(object sender, EventArgs e)
    {
        Game.TransitionMidway -= Game_TransitionMidway;
        Game.UI.ActivateUI();
    }

    void Game_TransitionComplete(object sender, EventArgs e)
    {
        Game.TransitionComplete -= Game_TransitionComplete;
        // The bonus total becomes one more entry in the last spin's winnings, so it is counted
        // with that spin's result.
        CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));
        StateMachine.TransitionTo(new PlayingGameState());
        CurrentSlot.View.RaiseWaitComplete();
    }
    
    public override void ExitState()
    {
        // Removing a handler that View_OnComplete has already removed is a no-op in C#, so this is
        // harmless on either exit path.
        BonusView.OnComplete -= View_OnComplete;
        Game.UI.ActivateUI();
        base.ExitState();
    }
}
