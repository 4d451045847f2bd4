/*
 * Runs a double-or-nothing round on a spin's winnings. It starts the bonus machine in a choice
 * state seeded with the starting winnings and hides the UI, then waits for the bonus view to
 * complete and fades back to the main slot. When the fade completes, the round's total is clamped
 * so that the spin can lose at most its own credits. The total is then added to the last spin's
 * winnings, the win and credit displays are refreshed, and play returns to PlayingGameState.
 */
using UnityEngine;
using System;
using Engine;

public class DoubleGameState : GameState
{
    private double TotalWinnings;
    private double startingWinnings;
    
    /// <summary>
    /// Receives the winnings being risked; EnterState passes them on to the first choice state.
    /// </summary>
    public DoubleGameState(double winnings)
    {
        startingWinnings = winnings;
    }
    
    public override void EnterState()
    {
        base.EnterState();
        
        CurrentBonus.View.OnComplete += View_OnComplete;
        CurrentBonus.TransitionTo(new DoubleOrNothingChoiceState(startingWinnings, startingWinnings, 0));
        
        Game.UI.DeactivateUI();
    }

    void View_OnComplete()
    {
        CurrentBonus.View.OnComplete -= View_OnComplete;
        
        TotalWinnings = CurrentBonus.TotalWinnings;
        
        Game.TransitionComplete += Game_TransitionComplete;
        Game.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack);
        Game.TransitionMidway += Game_TransitionMidway;
    }

    void Game_TransitionMidway(object sender, EventArgs e)
    {
        Game.TransitionMidway -= Game_TransitionMidway;
        Game.UI.ActivateUI();
    }

    void Game_TransitionComplete(object sender, EventArgs e)
    {
        Game.TransitionComplete -= Game_TransitionComplete;
        
        double CurrWinnings = CurrentSlot.LastSpin.AllWinnings().SumResource("Credits");
        
        // if all winnings + total winnings calculated from the double ends up < 0, then the player is risking this spins winnings and more!
        if(CurrWinnings + TotalWinnings < 0)
        {
            // For example, spin credits of 100 and a round total of -150 sum to -50, which is
            // below zero, so the total becomes -100 and the spin nets zero.
            TotalWinnings = -CurrWinnings;
        }
        
        //Ensure we don't loose more credits than we gain from this spin even if it's a double.
        
        CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));
        // The sum is read again after the bonus winning was added, so the displayed win already
        // includes the double's result.
        Game.UI.UpdateWin(CurrentSlot.LastSpin.AllWinnings().SumResource("Credits"), false, false);
        Game.UI.UpdateCredits(UserManager.Instance.User.Credits, false);
        StateMachine.TransitionTo(new PlayingGameState());
        CurrentSlot.View.RaiseWaitComplete();
    }
    
    public override void ExitState()
    {
        Game.UI.ActivateUI();
        base.ExitState();
    }
}
