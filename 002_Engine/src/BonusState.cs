/*
 * Runs the bonus rounds as states of a BonusStateMachine. On entry, each state asks a bonus
 * machine for outcomes, hands them to the view for display, credits the user and records
 * TotalWinnings on the state machine. The pick, wheel and find-pair games settle everything inside
 * one EnterState. Deal-or-no-deal, hi-lo and double-or-nothing instead chain states through view
 * events: each state subscribes on entry, unsubscribes on exit and builds the next state from the
 * values it carries forward. Views and machines are cast to the concrete type each game expects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine;

/// <summary>
/// Base for bonus states. View, Machine and User are read through the owning BonusStateMachine on
/// every access, so a state keeps no references of its own. The owner must be a BonusStateMachine,
/// or the as-cast yields null and these getters throw a NullReferenceException.
/// </summary>
public class BonusState : State
{
    public IBonusView View
    {
        get{ return (StateMachine as BonusStateMachine).View; }
    }
    public Engine.BonusMachine Machine
    {
        get{ return (StateMachine as BonusStateMachine).Machine; }
    }
    public Engine.User User
    {
        get{ return (StateMachine as BonusStateMachine).User; }
    }
}

public class PickRandomGameState : BonusState
{

    public override void EnterState()
    {

        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        Queue<Resource> otherWinnings;
        Queue<Resource> winnings = (Machine as PickRandomBonusMachine).BuildWinnings(User.BetAmount, out otherWinnings);

        (View as IPickRandomBonusView).InitWinnings(winnings, otherWinnings);

        // Only resources named Credits count toward TotalWinnings. For winnings of Credits 50,
        // another resource 2 and Credits 30 the total is 80, yet all three entries are still
        // granted below.
        double total = 0;
        foreach (Resource r in winnings)
        {
            if (r.Name == "Credits")
            {
                total += r.Count;
            }
        }
        (StateMachine as BonusStateMachine).TotalWinnings = total;

        // The whole winnings list goes to UpdateResources and DrainWinPoints, while otherWinnings
        // only ever reach the view; both bonus counters are zeroed after the payout is applied.
        User.UpdateResources(winnings.ToList());
        User.DrainWinPoints(winnings.ToList());
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }
    public override void ExitState()
    {
        base.ExitState();
    }
}
public class WheelGameState : BonusState
{

    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        Queue<WheelResult> results = (Machine as WheelBonusMachine).GetResults(UserManager.Instance.User.BetAmount);
        List<WheelPosition> positions = (Machine as WheelBonusMachine).GetPositions();
        (View as WheelBonusView).InitSteps(results, positions);

        double total = 0;

        List<Resource> winnings = new List<Resource>();

        // Each result's Winning is a multiple of the bet: Winning 5 at bet 20 gives a 100-credit
        // entry, and TotalWinnings is the sum over all results.
        foreach (WheelResult wheelResult in results)
        {
            total += wheelResult.Winning * UserManager.Instance.User.BetAmount;
            winnings.Add(new Resource() { Name = "Credits", Count = wheelResult.Winning * UserManager.Instance.User.BetAmount });
        }

        (StateMachine as BonusStateMachine).TotalWinnings = total;

        User.UpdateResources(winnings);
        User.DrainWinPoints(winnings);
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }
    public override void ExitState()
    {
        base.ExitState();
    }
}
public class FindPairGameState : BonusState
{

    public override void EnterState()
    {

        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        Queue<GraphicAndResource> nonWinningContent;
        Queue<GraphicAndResource> content = (Machine as FindPairBonusMachine).BuildWinnings(User.BetAmount, out nonWinningContent);

        // Logs each entry's Count from both queues to the Unity console without changing any
        // state.
        foreach (GraphicAndResource resource in content.ToList())
        {
            Debug.Log("Fill: " + resource.Count);
        }

        foreach (GraphicAndResource resource in nonWinningContent.ToList())
        {
            Debug.Log("NonWin: " + resource.Count);
        }

        (View as FindPairBonusView).InitWinnings(content, nonWinningContent);

        // A Queue enumerates in FIFO order, so Last is the most recently enqueued entry. Only that
        // entry sets TotalWinnings and is credited, and Last throws InvalidOperationException if
        // content is empty.
        Resource last = content.ToList().Last();
        (StateMachine as BonusStateMachine).TotalWinnings = last.Count;
        User.UpdateResource(last);
        User.DrainWinPoints(new List<Resource>() { last });
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }
    public override void ExitState()
    {
        base.ExitState();
    }
}
public class StartDealNoDealState : BonusState
{

    public override void EnterState()
    {

        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        // base.EnterState runs before the offer range is shown and OnBegin is hooked.
        base.EnterState();

        DealNoDealBonusMachine machine = Machine as DealNoDealBonusMachine;
        (View as DealNoDealBonusView).SetOfferInfo(machine.MinOffer(User.BetAmount), machine.MaxOffer(User.BetAmount), machine.Config.NumPicks);

        (View as DealNoDealBonusView).OnBegin += StartDealNoDealState_OnBegin;
    }

    /// <summary>
    /// NumPicks becomes the first choice state's RemainingTries.
    /// </summary>
    void StartDealNoDealState_OnBegin()
    {
        StateMachine.TransitionTo(new ChoicesDealNoDealState((Machine as DealNoDealBonusMachine).Config.NumPicks));
    }

    /// <summary>
    /// The view outlives this state, so without this removal a later OnBegin would still reach this
    /// old instance and start another choice chain.
    /// </summary>
    public override void ExitState()
    {
        (View as DealNoDealBonusView).OnBegin -= StartDealNoDealState_OnBegin;

        base.ExitState();
    }

}

/// <summary>
/// One offer round. RemainingTries drops by one per passed offer, and every new instance draws its
/// own offer on entry.
/// </summary>
public class ChoicesDealNoDealState : BonusState
{
    public int RemainingTries;
    public double Amount;

    public ChoicesDealNoDealState(int remaining)
    {
        RemainingTries = remaining;
    }

    /// <summary>
    /// Passing builds a fresh state with one fewer try, and its EnterState requests the next offer;
    /// with 3 picks, passing twice leaves RemainingTries at 1.
    /// </summary>
    void ChoicesDealNoDealState_OnPassDeal()
    {
        StateMachine.TransitionTo(new ChoicesDealNoDealState(RemainingTries - 1));
    }
    void ChoicesDealNoDealState_OnTakeDeal()
    {
        StateMachine.TransitionTo(new TakeDealNoDealState(Amount));
    }

    public override void EnterState()
    {

        // Amount is fetched before the handlers are attached and the view is updated, so
        // SetCurrentOffer and a later take both use this same offer.
        Amount = (Machine as DealNoDealBonusMachine).GetNextOffer(User.BetAmount);

        (View as DealNoDealBonusView).OnTakeDeal += ChoicesDealNoDealState_OnTakeDeal;
        (View as DealNoDealBonusView).OnPassDeal += ChoicesDealNoDealState_OnPassDeal;
        (View as DealNoDealBonusView).SetCurrentOffer(Amount, RemainingTries);

        base.EnterState();
    }
    /// <summary>
    /// Both handlers must come off because the view outlives each choice state; a leftover handler
    /// would fire from the old instance on the next take or pass.
    /// </summary>
    public override void ExitState()
    {
        base.ExitState();

        (View as DealNoDealBonusView).OnTakeDeal -= ChoicesDealNoDealState_OnTakeDeal;
        (View as DealNoDealBonusView).OnPassDeal -= ChoicesDealNoDealState_OnPassDeal;
    }
}
/// <summary>
/// Pays the accepted offer as a single Credits resource, records it as TotalWinnings and passes it
/// to the view's CompleteBonus.
/// </summary>
public class TakeDealNoDealState : BonusState
{
    private double Amount;

    public TakeDealNoDealState(double amount)
    {
        Amount = amount;
    }

    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = Amount;

        List<Resource> res = new List<Resource>() { new Resource() { Count = Amount, Name = "Credits" } };
        User.UpdateResources(res);
        User.DrainWinPoints(res);
        User.GetResource("Bonus").Count = 0;
        (View as DealNoDealBonusView).CompleteBonus(Amount);
        // Stores the amount under a key made of the machine config name plus a fixed suffix.
        UserManager.Instance.SetQuestResource((Machine as DealNoDealBonusMachine).Config.Name + "_Bonus_Result", Amount, false);
        base.EnterState();
    }
    public override void ExitState()
    {
        base.ExitState();
    }
}
/// <summary>
/// Draws the opening value at random, with 0 as the prior value and no choice, and shows it with
/// all buttons disabled. When the view reports the display finished, the first choice round starts
/// at step 0, with GetTotalPicks as the step limit.
/// </summary>
public class StartHiLoState : BonusState
{
    /// <summary>
    /// Filled by GetNextValue's out parameter and carried into the first choice state.
    /// </summary>
    int CurValue;

    public override void EnterState()
    {
        (View as HiLoBonusView).Init((Machine as HiLoBonusMachine).GetRewards(User.BetAmount));
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;
        (Machine as HiLoBonusMachine).GetNextValue(0, HiLoChoice.None, HiLoNextFilter.Random, out CurValue);
        (View as HiLoBonusView).DisplayValue(CurValue, true, true);
        (View as HiLoBonusView).OnDisplayCompleted += StartHiLoState_DisplayCompleted;
        (View as HiLoBonusView).SetButtonState(false, false, false, false);
        base.EnterState();
    }

    void StartHiLoState_DisplayCompleted()
    {
        StateMachine.TransitionTo(new ChoicesHiLoState(CurValue, 0, (Machine as HiLoBonusMachine).GetTotalPicks()));
    }

    public override void ExitState()
    {
        (View as HiLoBonusView).OnDisplayCompleted -= StartHiLoState_DisplayCompleted;
        base.ExitState();
    }
}
public class ChoicesHiLoState : BonusState
{
    int CurValue;
    int StepCount;
    int TotalSteps;

    public ChoicesHiLoState(int value, int steps, int totalSteps)
    {
        CurValue = value;
        StepCount = steps;
        TotalSteps = totalSteps;
    }

    /// <summary>
    /// Hi is enabled unless CurValue is 14, and Low unless it is 2; the last two flags stay off
    /// until a choice is made.
    /// </summary>
    public override void EnterState()
    {
        (View as HiLoBonusView).OnHiLoChoice += ChoicesHiLoState_OnHiLoChoice;
        (View as HiLoBonusView).SetButtonState(CurValue != 14, CurValue != 2, false, false);
        base.EnterState();
    }

    /// <summary>
    /// Both buttons lock at once, with only the chosen side's flag set, and the value, choice and
    /// step counts move into the result state.
    /// </summary>
    void ChoicesHiLoState_OnHiLoChoice(HiLoChoice choice)
    {
        (View as HiLoBonusView).SetButtonState(false, false, choice == HiLoChoice.Hi, choice == HiLoChoice.Low);
        StateMachine.TransitionTo(new ResultHiLoState(CurValue, choice, StepCount, TotalSteps));
    }

    public override void ExitState()
    {
        (View as HiLoBonusView).OnHiLoChoice -= ChoicesHiLoState_OnHiLoChoice;
        base.ExitState();
    }
}
public class ResultHiLoState : BonusState
{
    int CurValue;
    HiLoChoice Choice;
    bool Success;
    int StepCount;
    int TotalSteps;

    public ResultHiLoState(int value, HiLoChoice choice, int steps, int totalSteps)
    {
        CurValue = value;
        Choice = choice;
        StepCount = steps;
        TotalSteps = totalSteps;
    }

    public override void EnterState()
    {
        // TotalSteps is how many correct guesses the round allows: the last of them draws a
        // centered card (4-12) for a logical guess, so the guess after it, which always fails,
        // has cards on both sides; with TotalSteps 5, index 4 and index 5.
        if (StepCount == TotalSteps)
        {
            Success = (Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.Fail, out CurValue);
        }
        else if (StepCount + 1 == TotalSteps)
        {
            Success = (Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.LogicalOnlyCentered, out CurValue);
        }
        else
        {
            Success = (Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.LogicalOrRandom, out CurValue);
        }

        (View as HiLoBonusView).DisplayValue(CurValue, false, Success);
        (View as HiLoBonusView).OnDisplayCompleted += ResultHiLoState_OnDisplayCompleted;

        base.EnterState();
    }

    /// <summary>
    /// On success, the reward display advances to StepCount + 1 and a new choice round starts from
    /// the drawn value. On failure, the reward for StepCount correct guesses is paid, so a miss at
    /// StepCount 3 pays GetReward(3, bet); no further state is entered here.
    /// </summary>
    void ResultHiLoState_OnDisplayCompleted()
    {
        if (Success)
        {
            (View as HiLoBonusView).UpdateRewards(StepCount + 1);
            StateMachine.TransitionTo(new ChoicesHiLoState(CurValue, StepCount + 1, TotalSteps));
        }
        else
        {
            double winnings = (Machine as HiLoBonusMachine).GetReward(StepCount, User.BetAmount);

            User.UpdateResource(new Resource() { Name = "Credits", Count = winnings });
            UserManager.Instance.SetQuestResource((Machine as HiLoBonusMachine).Config.Name + "_Hilo_Consecutive_Wins", 1, true);

            (StateMachine as BonusStateMachine).TotalWinnings = winnings;
            (View as HiLoBonusView).GameOver(winnings);
        }
    }

    public override void ExitState()
    {
        (View as HiLoBonusView).OnDisplayCompleted -= ResultHiLoState_OnDisplayCompleted;
        base.ExitState();
    }
}
/// <summary>
/// Waits for one player action per bet. betNumber counts the bets made so far, starting at 0, and
/// startingWinnings stays fixed across the whole chain as the base for the final net result.
/// </summary>
public class DoubleOrNothingChoiceState : BonusState
{
    double currentWinnings;
    double startingWinnings;
    int betNumber;
    public DoubleOrNothingChoiceState(double winnings, double start, int number)
    {
        betNumber = number;
        currentWinnings = winnings;
        startingWinnings = start;
    }

    public override void EnterState()
    {
        base.EnterState();

        (View as DoubleOrNothingView).OnAction += DoubleOrNothingChoiceState_OnAction;

        // Only the first choice state of a chain logs the entry event, bucketed by the starting
        // amount.
        if (betNumber == 0)
        {
            StatsManager.Instance.LogEvent("DoubleOrNothingEnter", new Dictionary<string, object> { { "startingBet", StatsManager.Instance.getCreditsBucketForBets(startingWinnings) } });
        }
    }

    void DoubleOrNothingChoiceState_OnAction(DoubleOrNothingAction action)
    {
        StateMachine.TransitionTo(new DoubleOrNothingResultState(action, currentWinnings, startingWinnings, betNumber));
    }

    public override void ExitState()
    {
        base.ExitState();

        (View as DoubleOrNothingView).OnAction -= DoubleOrNothingChoiceState_OnAction;
    }
}
public class DoubleOrNothingResultState : BonusState
{
    DoubleOrNothingAction userAction;
    double currentWinnings;
    double startingWinnings;
    int betNumber;

    public DoubleOrNothingResultState(DoubleOrNothingAction action, double winnings, double start, int number)
    {
        userAction = action;
        currentWinnings = winnings;
        startingWinnings = start;
        betNumber = number;
    }

    public override void EnterState()
    {
        base.EnterState();

        // Taking the winnings settles at once, with no card drawn or shown.
        if (userAction.TakeWinnings)
        {
            End();
        }
        else
        {
            // The completion handler is attached before the card is drawn and shown, so it is
            // already in place whenever the view reports the display finished.
            DoubleOrNothingCard card;
            double win = 0;

            (View as DoubleOrNothingView).OnDisplayCompleted += DoubleOrNothingResultState_OnDisplayCompleted;

            // Double and Quad return the drawn card and pass the new winnings out through win,
            // where 0 means the bet was lost; that loss flag is what DisplayValue receives.
            // betNumber == 0 marks the first bet of the chain.
            if (userAction.DoubleSelection != DoubleOrNothingColor.None)
            {
                card = (Machine as DoubleOrNothingMachine).Double(User.DoubleOrNothingData, userAction.DoubleSelection, currentWinnings, User.BetAmount, betNumber == 0, UserManager.Instance.GetExperiment("DON"), out win);
                currentWinnings = win;
                (View as DoubleOrNothingView).DisplayValue(card, currentWinnings == 0);
            }
            else if (userAction.QuadSelection != DoubleOrNothingCard.None)
            {
                card = (Machine as DoubleOrNothingMachine).Quad(User.DoubleOrNothingData, userAction.QuadSelection, currentWinnings, User.BetAmount, betNumber == 0, UserManager.Instance.GetExperiment("DON"), out win);
                currentWinnings = win;
                (View as DoubleOrNothingView).DisplayValue(card, currentWinnings == 0);
            }
        }
    }

    /// <summary>
    /// Credits the net change from the starting amount. Start 100 and finish 400: 300 is added and
    /// tracked as inflow. A loss leaves currentWinnings at 0, so -100 is applied and 100 is tracked
    /// as outflow.
    /// </summary>
    private void End()
    {
        double creditsWin = currentWinnings - startingWinnings;
        User.UpdateResource(new Resource() { Name = "Credits", Count = creditsWin });

        if (creditsWin > 0)
        {
            User.Stats.TrackInflow("DoubleOrNothing", creditsWin);
        }
        else if (creditsWin < 0)
        {
            User.Stats.TrackOutflow("DoubleOrNothing", (creditsWin * -1));

            // Ad hooks fire for losses strictly between 10,000 and 100,000 (small) or strictly
            // above 100,000 (big); a loss of 5,000 triggers neither.
            if (creditsWin * -1 > 10000 && creditsWin * -1 < 100000)
            {
                AdManager.Instance.TriggerAdHook("sale_after_megabet_loss_small");
            }
            else if (creditsWin * -1 > 100000)
            {
                AdManager.Instance.TriggerAdHook("sale_after_megabet_loss_big");
            }
        }

        (StateMachine as BonusStateMachine).TotalWinnings = creditsWin;

        StatsManager.Instance.LogEvent("DoubleOrNothingExit", new Dictionary<string, object> { { "loss", (currentWinnings == 0).ToString() }, { "bets", betNumber.ToString() } });

        (View as DoubleOrNothingView).GameOver(currentWinnings == 0);
    }
    /// <summary>
    /// A chain ends on a loss or after the bet with betNumber 4, so at most five bets run, numbered
    /// 0 to 4. Otherwise a new choice state takes the updated winnings and betNumber + 1.
    /// </summary>
    private void DoubleOrNothingResultState_OnDisplayCompleted()
    {
        (View as DoubleOrNothingView).UpdatePrompts(currentWinnings);
        if (currentWinnings == 0 || betNumber == 4)
        {
            End();
        }
        else
        {
            StateMachine.TransitionTo(new DoubleOrNothingChoiceState(currentWinnings, startingWinnings, betNumber + 1));
        }
    }

    /// <summary>
    /// On the take-winnings path the completion handler was never added; removing an absent
    /// delegate from a C# event does nothing.
    /// </summary>
    public override void ExitState()
    {
        base.ExitState();
        (View as DoubleOrNothingView).OnDisplayCompleted -= DoubleOrNothingResultState_OnDisplayCompleted;
    }
}
