using System;
using Engine;

public class FinalizeSpinGameState : SlotsGameState 
{
	public FinalizeSpinGameState()
		: base()
	{
		
	}
	
	public override void EnterState()
	{
		base.EnterState();
		
		// Clean up animations.
		View.StopAnimations();
		
		// Free spin machine?
		if(this.StateMachine is AutoSpinSlotsStateMachine)
		{
			// Spin again if we can, otherwise we're done.
			if(SlotMachine.CanSpin(User.BetAmount, User))
			{                               
				View.SetReelSpinSpeed(SlotMachine.Config.SpinningSpeed);
				AttemptSpin();
			}
			else
			{
				this.StateMachine.TransitionTo(new FinishAutoSpin());
			}
		}
		else
		{
			this.GameLogic.UI.UpdateCredits(User.Credits);
            
			double credits = LastSpin.AllWinnings().SumResource("Credits");
			double normalizedMultiplier = (credits / LastSpin.BetAmount);
			
			// W2E Can we prompt the player to watch a w2e here? Are we cool with playing an intermission ad here?
			bool watchToEarn = false;
			if(AdManager.Instance.EligableForWatchToEarn())
			{
				// Watch-to-earn is offered only after a bonus win, with a full-screen ad ready and
				// the cooldown passed.
				if(LastSpin.Result.Winnings.Find((w) => { return w is BonusWinning; }) != null
					&& AdManager.Instance.HasFullScreenAdReady)
				{
					if(!UserManager.Instance.User.Dates.ContainsKey("PostBonusVideo")
						|| UserManager.Instance.User.Dates["PostBonusVideo"] < DateTime.UtcNow)
					{
						watchToEarn = true;
					}
				}
			}
			
			// If we're showing a post bonus video, audit to see if we should close down that autospin now.
			
			// Check to see if we should bring up rate dialog
			if(watchToEarn)
			{
				// Auto-spin stops first, so the dialog isn't followed by another spin.
				this.GameLogic.Autospinning = false;
				// Sets a 10-minute cooldown, e.g. shown at 12:00 UTC means eligible again after
				// 12:10.
				UserManager.Instance.User.Dates["PostBonusVideo"] = DateTime.UtcNow + TimeSpan.FromMinutes(10);
				this.GameLogic.ShowWatchToEarnDialog();
			}
			else if(this.GameLogic.TryRateAppFlow(normalizedMultiplier))
			{
				this.GameLogic.Autospinning = false;
			}
			
			// If we're still autospinning, continue. 
			if(Autospinning)
			{
				View.SetReelSpinSpeed(SlotMachine.Config.SpinningSpeed);
				AttemptSpin();
				
				// Work around for F&N bug, destroys game during doubles
				this.GameLogic.ToggleDoubleOrNothing(false);
			}
			// If we're not, return to idle state.
			else
			{
				this.StateMachine.TransitionTo(new IdleGameState());
			}
		}
	}
}
