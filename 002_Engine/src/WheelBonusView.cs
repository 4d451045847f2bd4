using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Engine;

/// <summary>
/// Wheel bonus screen: a ladder of steps, one per wheel position, and a wheel the player drags to
/// spin. Each spin lands on the next result's step count; a marker walks that many steps from the
/// last stop (from before the first step at the start), a paying step flies its value to the
/// winnings and goes empty, and a spent step shows a skull and ends the round.
/// </summary>
public class WheelBonusView : ScreenBehavior, IBonusView
{
	public WheelSpinner Spinner;
	public WheelBonusStep StepPrefab;
	// Step i (in the config's position order) is placed at FirstStepPosition + i * StepOffset.
	public Vector3 FirstStepPosition;
	public Vector3 StepOffset = new Vector3(0f, 80f, 0f);
	public tk2dTextMesh WinningText;

	public string ConfigName;
	public GameLogic GameLogic;

	public event System.Action OnComplete;

	private WheelConfig Config;
	private WheelBonusMachine Machine;

	private List<WheelBonusStep> Steps;
	private Dictionary<int, WheelBonusStep> StepsByPosition;

	private Queue<WheelResult> Results;
	private List<int> Available;
	private int CurrentPosition;
	private double Bet;
	private double WinSoFar;

	void Start()
	{
		int experiment = UserManager.Instance.GetExperiment("E2");
		TextAsset configFile;
		if (experiment == 1 || experiment == 3)
		{
			configFile = Resources.Load("BonusConfigs/" + ConfigName + "_b") as TextAsset;
		}
		else
		{
			configFile = Resources.Load("BonusConfigs/" + ConfigName) as TextAsset;
		}
		Stream s = new MemoryStream(configFile.bytes);

		Config = new WheelConfig(s);
		Machine = new WheelBonusMachine(Config);

		this.StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

		Steps = new List<WheelBonusStep>();
		StepsByPosition = new Dictionary<int, WheelBonusStep>();
		for (int i = 0; i < Config.Positions.Count; i++)
		{
			WheelBonusStep step = Instantiate(StepPrefab, Vector3.zero, Quaternion.identity) as WheelBonusStep;
			step.transform.parent = transform;
			step.transform.localPosition = FirstStepPosition + StepOffset * i;
			step.transform.localRotation = Quaternion.identity;
			Steps.Add(step);
			StepsByPosition[Config.Positions[i].Position] = step;
		}

		Spinner.DragModeEnabled = false;
		Spinner.OnSpinComplete = Spinner_OnSpinComplete;
	}

	/// <summary>
	/// Starts a round: results are the spins to come (each a step count and a bet multiplier, 0 for
	/// the last), positions the wheel's steps with their rewards. The queue is copied, since the
	/// state still reads it after this call.
	/// </summary>
	public void InitSteps(Queue<WheelResult> results, List<WheelPosition> positions)
	{
		Results = new Queue<WheelResult>(results);
		Bet = UserManager.Instance.User.BetAmount;
		Available = new List<int>();
		foreach (WheelPosition position in positions)
		{
			WheelBonusStep step;
			if (StepsByPosition.TryGetValue(position.Position, out step))
			{
				step.Reset();
				step.Init(position.Reward * Bet);
				Available.Add(position.Position);
			}
		}
		CurrentPosition = -1;
		WinSoFar = 0;
		UpdateWinnings();

		PrepareSpin();
	}

	/// <summary>
	/// Points the wheel at the next result; numbers that would reach a step still holding its value
	/// are coloured as good.
	/// </summary>
	private void PrepareSpin()
	{
		List<int> good = new List<int>();
		for (int i = 1; i <= 9; i++)
		{
			if (Available.Contains((CurrentPosition + i) % Config.Positions.Count))
			{
				good.Add(i);
			}
		}
		Spinner.SetDestination(Results.Peek().Steps, good);
		Spinner.UpdateValues();
		Spinner.SpinDoinker.SetActive(true);
		Spinner.DragModeEnabled = true;
	}

	private void Spinner_OnSpinComplete()
	{
		StartCoroutine(MoveMarker(Results.Dequeue()));
	}

	private IEnumerator MoveMarker(WheelResult result)
	{
		float stepTime = 0.3f;
		int target = CurrentPosition;
		for (int i = 1; i <= result.Steps; i++)
		{
			target = (CurrentPosition + i) % Config.Positions.Count;
			WheelBonusStep step;
			if (StepsByPosition.TryGetValue(target, out step))
			{
				step.FlashStep((i - 1) * stepTime, i == result.Steps);
			}
		}
		CurrentPosition = target;

		yield return new WaitForSeconds(result.Steps * stepTime + 0.5f);

		WheelBonusStep landed;
		StepsByPosition.TryGetValue(target, out landed);
		if (result.Winning > 0)
		{
			Available.Remove(target);
			if (landed != null)
			{
				landed.FlyValueTo(WinningText.transform.position);
			}
			yield return new WaitForSeconds(1f);
			WinSoFar += result.Winning * Bet;
			UpdateWinnings();
		}
		else if (landed != null)
		{
			landed.SetEmpty();
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Pot_Skull") as AudioClip, 1, 0, -1);
		}

		yield return new WaitForSeconds(1f);

		if (Results.Count > 0)
		{
			PrepareSpin();
		}
		else
		{
			this.GameLogic.DisplayFreeSpinDialog(WinSoFar);
			yield return new WaitForSeconds(3f);
			if (OnComplete != null)
			{
				OnComplete();
			}
		}
	}

	private void UpdateWinnings()
	{
		WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.OptionalDecimals);
		WinningText.Commit();
	}

	/*******************************************************************************************************************************************/
	/******************************************************************************/
	// For IBonusView
	/******************************************************************************/
	/*******************************************************************************************************************************************/

	public void Reset()
	{
		// Called on every show and hide, the first time before Start has built the steps.
		if (Steps == null)
		{
			return;
		}
		foreach (WheelBonusStep step in Steps)
		{
			step.Reset();
		}
		Spinner.DragModeEnabled = false;
		Spinner.SpinDoinker.SetActive(false);
		Spinner.Reset();
		WinSoFar = 0;
		UpdateWinnings();
	}
}
