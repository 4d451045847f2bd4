/*
 * Animation requests that slot states hand to the view's DisplayAnimation. A base class holds the
 * shared flags: whether the animation has run once, may loop or is mandatory, plus its duration,
 * notification text and UI lock time. Each subclass adds the data its animation needs and sets its
 * own timing. Several subclasses derive that timing from their input: the big-win tier, the number
 * of swapped symbols, or the largest reel shift.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SlotAnimation {
	/// <summary>
	/// Defaults are: may loop, not mandatory, not yet run, zero duration and lock time, and no
	/// notification text. Subclasses override only what differs.
	/// </summary>
	public SlotAnimation()
	{
		RanOnce = false;
		Mandatory = false;
		CanLoop = true;
		Duration = 0.0f;
		Notif = null;
		UILockTime = 0;
	}
	public bool RanOnce { get; set; }
	public bool CanLoop { get; set; }
	public bool Mandatory { get; set; }
	public float Duration { get; set; }
	public string Notif { get; set; }
	public float UILockTime { get; set; }
}

public class WinningLineAnimation : SlotAnimation
{
	public WinningLineAnimation(Engine.WinningLine line, double betAmount, Engine.User user)
	{
		Line = line;
		// The reward is the Count of the payout scaled by the bet, the user and this line's
		// multiplier; the notification text below reuses it.
		Reward = Line.Payout.GetScaledPayout(betAmount, user, line.Multiplier).Count;
		// For example, a payout count of 3 on a symbol named Star with a reward of 50 gives "3 x
		// Star pays 50!".
		Notif = Line.Payout.Count + " x " + Line.Payout.Symbol.Name + " pays " + Reward + "!";
		Duration = 1.5f;
	}
	
	public Engine.WinningLine Line { get; set; }
	public double Reward { get; set; }
}

public class AllWinningLinesAnimations : SlotAnimation
{
    public AllWinningLinesAnimations(List<Engine.WinningLine> lines, List<Engine.WinningScatter> scatters, double totalWinnings, bool deltas, BigWinType bigWin, string winSound)
	{
        Reward = totalWinnings;
        WinSound = winSound;   
        Lines = lines;
        Scatters = scatters;
		Duration = 2f;
        Deltas = deltas;
		CanLoop = false;
        this.BigWin = bigWin;
      
        // FiveOfAKind and BigWin both set duration and UI lock to 4, MegaWin to 6 and EpicWin to
        // 7.68. Any other tier keeps a duration of 2 with no UI lock.
        if(this.BigWin == BigWinType.FiveOfAKind || bigWin == BigWinType.BigWin)
        {
            float newDuration = 4f; 
            
            Duration = newDuration;
            UILockTime = newDuration;
        }
        else if(this.BigWin == BigWinType.MegaWin)
        {
            float newDuration = 6f; 
            
            Duration = newDuration;
            UILockTime = newDuration;
        }
        else if(this.BigWin == BigWinType.EpicWin)
        {
            float newDuration = 7.68f; 
         
            Duration = newDuration;
            UILockTime = newDuration;
        }
    }
    
    public List<Engine.WinningLine> Lines { get; set; }
    public List<Engine.WinningScatter> Scatters { get; set; }
    public double Reward { get; set; }
    public bool Deltas { get; set; }
    public BigWinType BigWin { get; set; }
    public string WinSound { get; set; }
}

public class WinningScatterAnimation : SlotAnimation
{
	public WinningScatterAnimation(Engine.WinningScatter scatter, double betAmount, Engine.User user)
	{
		Scatter = scatter;
		// Unlike line wins, scatter payouts are scaled with a fixed multiplier of 1.
		Reward = Scatter.Payout.GetScaledPayout(betAmount, user, 1).Count;
		Notif = Scatter.Payout.Count + " x " + Scatter.Payout.Symbol.Name + " pays " + Reward + "!";
		Duration = 1.5f;
	}
	
	public Engine.WinningScatter Scatter { get; set; }
	public double Reward { get; set; }
}

public class BonusSymbolTriggeredAnimation : SlotAnimation
{
    public BonusSymbolTriggeredAnimation(Engine.Symbol symbol) {
        Symbol = symbol;
        
        // The duration of 3 equals the value CheckBonusGameState passes to its follow-up timer
        // after displaying this animation.
        Duration = 3;
    }

    public Engine.Symbol Symbol { get; set; }
}

public class SpinExpGrantAnimation : SlotAnimation
{
    public SpinExpGrantAnimation() {
        CanLoop = false;
    }
}

public class ExpGrantAnimation : SlotAnimation
{
    public ExpGrantAnimation() {
        CanLoop = false;
        // This animation can't loop and locks the UI for 0.5, though its duration stays at the
        // default of zero.
        UILockTime = 0.5f;
    }

    public Engine.WinningIndependantScatter Item { get; set; }
    public double Count { get; set; }
    public bool TriggerExpBar { get; set; }
    public bool DoubleExp { get; set; }
}

public class ShowStaticDialogAnimation : SlotAnimation {
    public ShowStaticDialogAnimation(string name)
    {
        DialogName = name;
        
        CanLoop = false;
        Duration = 3f;
        // Duration and UI lock are equal, so the UI stays locked for the whole time the dialog is
        // shown.
        UILockTime = 3f;
    }
    
    public string DialogName { get; set; }
}

public class ShowLevelUpDialogAnimation : SlotAnimation {
    public ShowLevelUpDialogAnimation() {
        CanLoop = false;
        Duration = -1f;
    }
    public Engine.Level Level { get; set; }
}

public class WaitForBlockingDialog : SlotAnimation {
    public WaitForBlockingDialog() {
        CanLoop = false;
        Duration = -1f;
    }
}

public class ShowFreeSpinSummaryDialogAnimation : SlotAnimation {	
	public ShowFreeSpinSummaryDialogAnimation()
	{
		CanLoop = false;
		Duration = 2f;
	}

    public double TotalWinnings { get; set; }
}

public class SpacerAnimation : SlotAnimation
{
    public SpacerAnimation(float time) {
        CanLoop = false;
        Duration = time;
    }
}

public class DoubleExpBannerAnimation : SlotAnimation
{
    public DoubleExpBannerAnimation()
    {
        CanLoop = false;
        Duration = 1.5f;
    }
}

public class ApplyStickySymbolsAnimation : SlotAnimation
{
    public ApplyStickySymbolsAnimation()
    {
        CanLoop = false;
        // All three sticky-symbol animations are mandatory and non-looping; they differ only in
        // duration and lock time.
        Mandatory = true;
        Duration = 1f;
        UILockTime = 1f;
    }
    
    /// <summary>
    /// A public field rather than a property; callers fill it with an object initializer, as
    /// SpinningGameState does.
    /// </summary>
    public List<Engine.StickySymbolBuff> Stickies;
}

public class LockStickySymbolsAnimation : SlotAnimation
{
    public LockStickySymbolsAnimation()
    {
        CanLoop = false;
        Mandatory = true;
        Duration = 0f;
        UILockTime = 0f;
    }
    
    public List<Engine.StickySymbolBuff> Stickies;
}

public class UpdateStickySymbolsAnimation : SlotAnimation
{
    public UpdateStickySymbolsAnimation()
    {
        CanLoop = false;
        Mandatory = true;
        Duration = 1f;
        UILockTime = 1f;
    }
    
    public List<Engine.StickySymbolBuff> Stickies;
}

public class SwapSymbolAnimation : SlotAnimation
{
    public SwapSymbolAnimation(List<Engine.SymbolWithPosition> targets)
    {
        Targets = targets;
        
        CanLoop = false;
        // The duration grows with the number of targets: 5 targets give 2 + 0.2 * 5 = 3, and the
        // same value is used as the UI lock.
        Duration = 2f + 0.2f*targets.Count;
        UILockTime = Duration;
    }
    
    public List<Engine.SymbolWithPosition> Targets { get; set; }
}

public class ShiftReelsAnimation : SlotAnimation
{
    public ShiftReelsAnimation(List<int> shifts)
    {
        Shifts = shifts;
        
        CanLoop = false;
        Duration = 0f;
        
        // The duration is the largest absolute shift: shifts {2, -3, 1} give 3, and an empty list
        // leaves it at 0.
        foreach(int shift in shifts)
        {
            if(Math.Abs(shift) > Duration) Duration = Math.Abs(shift);
        }
        
        UILockTime = Duration;
    }
    
    public List<int> Shifts { get; set; }
}

public class NoShiftReelsAnimation : SlotAnimation
{
    public NoShiftReelsAnimation()
    {
        CanLoop = false;
        Duration = 0f;
        UILockTime = Duration;
    }
}

public class ShowPostWinAd : SlotAnimation
{
    public ShowPostWinAd()
    {
        CanLoop = false;
        Duration = 0f;
        UILockTime = Duration;
    }
}
