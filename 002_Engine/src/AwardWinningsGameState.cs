using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

// State for processing and awarding winnings, This healper function is also used
// for calculating the length of time the ui should be locked for: and for 
// holding off the tranistion to processing another spin.
public class AwardWinningsGameState : SlotsGameState 
{
	public AwardWinningsGameState()
		: base()
	{
		
	}
	
	public override void EnterState()
	{
		// Every spin's credit total is added here, including zero, so the free-spin summary in
		// FinishAutoSpin sees the sum of all spins in the round.
		if(this.StateMachine is AutoSpinSlotsStateMachine)
		{
			(this.StateMachine as AutoSpinSlotsStateMachine).TotalWinnings 
				+= LastSpin.AllWinnings().SumResource("Credits");
		}
		
		base.EnterState();
		
		float uiLockEndTime = 0f;
		
		// Set show level up to false for auto spins it does not matter wether or not we grant levelups.
		bool showLevelUp = false;
		
		// Level-ups are only checked and shown outside the free-spin machine. Inside a free-spin
		// round showLevelUp stays false.
		if(!(this.StateMachine is AutoSpinSlotsStateMachine))
		{            
			// Look for a level up.
			showLevelUp = User.CheckLevelUp();
			if(showLevelUp)
			{
				StatsManager.Instance.EndTimedEvent("levelUp");
				
				StatsManager.Instance.LogEvent("levelUp", new Dictionary<string, object>(){
					{"level", User.Level.LevelNum.ToString()}
				}, true, 0, true);
				
				StatsManager.Instance.Milestone("level_" + User.Level.LevelNum);
				
				if(User.Level.CreditGrant > 0)
				{
					UserManager.Instance.User.Stats.TrackInflow("levelUp", User.Level.CreditGrant);
				}
				
				this.GameLogic.UI.UpdateCredits(User.Credits);
			}
		}
		
		// Grab a list of animations, note we don't even remotely trust this api
		// to actually keep any state information, so do not strive to track it
		// beyond this function call.
		List<SlotAnimation> anims = BuildAnimations(showLevelUp);
		
		// If we found any animations to play, push onto the state stack, other wise we're
		// done here
		if(anims.Count > 0)
		{
			// Only Mega and Epic tiers count here, so BigWin and FiveOfAKind never trigger the
			// big-win FTUE.
			bool isBigWin = anims.Find((a) => {
				return a is AllWinningLinesAnimations 
					&& (((AllWinningLinesAnimations)a).BigWin == BigWinType.MegaWin 
						|| ((AllWinningLinesAnimations)a).BigWin == BigWinType.EpicWin);    
			}) != null;
			
			// Play the big win FTUE
			if(isBigWin)
			{
				StatsManager.Instance.FTUEBigWin();
			}
			
			// Transition to the next state.
			this.StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(anims));
			
			// Estimate how long requested ui locks will take.
			foreach(SlotAnimation anim in anims)
			{
				// The lock is the sum of every queued animation's UILockTime, e.g. 0 + 1.5 + 2.0
				// gives 3.5.
				uiLockEndTime += anim.UILockTime;
			}
			this.GameLogic.LockSpinButton(uiLockEndTime);
			
			if(!(this.StateMachine is AutoSpinSlotsStateMachine))
			{
				// Winnings are tracked as inflow under this machine's config name, and only
				// outside free spins.
				UserManager.Instance.User.Stats.TrackInflow(SlotMachine.Config.Name, LastSpin.AllWinnings().SumResource("Credits"));
			}
		}
		else
		{
			View.SaveUser();
			this.StateMachine.TransitionTo(new FinalizeSpinGameState());
		}
	}
	
	// Helper function for building the ordered list of animations we
	// will need to play.
	public List<SlotAnimation> BuildAnimations(bool levelUp)
	{
		// The order of entries here is the order they play. WaitForBlockingDialog is always first.
		List<SlotAnimation> ret = new List<SlotAnimation>();
		
		// Attempt to defer any animations until an existing one is dismissed
		ret.Add(new WaitForBlockingDialog());
		
		// Shifting animation to kick off the reel expanding
		// And animation for shifting the reels
		bool needsChange = false;
		// A single nonzero shift selects the shifting animation. An empty or all-zero list falls
		// back to NoShiftReelsAnimation.
		foreach(int shift in LastSpin.Result.PositionShifts)
		{
			if(shift != 0)
			{
				needsChange = true;
				break;
			}
		}
		if(needsChange)
		{
			// Reel expand
			ret.Add(new ShiftReelsAnimation(LastSpin.Result.PositionShifts));
		}
		else
		{
			ret.Add(new NoShiftReelsAnimation());
		}
		
		// Exp for freespin type machines
		var fsExps = LastSpin.Result.Winnings.FindAll( (w) => {
			return (w is WinningIndependantScatter) && w.Payout.RewardType == "Exp" && !((WinningIndependantScatter)w).DoubleExpAdded;
		});
		// Only the first exp grant drives the exp bar. Later grants clear this flag.
		bool expAdded = true;
		// Running exp for the spin, e.g. base spin exp 10 plus scatter grants of 5 and 20 gives
		// 35, stored as Single_Spin_Diamonds.
		double expTotal = LastSpin.Result.SpinExp; //Add in base spin Exp
		foreach(var fse in fsExps)
		{
			ret.Add(new ExpGrantAnimation() {
				Item = (WinningIndependantScatter)fse,
				Count = fse.Payout.GetScaledPayout(LastSpin.BetAmount, User, 1.0).Count,
				TriggerExpBar = expAdded,
				DoubleExp = false
			});
			expAdded = false;
			expTotal += fse.Payout.GetScaledPayout(LastSpin.BetAmount, User, 1.0).Count;
		}        

		// Level up animation if needed
		if(levelUp)
		{
			ret.Add(new ShowLevelUpDialogAnimation() {
				Level = User.Level
			});
		}
		
		// Sticky outros (One per spin, on the first one found)
		if(!string.IsNullOrEmpty(SlotMachine.Config.StickyPattern))
		{
			List<StickySymbolBuff> stickyBuffs = new List<StickySymbolBuff>();
			var buffs = User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
			foreach(var buff in buffs)
			{
				if(buff is StickySymbolBuff)
				{
					stickyBuffs.Add(buff as StickySymbolBuff);
				}
			}
			
			// If any sticky buff is still unanimated, all of them play the apply animation and are
			// flagged at once. Otherwise the existing stickies are only locked.
			if(stickyBuffs.Find((s) => { return s.Animated == false; }) != null)
			{
				ret.Add(new ApplyStickySymbolsAnimation(){
					Stickies = stickyBuffs
				});
				
				// Flag these buffs as animated so we don't play it anymore.
				foreach(var sb in stickyBuffs)
				{
					// This flag is set while the list is being built, before the animation
					// actually plays.
					sb.Animated = true;
				}
			}
			else if(stickyBuffs.Count > 0)
			{
				ret.Add(new LockStickySymbolsAnimation(){
					Stickies = stickyBuffs
				});
			}
		}
		
		// Hidden Wild Swaps
		List<SymbolWithPosition> swaps = new List<SymbolWithPosition>();
		foreach(var win in LastSpin.Result.Winnings)
		{
			if(win is WinningLine)
			{
				var line = win as WinningLine;
				for(int i = 0; i < line.Symbols.Count; i++)
				{
					var sym = line.Symbols[i];
					// Only symbols inside the paid run (index below Payout.Count) are swapped.
					// Positions already collected from another line are skipped.
					if(line.Payout.Count > i 
						&& sym.Symbol.Type == "HiddenWild" 
						&& swaps.Find((s) => { return s.x == sym.x && s.y == sym.y; }) == null
					)
					{
						swaps.Add(sym);
					}
				}
			}
		}
		if(swaps.Count > 0)
		{
			ret.Add(new SwapSymbolAnimation(swaps));
		}
		
		// And finally, big wins/winning lines.
		var creditWins = LastSpin.Result.Winnings.FindAll( (w) =>  {
			return (w is WinningLine || w is WinningScatter) 
				&& w.Payout.RewardType == "Credits";
		});
		
		// The filter above keeps only Credits, so in practice this sorts by Amount, largest first.
		creditWins.Sort((a, b) => {
			if(a.Payout.RewardType == b.Payout.RewardType)
			{
				return -a.Payout.Amount.CompareTo(b.Payout.Amount);
			}
			else if(a.Payout.RewardType == "Credits")
			{
				return -1;
			}
			else
			{
				return 1;
			}
		});

		// Big Wins		
		bool wins = false;
		
		List<WinningLine> winningLines = new List<WinningLine>();
		List<WinningScatter> winningScatters = new List<WinningScatter>();
		
		bool isFiveOfAKind = false;
		foreach(var win in creditWins)
		{
			if(win is WinningLine)
			{
				winningLines.Add(win as WinningLine);
				
				// Exactly five matching symbols marks five of a kind.
				if ((win as WinningLine).Payout.Count == 5)
				{
					isFiveOfAKind = true;
				}
			}
			else if(win is WinningScatter)
			{
				winningScatters.Add(win as WinningScatter);
			}
		}
		
		// Whether the spin won is decided from all winnings, not just the lines and scatters in
		// creditWins.
		if(LastSpin.AllWinnings().SumResource("Credits") > 0)
		{
			wins = true;
			
			bool isAutoSpin = false;
			if(this.StateMachine is AutoSpinSlotsStateMachine)
			{
				isAutoSpin = true;
			}
			
			BigWinType bigWin = BigWinType.Not;
			double credits = LastSpin.AllWinnings().SumResource("Credits");
			// Tiers are multiples of the bet, and a threshold of 0 disables that tier. Example:
			// bet 100 with thresholds 10/25/50 and credits 3000 gives MegaWin (above 2500, not
			// above 5000). Epic is checked after Mega, so it wins when both pass.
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
			
			// Five of a kind overrides any tier, Epic included.
			if (isFiveOfAKind)
			{
				bigWin = BigWinType.FiveOfAKind;
			}
			
			if (bigWin != BigWinType.Not)
			{
				// Convert.ToInt32 rounds the double credit total to the nearest integer.
				LeaderboardManager.Instance.ReportScore(System.Convert.ToInt32(LastSpin.AllWinnings().SumResource("Credits")), PlatformConstants.HIGHEST_WIN_LEADERBOARD_NAME);
			}
			
			string winSound = null;
			// Mega and Epic wins get no win sound.
			if(bigWin != BigWinType.MegaWin && bigWin != BigWinType.EpicWin)
			{
				// The sound comes from the first entry of the unsorted result list. If that has no
				// match sound, the config picks one from credits and bet.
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
			
			// Update the UI with current winnings, this does sound, lights ect.
			ret.Add(new AllWinningLinesAnimations(
               winningLines, 
               winningScatters, 
				LastSpin.AllWinnings().SumResource("Credits"), 
               isAutoSpin, 
               bigWin,
               winSound));
			
			// Win as a multiple of the bet, e.g. 500 credits on a 50 bet gives 10.
			double normalizedMultiplier = (credits / LastSpin.BetAmount);
			UserManager.Instance.SetQuestResource("Single_Spin_Multiplier", normalizedMultiplier, false);
			UserManager.Instance.SetQuestResource("Single_Spin_Absolute", credits, false);
			UserManager.Instance.SetQuestResource(SlotMachine.Config.Name + "_Credits_Earned", credits, true);
			
			// Any post bonus videos should go here
			if(AdManager.Instance.WaitingForPostBonusAd)
			{
				// The flag is cleared while the list is built, so the ad is queued once.
				AdManager.Instance.WaitingForPostBonusAd = false;
				ret.Add(new ShowPostWinAd());
			}
		}
		
		
		// Individual wins.
		if(!Autospinning)
		{
			foreach(Winning win in creditWins)
			{
				if(win is WinningLine)
				{
					ret.Add(new WinningLineAnimation(win as WinningLine, LastSpin.BetAmount, User));
				}
				else if(win is WinningScatter)
				{
					ret.Add(new WinningScatterAnimation(win as WinningScatter, LastSpin.BetAmount, User));
				}
			}
		}

		
		// Spacer animation.
		if(!wins)
		{
			// Losing spins get a short pause only while spinning automatically.
			if(Autospinning || this.StateMachine is AutoSpinSlotsStateMachine)
			{
				ret.Add(new SpacerAnimation(0.4f));
			}
		}
		
		// Update quest system for number concurrent losses and wins.
		if(wins)
		{
			// A win or loss sets the opposite streak counter back to 0.
			UserManager.Instance.SetQuestResource("Concurrent_Win", 1, true);
			UserManager.Instance.SetQuestResource("Concurrent_Loss", 0, false);
			
			if(!(this.StateMachine is AutoSpinSlotsStateMachine))
			{
				// Double-or-nothing is offered only outside the free-spin machine.
				this.GameLogic.ToggleDoubleOrNothing(true);
				this.GameLogic.ToggleWatchToEarn(false);
			}
		}
		else
		{
			UserManager.Instance.SetQuestResource("Concurrent_Loss", 1, true);
			UserManager.Instance.SetQuestResource("Concurrent_Win", 0, false);
		}
		
		// Track the remaining non wincredit exp for FTUE win events.
		UserManager.Instance.SetQuestResource("Single_Spin_Diamonds", expTotal);
		
		return ret;
	}
}
