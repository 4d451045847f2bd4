/*
 * A state machine holds one current state. TransitionTo exits the old state, then attaches itself
 * to the new one before entering it, so EnterState can already use StateMachine. Subclasses add
 * the data their states read: user and UI; then slot machine, view, last spin and autospin flag;
 * an autospin running total; or a bonus machine, view and total.
 */
using UnityEngine;
using Engine;


public class StateMachine {
	
	public StateMachine()
	{
		// The base constructor runs before any subclass constructor body, so InitLoadingGameState
		// enters while fields such as User and View are still unset.
		TransitionTo(new InitLoadingGameState());
	}
	
	public State CurrentState { get; protected set; }
	
	public void TransitionTo(State newState)
	{		
		if (CurrentState != null)
		{
			CurrentState.ExitState();
		}
		
		CurrentState = newState;
		CurrentState.StateMachine = this;
		CurrentState.EnterState();
		
	}
}

public class ScreenStateMachine : StateMachine
{
	public ScreenStateMachine(Engine.User user, GameLogic ui)
	{
		User = user;
		UI = ui;
	}
	
	public Engine.User User { get; set; }
	public GameLogic UI { get; set; }
}

public class SlotsStateMachine : ScreenStateMachine
{
	public SlotsStateMachine(Engine.SlotMachine machine, Engine.User user, SlotMachineView view, GameLogic ui) : base(user, ui)
	{
		SlotMachine = machine;
		View = view;
	}
	
	public Engine.SlotMachine SlotMachine { get; set; }
	public Engine.Spin LastSpin { get; set; }
	public SlotMachineView View { get; set; }
	public bool Autospinning { get; set; }
}

public class AutoSpinSlotsStateMachine : SlotsStateMachine
{
    public AutoSpinSlotsStateMachine(Engine.SlotMachine machine, Engine.User user, SlotMachineView view, GameLogic ui) : base(machine, user, view, ui)
    {
        TotalWinnings = 0;
    }
    public double TotalWinnings { get; set; }
}

public class BonusStateMachine : ScreenStateMachine
{
	public BonusStateMachine(Engine.BonusMachine machine, Engine.User user, IBonusView view, GameLogic ui) : base(user, ui)
	{
		View = view;
		TotalWinnings = 0;
		
		Machine = machine;
	}
	
	public Engine.BonusMachine Machine { get; set; }
	public IBonusView View { get; set; }
	public double TotalWinnings { get; set; }
}
