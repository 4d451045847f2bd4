/*
 * Decides whether the last spin's credit winnings earn a big-win presentation. If total credits
 * are above zero, it picks a tier from the machine's bet-multiple thresholds, reports the total to
 * the highest-win leaderboard for any tier, and chooses a win sound. It then queues a single
 * totals animation, passing empty line and scatter lists, into PlayPostSpinAnimationGameState;
 * with no credits it goes straight to FinalizeSpinGameState.
 */
using System;
using System.Collections.Generic;
using Engine;

public class CheckForBigWinAnimationState : SlotsGameState
{
	public CheckForBigWinAnimationState()
		: base()
	{
		
	}
	
	public override void EnterState()
	{
		base.EnterState();
		
		List<SlotAnimation> anims = new List<SlotAnimation>();
		if(LastSpin.AllWinnings().SumResource("Credits") > 0)
		{
			BigWinType bigWin = BigWinType.Not;
			double credits = LastSpin.AllWinnings().SumResource("Credits");
			// A tier is tested only when its threshold is positive, and Mega and Ultra are checked
			// only after BigWin passes; Ultra is tested last, so it overrides Mega. Example: bet
			// 10, thresholds 5/10/20, credits 150 gives MegaWin.
			if(SlotMachine.Config.BigWinThreshold > 0
				&& credits > LastSpin.BetAmount * SlotMachine.Config.BigWinThreshold)
			{
				bigWin = BigWinType.BigWin;
				if(SlotMachine.Config.MegaWinThreshold > 0
					&& credits > LastSpin.BetAmount * SlotMachine.Config.MegaWinThreshold)
				{
					bigWin = BigWinType.MegaWin;
				}
				if(SlotMachine.Config.UltraWinThreshold > 0
					&& credits > LastSpin.BetAmount * SlotMachine.Config.UltraWinThreshold)
				{
					bigWin = BigWinType.EpicWin;
				}
			}
			
			if (bigWin != BigWinType.Not)
			{
				LeaderboardManager.Instance.ReportScore(System.Convert.ToInt32(LastSpin.AllWinnings().SumResource("Credits")), PlatformConstants.HIGHEST_WIN_LEADERBOARD_NAME);
			}
			
			string winSound = null;
			// Mega and Epic wins keep a null sound. Other wins use the first winning's symbol
			// match sound, or the config sound for credits and bet.
			if(bigWin != BigWinType.MegaWin && bigWin != BigWinType.EpicWin)
			{
				Winning mainWinning = null;
				if(LastSpin.Result.Winnings.Count > 0)
				{
					mainWinning = LastSpin.Result.Winnings[0];
				}
				
				if(mainWinning == null
					||  mainWinning.Payout == null
					|| mainWinning.Payout.Symbol == null
					|| string.IsNullOrEmpty(mainWinning.Payout.Symbol.MatchSound))
				{
					winSound = SlotMachine.Config.GetWinSound(LastSpin.AllWinnings().SumResource("Credits"), LastSpin.BetAmount);
				}
				else
				{
					winSound = mainWinning.Payout.Symbol.MatchSound;
				}
			}
			
			anims.Add(new AllWinningLinesAnimations(
               new List<WinningLine>(),
               new List<WinningScatter>(),
				LastSpin.AllWinnings().SumResource("Credits"), 
               false, 
               bigWin,
               winSound));
		}

		// The list is non-empty only when credits were above zero.
		if(anims.Count > 0)
		{
			this.StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(anims));
		}
		else
		{
			this.StateMachine.TransitionTo(new FinalizeSpinGameState());
		}
	}
	
	public override void ExitState()
	{
		base.ExitState();
	}
}
