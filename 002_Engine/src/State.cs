/*
 * Defines the slot game's state flow. Each state subscribes to view and UI events on entry,
 * unsubscribes on exit, and moves the owning state machine on to the next state. A manual spin
 * goes from Idle to Spinning, which computes the spin and schedules the first stop. StopSpinning
 * schedules a stop timer for each reel, with anticipation effects, and moves to CheckBonus once
 * every reel reports completion. CheckBonus either plays a trigger animation and then waits for
 * the view, or goes straight to awarding winnings. SlotsGameState gives these states shortcuts
 * into their SlotsStateMachine, plus shared bet and double-or-nothing logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Active marks whether this state is the current one, so timer callbacks that fire after a
/// transition can tell they are stale and do nothing.
/// </summary>
public class State {
	
	public State() {
	}
	
	/// <summary>
	/// StateMachine.TransitionTo sets this just before calling EnterState, so it is still null
	/// inside a state's constructor.
	/// </summary>
	public StateMachine StateMachine { get; set; }
	
	public bool Active = false;
	
	public virtual void EnterState()
	{
		Active = true;
	}
	public virtual void ExitState()
	{
		Active = false;
	}
}

public class SlotsGameState : State
{
    public SlotsGameState() 
    {
    }
    
    /// <summary>
    /// Each shortcut casts StateMachine to SlotsStateMachine, so a slot state must run inside one
    /// (or a subclass of it), or the access throws.
    /// </summary>
    public Engine.SlotMachine SlotMachine
	{
		get
		{
			return ((SlotsStateMachine)StateMachine).SlotMachine;
		}
	}
	
	public SlotMachineView View
	{
		get
		{
			return ((SlotsStateMachine)StateMachine).View;
		}
	}
		
	public Engine.Spin LastSpin
	{
		get
		{
			return ((SlotsStateMachine)StateMachine).LastSpin;
		}
		set
		{
			((SlotsStateMachine)StateMachine).LastSpin = value;
		}
	}
	
	public Engine.User User
	{
		get
		{
			return ((SlotsStateMachine)StateMachine).User;
		}
	}
	
	/// <summary>
	/// Returns the machine's UI property, which is typed as GameLogic.
	/// </summary>
	public GameLogic GameLogic
	{
		get
		{
			return ((SlotsStateMachine)StateMachine).UI;
		}
	}
	
	public bool Autospinning
	{
		get
		{
			return ((SlotsStateMachine)StateMachine).Autospinning;
		}
	}
	
    /// <summary>
    /// Autospin machines skip the bet check and spin at once. Otherwise the bet is lowered if
    /// needed before spinning; if no bet is affordable, the out-of-credits dialog is shown, the
    /// event is logged and the game returns to idle.
    /// </summary>
    public void AttemptSpin()
    {
        if(StateMachine is AutoSpinSlotsStateMachine)
        {
            StateMachine.TransitionTo(new SpinningGameState());
        }
        else
        {
            double newBet;
    		// Reduce bet if the player wouldn't have enough credits for it
            if(AutoAdjustBet(out newBet))
            {
                // GameLogic.Bet takes the value that SetBet returns, not newBet directly.
                GameLogic.Bet = UserManager.Instance.SetBet(newBet);
                StateMachine.TransitionTo(new SpinningGameState());
            }
            else
            {
                GameLogic.UI.DisplayOutOfCreditsDialog();
                
                // Track the out of credits event.
                StatsManager.Instance.LogEvent("outOfCredits", new Dictionary<string, object> {
                    {"level", User.Level.LevelNum.ToString()},
                });
                
                StateMachine.TransitionTo(new IdleGameState());
            }
        }
    }
    
    /// <summary>
    /// Returns the current bet if credits cover it. Otherwise it scans the level's bets and stops
    /// at the first one above credits, taking the bet before it. With bets 10, 50 and 100 and 60
    /// credits, it returns 50. With 5 credits the index is -1 and it returns false. If credits
    /// cover every bet, the last bet is chosen. The scan only finds the largest affordable bet when
    /// the list is in ascending order.
    /// </summary>
    public bool AutoAdjustBet(out double newValue)
	{
		double currentBet = UserManager.Instance.User.BetAmount;
		newValue = 0;
		
		if (currentBet > UserManager.Instance.User.Credits)
		{
			// Find lower bet
			List<Bet> available = SlotMachine.Config.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
			
			double credits = UserManager.Instance.User.Credits;
			
			int newIndex = 0;
			for(int i=0;i<available.Count;i++)
			{
				if (available[i].BetAmount > credits)
				{
					newIndex = i-1;
					break;
				}
				newIndex = i;	
			}
			
			// Reached when the very first bet already exceeds the credits.
			if (newIndex < 0)
				return false;
			
			newValue = available[newIndex].BetAmount;
			return true;
		}
		
		newValue = currentBet;
		return true; // Current Bet is fine
	}
	
	/// <summary>
	/// Turns off the double-or-nothing toggle, turns on watch-to-earn and tells the view to start
	/// the double. The machine then waits until the view raises its wait-complete event, as
	/// DoubleGameState does through RaiseWaitComplete, before checking for a big-win animation.
	/// </summary>
	public void TriggerDoubleOrNothing()
	{
        GameLogic.ToggleDoubleOrNothing(false);
        GameLogic.ToggleWatchToEarn(true);
		View.RaiseDouble();
		StateMachine.TransitionTo(new WaitGameState(new CheckForBigWinAnimationState()));
	}
}

public class IdleGameState : SlotsGameState
{
	public IdleGameState() {
	}
	
	public override void EnterState()
	{
		// Drag mode is enabled only while idle; SpinningGameState turns it off.
		View.DragModeEnabled = true;
		View.OnSpin += UIBridge_Spin;
		GameLogic.OnDoubleOrNothing += TriggerDoubleOrNothing;
        
        // If no buff, allow secondary UI
        if(UserManager.Instance.User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource).Find(b => b is MeltingStickySymbolBuff) == null)
            GameLogic.SecondaryUIEnabled = true;
        
        base.EnterState();
	}
	
	public override void ExitState()
	{
		// Removing by the method still works, because delegates with the same target and
		// method are equal.
		View.OnSpin -= UIBridge_Spin;
		GameLogic.OnDoubleOrNothing -= TriggerDoubleOrNothing;
		GameLogic.SecondaryUIEnabled = false;
		base.ExitState();
	} 

	/// <summary>
	/// On an autospin machine a spin press does nothing here.
	/// </summary>
	void UIBridge_Spin(object sender, System.EventArgs e)
	{
	    if (!(StateMachine is AutoSpinSlotsStateMachine))
	    {
	        AttemptSpin();
	        
	    }
	}
}

public class SpinningGameState : SlotsGameState
{
	public SpinningGameState() {
	}
	
	/// <summary>
	/// The first-stop timer and the reel spin start before the result is computed. This works
	/// because LastSpin is assigned synchronously here, before any timer can move on to the stop
	/// state that reads it.
	/// </summary>
	public override void EnterState()
	{
		View.DragModeEnabled = false;
		GameLogic.LockSpinButton(0.2f);
    		GameLogic.ToggleDoubleOrNothing(false);
		View.OnSpin += UIBridge_Spin;
		View.OnReelTouched += UIBridge_ReelTouched;
		
		// Calls TimerComplete after the configured delay. If the player has already forced a stop,
		// this state is inactive by then and the callback does nothing.
		View.AddTimerEntry(SlotMachine.Config.SpinTimeBeforeFirstStop, TimerComplete);
		View.StartSpinningAllReels();
		View.SpinningStarted();
		
		base.EnterState();
		
		// Captured before SlotMachine.Spin runs; manual spins display this value as the credit
		// balance.
		double CreditsAfterBetSpent = User.Credits - User.BetAmount;
		
		if (!(StateMachine is AutoSpinSlotsStateMachine))
		{        
			UserManager.Instance.User.Stats.TrackOutflow(SlotMachine.Config.Name, User.BetAmount);
    		}
    	
    		// Read before the spin, so the exp display can be set to the old value plus this
    		// spin's SpinExp.
    		double oldExp = User.Exp;
    	
    		int luckAdjust = 0;
    		// On an autospin machine, when exactly one free spin remains and the run has won
    		// nothing so far, the spin gets a luck adjustment of 30.
    		if((StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count == 1 && (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings == 0)
    		{
    			luckAdjust = 30;
    		}
    		
        	// Do Spin
        	LastSpin = SlotMachine.Spin(User.BetAmount, User, GameConfig.Instance.CalculateLuck(User, UserManager.Instance.GetExperiment("Tango_E2")), luckAdjust, UserManager.Instance.GetExpMultiplier());
        	
        	StatsManager.Instance.FTUESpin();
        	StatsManager.Instance.FTUECredits();

        // Add additional animation timer items for sticky symbols
		if(!string.IsNullOrEmpty(SlotMachine.Config.StickyPattern))
		{
            List<StickySymbolBuff> stickies = new List<StickySymbolBuff>();
            List<Buff> buffs = User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
            foreach(Buff buff in buffs)
            {
                if(buff is MeltingStickySymbolBuff)
                {
                    stickies.Add((StickySymbolBuff)buff);
                }
            }
            
            if(stickies.Count > 0)
            {
                View.DisplayAnimation(new UpdateStickySymbolsAnimation() { Stickies = stickies });
            }
		}
	    
	    User.Stats.SpinCount++;
	    
	    // Spins on autospin machines count toward SpinCount but not toward bet counts or bet
	    // totals, and they never log the first-spin event.
	    if(!(StateMachine is AutoSpinSlotsStateMachine))
	    {
    	    User.Stats.BetCount++;
    	    User.Stats.SumBets += User.BetAmount;
    	    
    	    if(!User.Stats.HasSpunOnceThisSession)
    	    {
    	        User.Stats.HasSpunOnceThisSession = true;
            
                StatsManager.Instance.LogEvent("firstSpinClick", new Dictionary<string, object> {
                {"playerLevel", User.Level.LevelNum.ToString()},
                {"machine", SlotMachine.Config.Name},
                {"betSize", User.BetAmount.ToString()},
                });
	        }
	    }
        	
        GameLogic.UI.UpdateExp(oldExp + LastSpin.Result.SpinExp, false);
        if(StateMachine is AutoSpinSlotsStateMachine)
        {
            GameLogic.UI.ShowFreeSpinCount(Convert.ToInt32(User.GetResource("FreeSpin").Count));
            GameLogic.UI.UpdateNotif(Convert.ToInt32(User.GetResource("FreeSpin").Count).ToString() + " Free Spins Left!");
        }
        else
        {
        	GameLogic.UI.UpdateNotif("Playing " + SlotMachine.Config.Paylines.Count + " lines - Good Luck!");
            GameLogic.UI.UpdateWin(0, false, true);
            GameLogic.UI.UpdateCredits(CreditsAfterBetSpent, true);
        }
        
        GameLogic.UI.SpinExp(GameConfig.Instance.NumberOfXpDoobers(UserManager.Instance.User.Level.LevelNum, LastSpin.Result.SpinExp));
        
    }

	public override void ExitState()
	{
		View.OnSpin -= UIBridge_Spin;
		View.OnReelTouched -= UIBridge_ReelTouched;
		base.ExitState();
	}

	public void TimerComplete()
	{
		if (Active)
			StateMachine.TransitionTo(new StopSpinningGameState());
	}

	/// <summary>
	/// Touching a reel mid-spin goes straight to stopping, with only that reel stopping
	/// immediately.
	/// </summary>
	void UIBridge_ReelTouched(object sender, ReelTouchedEventArgs e)
	{
		StateMachine.TransitionTo(new StopSpinningGameState(new List<int>{e.ReelIndex}));
	}

	/// <summary>
	/// A second spin press stops all reels immediately.
	/// </summary>
	void UIBridge_Spin(object sender, System.EventArgs e)
	{
		List<int> stops = new List<int>();
		for(int i=0;i<SlotMachine.Config.ReelCount;i++)
		{
			stops.Add(i);
		}
		StateMachine.TransitionTo(new StopSpinningGameState(stops));
	}
}

public class StopSpinningGameState : SlotsGameState
{
	
	/// <summary>
	/// Never null after construction; the constructor replaces a null argument with an empty list.
	/// </summary>
	List<int> InstantStops = null;
	
	/// <summary>
	/// Holds one entry per reel, indexed by reel number, which the touch and spin handlers rely on.
	/// </summary>
	List<TimerEntry> StopTimers;
	List<TimerEntry> EffectTimers;
	
	int ReelsStopped = 0;
	
	public StopSpinningGameState(List<int> instantStops = null, List<int> anticipateStops = null)
	{
		InstantStops = instantStops;
		if (InstantStops == null)
			InstantStops = new List<int>();
	}
		
	/// <summary>
	/// Stops scheduled for reels in InstantStops are set to 0. For the other reels, curTime grows
	/// by the between-stop gap for each reel after the first, and by an extra gap on anticipation
	/// reels. For example, with 3 reels, a gap of 0.3, an anticipation gap of 1 and reel 2
	/// anticipating, the stops fall at 0, 0.3 and 1.6, and reel 2's highlight fires at 0.3.
	/// </summary>
	public override void EnterState()
	{
		View.OnSpinComplete += UIBridge_OnSpinComplete;
		View.OnReelTouched += UIBridge_OnReelTouched;
		View.OnSpin += View_OnSpin;
		
		SlotMachine.Config.ResetSymbolHitCounts();	
		
		StopTimers = new List<TimerEntry>();
		EffectTimers = new List<TimerEntry>();
		
		// Create all the timers		
		float curTime = 0;
		
		bool AnticipateSoundStarted = false;
		
		for(int i=0;i<SlotMachine.Config.ReelCount;i++)
		{
            // Copied on each pass because a for-loop variable is shared by all closures; without
            // this copy every lambda would see the final index.
            int curIndex = i;
			if (!InstantStops.Contains(curIndex))
			{
                
				if (LastSpin.Result.AnticipationReels.Contains(i)) {
					EffectTimers.Add(View.AddTimerEntry(curTime, () => {
                        View.ShowReelHighlight(curIndex);
					}));
					
					// The anticipation sound and the slowdown of the remaining reels are scheduled
					// only once, 0.5 after the first anticipating reel's highlight.
					if(!AnticipateSoundStarted) {
						EffectTimers.Add(View.AddTimerEntry(curTime + 0.5f, () => {
							View.PlaySound("AdventureSlots_ReelAnticipation_BuildExtendedEnding_V2", 1, 0f);
							
	                        View.ChangeReelSpeeds(SlotMachine.Config.AnticipationSpinningSpeed);
						}));
						// Slow down remaining reels
						
						AnticipateSoundStarted = true;
					}
					
					curTime += SlotMachine.Config.AnticiationSpinTimeBetweenEachStop;
				}
				if (i != 0)
				{
					curTime += SlotMachine.Config.SpinTimeBetweenEachStop;
                }
                
            }
    
            // Get anticipating symbols for this reel
            bool anticipateReel = false;
            // True only for the last reel in a run of anticipation reels (with reels 2, 3 and 4
            // anticipating, only reel 4); its stop also stops the sounds.
            if(LastSpin.Result.AnticipationReels.Contains(i) && !LastSpin.Result.AnticipationReels.Contains(i+1))
            {
                anticipateReel = true;
            }
            // Collects the distinct y values of anticipating symbols on this reel, which
            // StopSpinning receives.
            List<UnityEngine.Vector2> anticipatingPositions = LastSpin.Result.AnticipatingSymbols.FindAll(v => v.x == i);
            List<int> antSymbols = new List<int>();
            foreach(UnityEngine.Vector2 v in anticipatingPositions)
            {
                if(!antSymbols.Contains(Convert.ToInt32(v.y)))
                {
                    antSymbols.Add(Convert.ToInt32(v.y));
                }
            }
			
			StopTimers.Add(View.AddTimerEntry( (InstantStops.Contains(curIndex) ? 0 : curTime), () => {
                if(anticipateReel)
                {
                    View.StopSounds();
                }
                View.StopSpinning(curIndex, false, antSymbols);
                View.HideAllHighlights();
           	} ) );
		}
		
		base.EnterState();
	}
	
	/// <summary>
	/// Sets every reel's stop time to 0 and marks all pending highlight, sound and speed-change
	/// timers as invalid.
	/// </summary>
	void View_OnSpin(object sender, System.EventArgs e)
	{
		for(int i=0;i<SlotMachine.Config.ReelCount;i++)
		{
			StopTimers[i].Time = 0;
		}
		foreach(TimerEntry entry in EffectTimers)
		{
			entry.Valid = false;
		}
	}
	
	public override void ExitState()
	{
		View.OnSpin -= View_OnSpin;
		View.OnSpinComplete -= UIBridge_OnSpinComplete;
		View.OnReelTouched -= UIBridge_OnReelTouched;
		base.ExitState();
	}

	void UIBridge_OnReelTouched(object sender, ReelTouchedEventArgs e)
	{
		// Sets this reel's stop time to 0, the same value instant stops use.
		StopTimers[e.ReelIndex].Time = 0;
	}
	
	
	/// <summary>
	/// Counts events instead of reading e.ReelIndex, so the move to CheckBonus happens once, when
	/// the count reaches ReelCount.
	/// </summary>
	void UIBridge_OnSpinComplete(object sender, SpinCompleteEventArgs e)
	{
		ReelsStopped++;
		
		if (ReelsStopped == SlotMachine.Config.ReelCount)
		{
			View.SpinningComplete();
			StateMachine.TransitionTo(new CheckBonusGameState());
		}
	}
}

public class CheckBonusGameState : SlotsGameState
{
    public CheckBonusGameState()
    {
    }

	/// <summary>
	/// A bonus takes priority over free spins, and free spins are checked only on machines that are
	/// not autospinning. Either case shows the trigger animation and starts a timer of 3; if
	/// neither applies, winnings are awarded at once.
	/// </summary>
	public override void EnterState()
	{
		base.EnterState();
		
		if (User.GetResource("Bonus").Count > 0)
		{
			View.DisplayAnimation(new BonusSymbolTriggeredAnimation(SlotMachine.Config.Payouts.Find(p=>p.RewardType == "Bonus").Symbol));
			View.AddTimerEntry(3, View_OnAnimationComplete);
			View.PlaySound("AdventureSlots_Sting_BonusSymbol");
		}
		else if (!(StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count > 0)
		{
			View.DisplayAnimation(new BonusSymbolTriggeredAnimation(SlotMachine.Config.Payouts.Find(p=>p.RewardType == "FreeSpin").Symbol));
			View.AddTimerEntry(3, View_OnAnimationComplete);
			View.PlaySound("AdventureSlots_Sting_SolarEclipse");
		}
		else
		{
			StateMachine.TransitionTo(new AwardWinningsGameState());
		}
	}
	
	/// <summary>
	/// Runs from the timer started in EnterState. It checks Active and re-reads the resources
	/// before handing off to the bonus or free-spin flow, then waits for the view before awarding
	/// winnings.
	/// </summary>
	void View_OnAnimationComplete()
	{
		if (Active)
		{
			if (User.GetResource("Bonus").Count > 0)
			{
                ((SlotsStateMachine)StateMachine).View.RaiseBonusRound();
                StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
            }
            else if (!(StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count > 0)
            {
                GameLogic.UI.UpdateLargeNotif(Convert.ToInt32(User.GetResource("FreeSpin").Count).ToString() + " Free Power Spins!");
                ((SlotsStateMachine)StateMachine).View.RaiseFreeSpin();
                StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
			}
		}
	}
}

/// <summary>
/// Holds the machine until the view raises OnWaitComplete, then transitions to the stored next
/// state.
/// </summary>
public class WaitGameState : SlotsGameState
{
	SlotsGameState Next;
	
	public WaitGameState(SlotsGameState next)
	{
		Next = next;
	}
	
	public override void EnterState()
	{
		base.EnterState();
		View.OnWaitComplete += StateMachine_OnWaitComplete;
	}
	
	void StateMachine_OnWaitComplete(object sender, System.EventArgs e)
	{
		// Unsubscribed here, because ExitState does not do it; this also keeps the handler from
		// firing a second time.
		View.OnWaitComplete -= StateMachine_OnWaitComplete;
		StateMachine.TransitionTo(Next);
	}
}
