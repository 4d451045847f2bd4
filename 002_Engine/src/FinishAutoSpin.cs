/*
 * Closes an auto-spin run by recording its TotalWinnings for quests and showing a summary dialog.
 * A timer set to the dialog's Duration calls ExitAutoSpin, which stops animations, raises the
 * cannot-afford-spin event and returns to idle.
 */
using Engine;

public class FinishAutoSpin : SlotsGameState
{
	public FinishAutoSpin()
		: base()
	{
	}
	
	public override void EnterState()
	{
		// The explicit cast throws if the state machine is not an AutoSpinSlotsStateMachine.
		UserManager.Instance.SetQuestResource(SlotMachine.Config.Name + "_Freespin_Result", ((AutoSpinSlotsStateMachine)this.StateMachine).TotalWinnings, false);
		
		ShowFreeSpinSummaryDialogAnimation endingDialog = new ShowFreeSpinSummaryDialogAnimation() {
			TotalWinnings = ((AutoSpinSlotsStateMachine)this.StateMachine).TotalWinnings,
		};
		
		View.DisplayAnimation(endingDialog);
		View.AddTimerEntry(endingDialog.Duration, ExitAutoSpin);
		
		// Special case for clearing out non stickies that satisfied a transition clear pattern.
		if(SlotMachine.Config.StickyClearPattern == "Transition")
		{
			View.UpdateStickySymbols(new System.Collections.Generic.List<StickySymbolBuff>(), true);
		}
		
		base.EnterState();
	}
	
	public void ExitAutoSpin()
	{
		View.StopAnimations();
		((SlotsStateMachine)this.StateMachine).View.RaiseCannotAffordSpin();
		this.StateMachine.TransitionTo(new IdleGameState());
	}
	
	public override void ExitState()
	{
		base.ExitState();
	}
}
