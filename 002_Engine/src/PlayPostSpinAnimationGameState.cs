using System;
using System.Collections.Generic;
using Engine;

// State for showing animations after a spin (such as harmonics, or a big win) 
public class PlayPostSpinAnimationGameState : SlotsGameState
{
	/// <summary>
	/// This same list is handed to each new instance when the animations loop, so removals and
	/// re-adds carry over between instances.
	/// </summary>
	private List<SlotAnimation> Animations;
	/// <summary>
	/// Set only when looping back into a new instance, so ExitState leaves the current display
	/// running.
	/// </summary>
	bool NextStateIsAnimation;
	
	public PlayPostSpinAnimationGameState(List<SlotAnimation> anims)
		: base()
	{
		this.Animations = anims;
	}
	
	public override void EnterState()
	{
		// Enable secondary buttons for adventure mode if we have no meltings running.
		if(UserManager.Instance.User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource).Find((b) => { return b is MeltingStickySymbolBuff; }) == null)
		{
			this.GameLogic.SecondaryUIEnabled = true;
		}
		
		// Subscribed on every entry and removed in ExitState, so each instance handles these
		// events only while active.
		View.OnSpin += UIBridge_OnSpin;
		View.OnClearAnimations += View_OnClearAnimations;
		this.GameLogic.OnDoubleOrNothing += TriggerDoubleOrNothing;
		
		base.EnterState();
		
		// Don't kick off an animation if we don't have any.
		if(Animations.Count > 0)
		{
			// Kick off the first animation, most won't transition the state machine so do it
			// manually.
			SlotAnimation animation = Animations[0];
			// HasUnplayedAnimations relies on this flag to decide when auto-spins may move on.
			animation.RanOnce = true;
			
			if(animation.UILockTime > 0)
			{
				View.DragModeEnabled = false;
			}
			else
			{
				View.DragModeEnabled = true;
			}
			
			// A non-negative Duration runs on a timer. A negative one waits for the view's
			// completion event.
			if(animation.Duration >= 0)
			{
				View.AddTimerEntry(animation.Duration, CycleAnimation);
			}
			else
			{
				View.OnAnimationComplete += OnAnimationCompleteCycle;
			}
			
			View.DisplayAnimation(animation);
			
			if (animation.Duration != 0 && !string.IsNullOrEmpty(animation.Notif))
			{
				GameLogic.UI.UpdateNotif(animation.Notif);
			}
		}
		else
		{
			// With nothing to play, CycleAnimation finds the list empty and finalizes.
			View.DragModeEnabled = true;
			CycleAnimation();
		}
	}
	
	private void OnAnimationCompleteCycle(object sender, EventArgs e)
	{
		CycleAnimation();
	}
	
	public override void ExitState()
	{
		View.OnClearAnimations -= View_OnClearAnimations;
		View.OnSpin -= UIBridge_OnSpin;
		this.GameLogic.OnDoubleOrNothing -= TriggerDoubleOrNothing;
		this.GameLogic.SecondaryUIEnabled = false;
		View.OnAnimationComplete -= OnAnimationCompleteCycle;
		
		if(!NextStateIsAnimation)
		{
			View.StopAnimations();
		}
		
		base.ExitState();
	}
	
	private void View_OnClearAnimations(object sender, EventArgs e)
	{
		Animations.RemoveAt(0);
		
		// Re-display any mandatory animations that might have been wiped.
		foreach(var anim in Animations)
		{
			if(anim.Mandatory)
			{
				View.DisplayAnimation(anim);
			}
		}
		
		this.StateMachine.TransitionTo(new FinalizeSpinGameState());
	}
	
	public void CycleAnimation()
	{
		// Timer and completion callbacks can arrive after the state has exited. Those calls are
		// ignored.
		if(!Active)
		{
			return;
		}
		
		if(Animations.Count > 0)
		{
			// Take the first one off, and put it on the end if it should
			// repeat.
			SlotAnimation anim = Animations[0];
			// Rotates the queue. Non-looping animations leave it for good.
			Animations.Remove(anim);
			
			if(anim.CanLoop)
			{
				Animations.Add(anim);
			}
		}
		
		// The free-spin machine moves on as soon as every animation has played once, even if some
		// still loop.
		if(this.StateMachine is AutoSpinSlotsStateMachine && !HasUnplayedAnimations())
		{
			this.StateMachine.TransitionTo(new FinalizeSpinGameState());
		}
		// The loop is empty, we are done, so transition back to a finish spin.
		else if(Animations.Count == 0)
		{
			this.StateMachine.TransitionTo(new FinalizeSpinGameState());
		}
		// We're autospinning, and don't have any animations that haven't been played yet (last state isnt free spin)
		else if(Autospinning && !HasUnplayedAnimations())
		{
			this.StateMachine.TransitionTo(new FinalizeSpinGameState());
		}
		// Or loop and play the aniamtions again.
		else
		{
			NextStateIsAnimation = true;
			this.StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(Animations));
		}
	}
	
	private bool HasUnplayedAnimations()
	{
		return Animations.Find((a) => {
			return !a.RanOnce;
		}) != null;
	}
	
	private void UIBridge_OnSpin(object sender, EventArgs e)
	{
		Animations.RemoveAt(0);
		
		// Re-display any mandatory animations that might have been wiped.
		foreach(var anim in Animations)
		{
			if(anim.Mandatory)
			{
				View.DisplayAnimation(anim);
			}
		}
		
		this.StateMachine.TransitionTo(new FinalizeSpinGameState());
	}
}
