/*
 * Runs the on-screen slot machine. It loads a config file, builds the reel views and per-cell
 * effect objects in a grid laid out from ReelRect, and turns SlotAnimation objects into trails,
 * highlights, doobers, sticky-symbol effects and UI calls. Update runs a small timer queue and,
 * while drag mode is on, lets the player drag all reels together, either flinging them into a spin
 * or snapping them back. Start must run first, since it creates Config, the state machine and the
 * reels that other methods index. Grids are indexed [reel][row], with rows counted downward from
 * the top of ReelRect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Engine;
using Wellezo.Core.Util;

public class SlotMachineView : ScreenBehavior
{
	public GameObject ReelPrefab;
	public GameObject Content;
	/// <summary>
	/// Read as a rectangle in Content's local space: x,y is the top-left corner, z is the total
	/// width split evenly across reels, and w is the total height split evenly across visible rows
	/// (rows go downward, so y decreases).
	/// </summary>
	public Vector4 ReelRect;
	public tk2dTextMesh PaylineWinDisplay;

	public GameLogic GameLogic;

	public GameObject DooberSpawnerPrefab;
	public GameObject DooberTarget;

	public string SlotConfigName;
	public GameObject HighlightEffect;
	public tk2dSpriteAnimation AnimationLibrary;
	public GameObject BGDim;
	public SwapAnimationDoober SwapAnimationDoober;
	public SymbolBGEffect SymbolBGEffectPrefab;

	/// <summary>
	/// Per-cell grids indexed [reel][row], filled by BuildEffects; they stay null until it runs, so
	/// the highlight, doober and shift-effect paths need BuildEffects first.
	/// </summary>
	private List<List<DooberEmitter>> DooberSpawners;
	/// <summary>
	/// An entry is null when SymbolBGEffectPrefab is unset, so readers must null-check each
	/// element.
	/// </summary>
	private List<List<SymbolBGEffect>> BGEffects;
	
	private List<List<Highlight>> SymbolHighlights;
	private List<Highlight> ReelHighlights;
	
	private Engine.SlotMachine Machine;
	public SlotConfig Config;
	private User User;

	public GameObject PaylineRenderer;

	public GameObject StaticPaylineRenderer;
	/// <summary>
	/// Pending delayed callbacks, polled every frame in Update against Time.fixedTime, the same
	/// clock AddTimerEntry uses to set due times.
	/// </summary>
	private List<TimerEntry> TimerQueue;
	private bool dragging;
	private Vector3 lastWorldTouch;
	private float dragDelta;
	/// <summary>
	/// Scratch list that lets Update collect due entries first and remove them afterwards, so
	/// TimerQueue is never changed while it is being enumerated.
	/// </summary>
	private List<TimerEntry> matchedTimerEntries = new List<TimerEntry>();
	/// <summary>
	/// Recent per-frame drag speeds, measured in reel heights per second; only the newest 10
	/// samples are kept, and their mean decides between a fling and a snap-back.
	/// </summary>
	private List<float> dragVelocity = new List<float>();
	/// <summary>
	/// Snap-back tweens from the last released drag; Spin kills them so they cannot keep moving
	/// reels that have started spinning.
	/// </summary>
	private List<Tweener> DragTweens = new List<Tweener>();

	protected SlotsStateMachine SlotsStateMachine
	{
		get
		{
			// Yields null when the current state machine is not a SlotsStateMachine, which
			// StopSpinning would then dereference.
			return StateMachine as SlotsStateMachine;
		}
	}

	public bool DragModeEnabled { get; set; }

	
	private void Start()
	{
		DragModeEnabled = false;
		TimerQueue = new List<TimerEntry>();
		User = UserManager.Instance.User;

		TextAsset configText;
		// Values 1 and 3 load the config with the "_b" suffix; any other value loads the base
		// config of the same name.
		int experiment = UserManager.Instance.GetExperiment("E2");
		if (experiment == 1 || 
		    experiment == 3)
		{
			configText = Resources.Load("SlotMachineConfigs/" + SlotConfigName + "_b") as TextAsset;
		}
		else
		{
			configText = Resources.Load("SlotMachineConfigs/" + SlotConfigName) as TextAsset;
		}
		// SlotConfig reads from a stream, so the TextAsset's raw bytes are wrapped in a
		// MemoryStream.
		System.IO.Stream configStream = new System.IO.MemoryStream(configText.bytes);
		Config = new SlotConfig(configStream);

		Machine = new Engine.SlotMachine(Config);
		if (Config.AutoSpin == true)
		{
			StateMachine = new AutoSpinSlotsStateMachine(Machine, User, this, GameLogic);
			StateMachine.TransitionTo(new IdleGameState());
		}
		else
		{
			StateMachine = new SlotsStateMachine(Machine, User, this, GameLogic);
			StateMachine.TransitionTo(new IdleGameState());
		}
		// Config must exist before this call, because BuildReels copies AvoidEdgeWilds from it
		// onto each reel.
		BuildReels(Config.ReelCount);

		for (int i = 0; i < Reels.Count; i++)
		{
			ReelView reel = Reels[i];
			reel.VisibleSymbols = Config.VisibleSymbolsPerReel;
			reel.SymbolBG = Config.SymbolBG;
			reel.Symbols = Config.Layout[i];
			// Random.Range with int arguments excludes the upper bound, so the start position is
			// always a valid index into the reel's symbol list.
			reel.ReelPosition = UnityEngine.Random.Range(0, reel.Symbols.Count);
			reel.SwapAnimationDoober = SwapAnimationDoober;
		}

		RemoveBGDim();
	}

	private void Update()
	{

		// Due entries are gathered in one pass, then run and removed in a second. A callback that
		// adds a new entry only appends to TimerQueue, so that entry runs on a later frame at the
		// earliest.
		if (TimerQueue.Count > 0)
		{
			// check for things to do

			foreach (TimerEntry entry in TimerQueue)
			{
				if (entry.Time < Time.fixedTime)
				{
					// this function is the one that is run
					matchedTimerEntries.Add(entry);
				}
			}


			foreach (TimerEntry entry in matchedTimerEntries)
			{
				// Entries marked invalid are still dropped from the queue; their callbacks are
				// simply skipped.
				if (entry.Valid)
				{
					entry.Callback();
				}
				TimerQueue.Remove(entry);
			}
			matchedTimerEntries.Clear();
		}

		// Drag input is ignored while any modal UI is open.
		if (DragModeEnabled == true && GameLogic.UI.Modal == ModalMode.Off)
		{
			bool released = false;
			bool pressed = false;
			Vector2 position = Vector2.zero;
			if (Input.touches.Length > 0)
			{
				Touch touch = Input.touches[0];
				released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				pressed = touch.phase == TouchPhase.Began;
				position = touch.position;
			}

			// A held mouse button overrides the touch position and press state, so mouse and touch
			// are not combined.
			if (Input.GetMouseButton(0))
			{
				pressed = Input.GetMouseButtonDown(0);
				position = new Vector2(Input.mousePosition.x,
				                       Input.mousePosition.y);
			}
			released = Input.GetMouseButtonUp(0);

			if (pressed)
			{
				Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(position);
				RaycastHit hit;
				if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					return;
				}

				// Only colliders on layer 8 start a drag; any other hit ends this frame's drag
				// handling.
				if (hit.collider.gameObject.layer != 8)
				{
					return;
				}

				lastWorldTouch = hit.point;
				dragging = true;
				dragDelta = 0;
				dragVelocity.Clear();

				// Clears running win animations as soon as a drag begins, before any reel moves.
				RaiseClearAnimations();
			}

			if (released)
			{
				if (!dragging)
				{
					return;	
				}

				dragging = false;
				float avg = 0;
				foreach (float f in dragVelocity)
				{
					avg += f;
				}
				// If no drag frame was recorded, dragVelocity is empty and this divides by zero.
				avg /= dragVelocity.Count;
				// The mean is in reel heights per second, and multiplying by rows turns it into
				// symbols per second. For example, samples averaging 1.5 with 3 visible rows give
				// 4.5, which is above 4 and so flings into DragSpin(4.5).
				avg *= Config.VisibleSymbolsPerReel;

				if (avg > 4f)
				{
					DragSpin(avg);
				}
				else
				{
					// Drag mode stays off while the reels ease back by -dragDelta to where the
					// drag began; each tween's OnComplete turns it on again, so the first one to
					// finish re-enables dragging.
					DragModeEnabled = false;
					DragTweens.Clear();
					for (int i = 0; i < Config.ReelCount; i++)
					{
						DragTweens.Add(HOTween.To(this.Reels[i], 1.0f, 
							new TweenParms()
							.Prop("ReelPosition", -dragDelta, true)
							.Ease(EaseType.EaseOutBack)
							.OnComplete(delegate { DragModeEnabled = true; })));
					}
				}
			}

			if (dragging)
			{
				Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(position);
				RaycastHit hit;
				if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					return;	
				}

				// Vertical hit movement since the last frame, as a fraction of reel height; amount
				// is positive when the pointer moves up, and the stored velocity sample has the
				// opposite sign.
				float amount = -(lastWorldTouch - hit.point).y / ReelRect.w;
				dragVelocity.Add((lastWorldTouch - hit.point).y / ReelRect.w / Time.deltaTime);
				if (dragVelocity.Count > 10)
				{
					dragVelocity.RemoveAt(0);
				}

				RollReel(amount);

				// A fresh raycast after rolling the reels sets lastWorldTouch for the next frame;
				// if it misses, the old point is kept.
				ray = tk2dCamera.Instance.camera.ScreenPointToRay(position);
				if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					return;	
				}
				lastWorldTouch = hit.point;
			}
		}
	}

	/// <summary>
	/// Converts a reel-height fraction into symbol positions and moves every reel by the same
	/// amount. For example, 0.2 with 3 visible rows adds 0.6 to each ReelPosition and to dragDelta,
	/// which the snap-back later undoes.
	/// </summary>
	public void RollReel(float amount)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].ReelPosition += amount * Config.VisibleSymbolsPerReel;
		}
		dragDelta += amount * Config.VisibleSymbolsPerReel;
	}

	public void SetReelSpinSpeed(float speed)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].SpinSpeed = speed;
		}
	}


	public void Spin()
	{
		// The string overload matches ShowAllPaylines, which starts the coroutine by the same
		// name.
		StopCoroutine("PaylineSpray");
		foreach(Tweener tween in DragTweens)
		{
			tween.Kill();
		}
		SetReelSpinSpeed(Config.SpinningSpeed);
		RaiseSpin();
	}

	/// <summary>
	/// Uses the fling velocity as the reels' spin speed instead of Config.SpinningSpeed, then
	/// raises OnSpin in the same way as Spin.
	/// </summary>
	public void DragSpin(float velocity)
	{
		SetReelSpinSpeed(velocity);
		RaiseSpin();
	}
	public void SpinningStarted()
	{
	}

	public void SpinningComplete()
	{
	}

	/// <summary>
	/// Builds one doober emitter, one symbol highlight and one optional background effect for each
	/// cell, plus one full-height highlight per reel. Cell centres are ReelRect.x + (i + 0.5) *
	/// cellWidth and ReelRect.y - (j + 0.5) * cellHeight; for example, with a rect of (-400, 300,
	/// 800, 600), 5 reels and 3 rows, reel 1, row 2 is centred at (-160, -200).
	/// </summary>
	public void BuildEffects()
	{
		DooberSpawners = new List<List<DooberEmitter>>();
		SymbolHighlights = new List<List<Highlight>>();
		ReelHighlights = new List<Highlight>();
		BGEffects = new List<List<SymbolBGEffect>>();

		for (int i = 0; i < Config.ReelCount; i++)
		{
			List<DooberEmitter> reelSpawners = new List<DooberEmitter>();
			List<Highlight> reelHighlights = new List<Highlight>();
			List<SymbolBGEffect> reelBGEffects = new List<SymbolBGEffect>();

			for (int j = 0; j < Config.VisibleSymbolsPerReel; j++)
			{
				GameObject spawned = Instantiate(DooberSpawnerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				spawned.transform.parent = Content.transform;
				spawned.transform.localPosition = new Vector3(
					(float)(ReelRect.x + (i + 0.5) * (ReelRect.z / Config.ReelCount)),
					(float)(ReelRect.y - (j + 0.5) * (ReelRect.w / Config.VisibleSymbolsPerReel)),
					-0.5f);
				// Pushes the emitter 800 units along the direction from its world position toward
				// the world origin, applied to its local position; if it sits exactly at the
				// origin, the normalized vector is zero and it stays put.
				Vector3 normal = new Vector3(0, 0, 0) - spawned.transform.position;
				normal.Normalize();
				normal *= 800f;
				spawned.transform.localPosition = spawned.transform.localPosition + normal;
				spawned.transform.localRotation = Quaternion.identity;

				spawned.GetComponent<DooberEmitter>().Target = DooberTarget;
				reelSpawners.Add(spawned.GetComponent<DooberEmitter>());
				// Highlights take the cell's top-left corner as origin and a negative height, so
				// their box extends downward from that corner.
				reelHighlights.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z / Config.ReelCount), 
				                                  ReelRect.y - j * (ReelRect.w / Config.VisibleSymbolsPerReel), -0.12f, 
				                                  ReelRect.z / Config.ReelCount, -(ReelRect.w / Config.VisibleSymbolsPerReel)));

				SymbolBGEffect spawnedEffect = null;
				if (SymbolBGEffectPrefab != null)
				{
					spawnedEffect = Instantiate(SymbolBGEffectPrefab, Vector3.zero, Quaternion.identity) as SymbolBGEffect;
					spawnedEffect.transform.parent = Content.transform;
					spawnedEffect.transform.localPosition = new Vector3(
						(float)(ReelRect.x + (i + 0.5) * (ReelRect.z / Config.ReelCount)),
						(float)(ReelRect.y - (j + 0.5) * (ReelRect.w / Config.VisibleSymbolsPerReel)),
						-0.05f);
					spawnedEffect.gameObject.SetActive(false);
				}
				reelBGEffects.Add(spawnedEffect);
			}
			ReelHighlights.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z / Config.ReelCount), 
			                                  ReelRect.y, -0.12f, 
			                                  ReelRect.z / Config.ReelCount, -(ReelRect.w)));

			SymbolHighlights.Add(reelHighlights);
			DooberSpawners.Add(reelSpawners);
			BGEffects.Add (reelBGEffects);
		}
	}

	/// <summary>
	/// Spawns a hidden highlight under Content. Its box is set from the given origin and size, and
	/// it is only shown later by ShowSymbolHighlight or ShowReelHighlight.
	/// </summary>
	public Highlight BuildHighlight(float x, float y, float z, float width, float height)
	{
		GameObject highlight = Instantiate(HighlightEffect, Vector3.zero, Quaternion.identity) as GameObject;
		highlight.transform.parent = Content.transform;
		highlight.transform.localRotation = Quaternion.identity;
		Highlight comp = highlight.GetComponent<Highlight>();

		comp.Origin = new Vector3(x, y, z);
		comp.Box = new Vector2(width, height);
		highlight.SetActive(false);

		return comp;
	}
	/// <summary>
	/// x is the reel index and y the visible row, matching the [reel][row] layout of
	/// SymbolHighlights.
	/// </summary>
	public void ShowSymbolHighlight(int x, int y)
	{
		SymbolHighlights[x][y].gameObject.SetActive(true);
		SymbolHighlights[x][y].Play();
	}

	public void ShowReelHighlight(int reelNum)
	{
		ReelHighlights[reelNum].gameObject.SetActive(true);
		ReelHighlights[reelNum].Play();
	}

	public void HideAllHighlights()
	{
		foreach (List<Highlight> highlightList in SymbolHighlights)
		{
			foreach (Highlight highlight in highlightList)
			{
				highlight.Stop();
				highlight.gameObject.SetActive(false);
			}
		}
		
		foreach (Highlight highlight in ReelHighlights)
		{
			highlight.Stop();
			highlight.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Replaces the reel list and places reel i at the left edge of its column. Its completion
	/// event is routed through reelView_OnSpinCompleted so listeners receive a reel index rather
	/// than the ReelView.
	/// </summary>
	public void BuildReels(int count)
	{
		reels = new List<ReelView>();
		
		for (int i = 0; i < count; i++)
		{
			GameObject spawned = Instantiate(ReelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			spawned.transform.parent = Content.transform;
			spawned.transform.localPosition = new Vector3(ReelRect.x + i * (ReelRect.z / count), ReelRect.y, -0.1f);
			spawned.transform.localRotation = Quaternion.identity;
			ReelView controller = spawned.GetComponent<ReelView>();
			controller.AvoidEdgeWilds = Config.AvoidEdgeWilds;
			controller.ArtSet = GameLogic.ArtSet;
			controller.OnSpinCompleted += reelView_OnSpinCompleted;
			controller.Size = new Vector2(ReelRect.z / count, ReelRect.w);
			controller.SyncHiddenPrefab = SyncHiddenPrefab;
			reels.Add(controller);
		}
	}

	private List<ReelView> reels;
	public List<ReelView> Reels
	{
		get
		{
			return reels;
		}
	}

	public void ChangeReelSpeeds(float speed)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].ChangeReelSpeeds(speed);
		}
	}

	/// <summary>
	/// Each Raise method below invokes its event only when at least one handler is attached.
	/// </summary>
	public event EventHandler OnSpin;
	public void RaiseSpin()
	{
		if (OnSpin != null)
		{
			OnSpin(this, EventArgs.Empty);
		}
	}

	public event EventHandler OnClearAnimations;
	public void RaiseClearAnimations()
	{
		if (OnClearAnimations != null)
		{
			OnClearAnimations(this, EventArgs.Empty);
		}
	}

	public event EventHandler<BetChangedEventArgs> OnBetChanged;
	public void RaiseBetChanged(float newBet)
	{
		if (OnBetChanged != null)
		{
			OnBetChanged(this, new BetChangedEventArgs() { BetValue = newBet });
		}
	}

	public event EventHandler<ReelTouchedEventArgs> OnReelTouched;
	public void RaiseReelTouched(int reelIndex)
	{
		if (OnReelTouched != null)
		{
			OnReelTouched(this, new ReelTouchedEventArgs() { ReelIndex = reelIndex });
		}
	}

	public event EventHandler OnScreenTouched;
	public void RaiseScreenTouched()
	{
		if (OnScreenTouched != null)
		{
			OnScreenTouched(this, EventArgs.Empty);
		}
	}

	public event EventHandler<SpinCompleteEventArgs> OnSpinComplete;
	public void RaiseSpinComplete(int reelIndex)
	{
		if (OnSpinComplete != null)
		{
			OnSpinComplete(this, new SpinCompleteEventArgs() { ReelIndex = reelIndex });
		}
	}

	public event EventHandler OnWaitComplete;
	public void RaiseWaitComplete()
	{
		if (OnWaitComplete != null)
		{
			OnWaitComplete(this, EventArgs.Empty);
		}
	}

	public event EventHandler OnFreeSpin;
	public void RaiseFreeSpin()
	{
		if (OnFreeSpin != null)
		{
			OnFreeSpin(this, EventArgs.Empty);
		}
	}

	public event EventHandler OnBonusRound;
	public void RaiseBonusRound()
	{
		if (OnBonusRound != null)
		{
			OnBonusRound(this, EventArgs.Empty);
		}
	}

	public event EventHandler OnDouble;
	/// <summary>
	/// Cancels any big-win display and stops autospin, and clears animations before OnDouble
	/// handlers run.
	/// </summary>
	public void RaiseDouble()
	{
		GameLogic.UI.CancelBigWin();
		GameLogic.Autospinning = false;

		RaiseClearAnimations();
		if (OnDouble != null)
		{
			OnDouble(this, EventArgs.Empty);
		}
	}

	public event EventHandler OnCannotAffordSpin;
	public void RaiseCannotAffordSpin()
	{
		if (OnCannotAffordSpin != null)
		{
			OnCannotAffordSpin(this, EventArgs.Empty);
		}
	}

	public void StartSpinningAllReels()
	{
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Reel_Start") as AudioClip, 1f, 0f, -1);
		for(int i = 0; i < this.Reels.Count; ++i)
		{
			this.Reels[i].StartSpin(1);
		}
	}

	public void StopAnimations()
	{
		ClearLines();

		// StopAllSymbolAnimations also hides the background dim.
		StopAllSymbolAnimations();
		HideAllHighlights();
		GameLogic.UI.StopShowBoardWin();

		PaylineWinDisplay.gameObject.SetActive(false);
	}

	/// <summary>
	/// ORs contributor into target for the first length reels only, bounds-checking contributor but
	/// not target. For example, with length 3 (a three-reel win), cells on reels 3 and 4 of the
	/// payline stay off even if the payline covers them.
	/// </summary>
	public void CombineMasks(MachineMask target, MachineMask contributor, int length)
	{
		for (int j = 0; j < length; j++)
		{
			for (int k = 0; k < target[j].Count; k++)
			{
				if (contributor.Count > j && contributor[j].Count > k && contributor[j][k] == true)
				{
					target[j][k] = true;
				}
			}
		}
	}

	public void DisplayAnimation(SlotAnimation anim)
	{
		// This check and the DoubleExpBanner check are separate ifs; the else-if chain that
		// follows begins at WinningLineAnimation.
		if (anim is AllWinningLinesAnimations)
		{
			// Builds a ReelCount by VisibleSymbolsPerReel grid that starts all false, so the
			// combined mask always covers the full machine.
			MachineMask activeMask = new MachineMask();
			for (int j = 0; j < Config.ReelCount; j++)
			{
				activeMask.Add(new Engine.ReelMask());
			}
			
			foreach (Engine.ReelMask mask in activeMask)
			{
				for (int j = 0; j < Config.VisibleSymbolsPerReel; j++)
				{
					mask.Add(false);
				}
			}
			
			for (int i = 0; i < (anim as AllWinningLinesAnimations).Lines.Count; i++)
			{
				WinningLine winLine = (anim as AllWinningLinesAnimations).Lines[i];

				CombineMasks(activeMask, winLine.Payline.Mask, winLine.Payout.Count);

				DisplayTrail(winLine, false, 1f, anim.Duration);
			}
			
			foreach (WinningScatter scatter in (anim as AllWinningLinesAnimations).Scatters)
			{
				foreach (Vector2 match in scatter.Matches)
				{
					// Scatter matches carry the reel index in x and the row in y.
					activeMask[Convert.ToInt32(match.x)][Convert.ToInt32(match.y)] = true;
				}
			}
		
			FocusSymbols(activeMask, FocusLevel.FlashAnimation);
			
			if ((anim as AllWinningLinesAnimations).BigWin != BigWinType.Not)
			{
				GameLogic.UI.ShowBoardWin((anim as AllWinningLinesAnimations).Reward, 
					anim.Duration,
					(anim as AllWinningLinesAnimations).Deltas,
					true);
				GameLogic.UI.ShowBoardBigWin(anim.Duration, (anim as AllWinningLinesAnimations).BigWin);
			}
			else
			{
				GameLogic.UI.ShowBoardWin((anim as AllWinningLinesAnimations).Reward, 
					anim.Duration,
					(anim as AllWinningLinesAnimations).Deltas, 
					false);
			}

			if (!string.IsNullOrEmpty((anim as AllWinningLinesAnimations).WinSound))
			{
				GameLogic.DuckBGAudio(PlaySound((anim as AllWinningLinesAnimations).WinSound, 1f, 0f));
			}

			// Credits are refreshed here except when the auto-spin state machine is in use.
			if (!(StateMachine is AutoSpinSlotsStateMachine))
			{
				GameLogic.UI.UpdateCredits(User.Credits, false);
			}

			ApplyBGDim();
		}

		if (anim is DoubleExpBannerAnimation)
		{
			GameLogic.UI.ShowBoardBigWin(anim.Duration, BigWinType.DoubleExp);
		}

		if (anim is WinningLineAnimation)
		{
			WinningLine line = (anim as WinningLineAnimation).Line;
			DisplayTrail(line, true);

			FocusSymbols(line, FocusLevel.Animation);
			ApplyBGDim();
		}
		else if (anim is WinningScatterAnimation)
		{
			WinningScatter scatter = (anim as WinningScatterAnimation).Scatter;
			FocusSymbols(scatter, FocusLevel.Bright);
			ApplyBGDim();
		}
		else if (anim is ShowFreeSpinSummaryDialogAnimation)
		{
			ShowFreeSpinSummaryDialogAnimation fsAnim = anim as ShowFreeSpinSummaryDialogAnimation;
			GameLogic.DisplayFreeSpinDialog(fsAnim.TotalWinnings);
		}
		else if (anim is ExpGrantAnimation)
		{
			ExpGrantAnimation expAnim = anim as ExpGrantAnimation;
			int dooberCount = GameConfig.Instance.NumberOfXpDoobers(UserManager.Instance.User.Level.LevelNum, expAnim.Count);
			// Doobers fly from the emitter of the cell where the item landed, spread over an
			// 80-unit-wide rectangle centred on zero.
			DooberSpawners[Convert.ToInt32(expAnim.Item.Pos.x)][Convert.ToInt32(expAnim.Item.Pos.y)].
				Emit(dooberCount, 
				     0.1f, 
				     Rect.MinMaxRect(-40, 40, 40, -40));
			Reels[Convert.ToInt32(expAnim.Item.Pos.x)].GetSymbolAtRelative(
				Convert.ToInt32(expAnim.Item.Pos.y)).ShowFlair();

			if (expAnim.TriggerExpBar)
			{
				GameLogic.UI.UpdateExp(User.Exp, false);
				PlaySound("AdventureSlots_Diamonds_Appear", 0.4f, 0f);
			}
		}
		else if (anim is ShowLevelUpDialogAnimation)
		{
			GameLogic.UI.ShowLevelUpDialog((anim as ShowLevelUpDialogAnimation).Level);
			GameLogic.Autospinning = false;
		}
		else if (anim is BonusSymbolTriggeredAnimation)
		{
			BonusAnimateSymbols((anim as BonusSymbolTriggeredAnimation).Symbol);
			ApplyBGDim();
		}
		else if (anim is ApplyStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as ApplyStickySymbolsAnimation).Stickies, true, true);
		}
		else if (anim is UpdateStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as UpdateStickySymbolsAnimation).Stickies, false, false);
		}
		else if (anim is LockStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as LockStickySymbolsAnimation).Stickies, true, false);
		}
		else if (anim is SwapSymbolAnimation)
		{
			SwapSymbolAnimation swap = anim as SwapSymbolAnimation;
			for (int i = 0; i < swap.Targets.Count; ++i)
			{
				// Each target starts 0.2 seconds after the previous one, so swaps ripple in order;
				// the chime below plays once for the whole batch.
				PlaySwapAnimation(swap.Targets[i].x, swap.Targets[i].y, swap.Targets[i].Symbol, "Lotus", i * 0.2f);
			}
			if (swap.Targets.Count > 0)
			{
				PlaySound("FarEast/chimes_short1", 1f, 0f);
			}
		}
		else if (anim is WaitForBlockingDialog)
		{
			GameLogic.WaitForBlockingDialog();
		}
		else if (anim is ShiftReelsAnimation)
		{
			RemoveBGDim();
			List<int> shifts = (anim as ShiftReelsAnimation).Shifts;

			// find max shift
			int max = 0;
			int maxreel = -1;
			// The strict greater-than keeps the first reel on ties. For shifts [0, -2, 2, 1], reel
			// 1 is chosen, and only reel 1 gets true for Shift's second argument. If every shift
			// is 0, maxreel stays -1.
			for (int i = 0; i < shifts.Count; ++i)
			{
				if (Math.Abs(shifts[i]) > max)
				{
					maxreel = i;
					max = Math.Abs(shifts[i]);
				}
			}

			for (int i = 0; i < shifts.Count; ++i)
			{
				if (shifts[i] != 0)
				{
					Reels[i].Shift(shifts[i], i == maxreel);

					List<SymbolBGEffect> reelEffect = BGEffects[i];
					foreach (SymbolBGEffect effectBG in reelEffect)
					{
						if (effectBG != null)
						{
							// we need to show it for the number of shifted
							effectBG.Display(Math.Abs(shifts[i]), shifts[i] > 0);
						}
					}
				}
			}
		}
		else if (anim is NoShiftReelsAnimation)
		{
			foreach (ReelView reel in Reels)
			{
				reel.ClearNonVisibleSwappedSymbols();
			}
		}
		else if (anim is ShowPostWinAd)
		{
			AdManager.Instance.TriggerAdHook("after_bonus_win_resolution");
		}
	}

	private void PlaySwapAnimation(int x, int y, Symbol target, string animation, float delay)
	{
		Debug.Log("Swap Animation at " + x + " " + y);
		Reels[x].PlaySwapAnimation(y, target, animation, delay);
	}

	public void ShowAllPaylines()
	{
		GameLogic.UI.ShowBoardText("Paylines", 
		                           Config.Paylines.Count*0.1f);
		StartCoroutine("PaylineSpray");
	}

	public IEnumerator PaylineSpray()
	{
		foreach (Payline payline in Config.Paylines)
		{
			WinningLine line = new WinningLine() { Payline = payline };
			DisplayTrail(line);
			yield return new WaitForSeconds(0.1f);
		}
	}

	#region Timer
	public TimerEntry AddTimerEntry(float delta, System.Action callback)
	{
		TimerEntry entry = new TimerEntry() { Callback = callback, Time = Time.fixedTime + delta };
		TimerQueue.Add(entry);
		return entry;
	}

	#endregion


	/// <summary>
	/// Stops the reel at its final position from the state machine's last spin result, so LastSpin
	/// must be set before this is called.
	/// </summary>
	public void StopSpinning(int reelIndex, bool instant, List<int> anticipationSymbols)
	{
		Reels[reelIndex].CompleteSpinAt(SlotsStateMachine.LastSpin.Result.FinalPositions[reelIndex], false, anticipationSymbols);

	}

	/// <summary>
	/// Turns the sending ReelView into its index in the reel list before raising OnSpinComplete.
	/// </summary>
	private void reelView_OnSpinCompleted(object sender, EventArgs e)
	{
		RaiseSpinComplete(reels.IndexOf(sender as ReelView));
	}

	/// <summary>
	/// Builds a static line through the payline instantly: it starts at the left edge of reel 0,
	/// passes the centre of each reel's marked row, and ends at the right edge of the last reel.
	/// Earlier lines are cleared first.
	/// </summary>
	private void DisplayLine(WinningLine line)
	{
		ClearLines();


		GameObject lineObject = Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity) as GameObject;
		Trail trail = lineObject.GetComponent<Trail>();
		lineObject.transform.parent = Content.transform;
		lineObject.transform.localRotation = Quaternion.identity;
		lineObject.transform.localPosition = Vector3.zero;

		Trail.Point[] points = new Trail.Point[line.Payline.Mask.Count + 2];
		points[0] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0), Quaternion.identity);
		for (int j = 0; j < line.Payline.Mask.Count; j++)
		{
			points[j+1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[j], j, 1), Quaternion.identity);

			// The payout label sits on the middle reel, at floor(ReelCount / 2); with 5 reels that
			// is index 2, and with 4 reels it is also index 2.
			if (j == Math.Floor(Config.ReelCount / 2.0f))
			{
				PaylineWinDisplay.gameObject.SetActive(true);
				PaylineWinDisplay.text = line.Payout.GetScaledPayout(
					User.BetAmount,
					User,
					line.Multiplier).Count.ToString();
				PaylineWinDisplay.Commit();

				Vector3 localPos = ConvertMaskToGlobalPosition(line.Payline.Mask[j], j, 1);
				localPos.z = PaylineWinDisplay.transform.localPosition.z;
				PaylineWinDisplay.transform.localPosition = localPos;
			}
		}
		points[line.Payline.Mask.Count + 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);
		
		trail.requiredPoints = points;
		trail.lifeTime = 10;

		trail.BuildLine();
		RenderedLines.Add(lineObject);
	}

	private List<GameObject> RenderedLines = new List<GameObject>();
	private List<Sequence> TrailSequences = new List<Sequence>();
	/// <summary>
	/// Animates a trail head through the payline rather than drawing it all at once. Time per leg
	/// is 0.05 for the first, 0.1 for each middle reel and 0.05 for the exit, all divided by
	/// speedScale; with 5 reels and speedScale 1 the path takes 0.5 seconds. A lifeTime of 0 keeps
	/// the prefab's own value.
	/// </summary>
	private void DisplayTrail(WinningLine line, bool displayWinning = false, float speedScale = 1, float lifeTime = 0)
	{
		GameObject lineObject = Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity) as GameObject;
		if (lifeTime != 0)
		{
			lineObject.GetComponent<Trail>().lifeTime = lifeTime;
		}
		lineObject.transform.parent = Content.transform;
		lineObject.transform.localRotation = Quaternion.identity;
			
		// One point per reel centre plus one at the right edge of the last reel; the left-edge
		// start is where the object itself begins.
		Trail.Point[] points = new Trail.Point[line.Payline.Mask.Count + 1];

		lineObject.transform.localPosition = ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0);
		Sequence trailSequence = new Sequence();
		for (int i = 0; i < line.Payline.Mask.Count; i++)
		{
			Vector3 position = ConvertMaskToGlobalPosition(line.Payline.Mask[i], i, 1);
			points[i] = new Trail.Point(Content.transform.position + position, Quaternion.identity);
			
			trailSequence.Append(HOTween.To(lineObject.transform, 
			                                i == 0 ? 0.05f / speedScale : 0.1f / speedScale , 
			                                new TweenParms().Prop("localPosition", position).Ease(EaseType.Linear)
				));
			
			if (displayWinning && i == Math.Floor(Config.ReelCount / 2.0f))
			{
				PaylineWinDisplay.gameObject.SetActive(true);
				PaylineWinDisplay.text = line.Payout.GetScaledPayout(
					User.BetAmount,
					User,
					line.Multiplier).Count.ToString();
				PaylineWinDisplay.Commit();

				position.z = PaylineWinDisplay.transform.localPosition.z;
				PaylineWinDisplay.transform.localPosition = position;
			}
		}
		trailSequence.Append(HOTween.To(lineObject.transform, 
		                                0.05f / speedScale, 
		                                new TweenParms().Prop("localPosition", ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2)).Ease(EaseType.Linear)
			));
		points[points.Length - 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);
			
		// By the time this runs, the line may already have been destroyed; Unity's overloaded null
		// check catches that before the final position is set and emission is ended.
		trailSequence.AppendCallback(delegate {
			if (lineObject != null)
			{
				lineObject.transform.localPosition = 
					ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2); ;
				lineObject.GetComponent<Trail>().endEmit = true;
			}
		});

		RenderedLines.Add(lineObject);
		TrailSequences.Add(trailSequence);
		trailSequence.Play();

		lineObject.GetComponent<Trail>().requiredPoints = points;
	}

	private void FocusSymbols(MachineMask mask, FocusLevel focusLevel)
	{
		for (int i = 0; i < mask.Count; i++)
		{
			Reels[i].FocusSymbolsInMask(mask[i], AnimationLibrary, focusLevel, i);
		}
	}

	/// <summary>
	/// Reels covered by the winning run get their payline rows; the remaining reels receive a null
	/// mask.
	/// </summary>
	private void FocusSymbols(WinningLine line, FocusLevel focusLevel)
	{
		for (int i = 0; i < line.Payout.Count; i++)
		{
			Reels[i].FocusSymbolsInMask(line.Payline.Mask[i], AnimationLibrary, focusLevel, i);
		}
		for (int i = line.Payout.Count; i < Config.ReelCount; i++)
		{
			Reels[i].FocusSymbolsInMask(null, AnimationLibrary, focusLevel, i);
		}
	}

	private void FocusSymbols(WinningScatter scatter, FocusLevel focusLevel)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].FocusSymbolsOfName(scatter.Payout.Symbol.Name, focusLevel);
		}
	}

	private void BonusAnimateSymbols(Symbol symbol)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].BonusAnimateSymbols(symbol, AnimationLibrary);
		}
	}

	private void StopAllSymbolAnimations()
	{
		for (int i = 0; i < Reels.Count; i++)
		{
			Reels[i].StopAllSymbolAnimations();
		}

		RemoveBGDim();
	}

	private void DimEverything()
	{
		for (int i = 0; i < Reels.Count; i++)
		{
			Reels[i].DimEverything();
		}

		ApplyBGDim();
	}

	/// <summary>
	/// Returns the position of the first true row in the mask, in Content's local frame. edgeOffset
	/// 0, 1 and 2 select the left edge, centre and right edge of the reel; if no row is marked, it
	/// returns Vector3.zero. For example, a 160-wide reel 1 starting at x = -400 gives -240, -160
	/// and -80.
	/// </summary>
	private Vector3 ConvertMaskToGlobalPosition(List<bool> lineMask, int reelNumber, int edgeOffset = 1)
	{
		float width = ReelRect.z / Config.ReelCount;
		float height = ReelRect.w / Config.VisibleSymbolsPerReel;
		
		for (int k = 0; k < lineMask.Count; k++)
		{
			if (lineMask[k] == true)
			{
				Vector3 target = new Vector3(ReelRect.x + width * reelNumber + edgeOffset * (width / 2.0f),
				                             ReelRect.y - (k * height) - (height / 2.0f),
				                             -0.15f);
				return target;
			}
		}
		// return zero
		return Vector3.zero;
	}

	/// <summary>
	/// Sequences are killed before their lines are removed, so no end callback fires on a trail
	/// that is dying. Objects with a Trail fade out through Die, and the rest are destroyed.
	/// </summary>
	private void ClearLines()
	{
		foreach (Sequence sequence in TrailSequences)
		{
			sequence.Kill();
		}
		TrailSequences.Clear();

		foreach (GameObject lineObject in RenderedLines)
		{
			if (lineObject != null && lineObject.GetComponent<Trail>() != null)
			{
				lineObject.GetComponent<Trail>().Die();
			}
			else
			{
			    Destroy(lineObject);
			}
		}
		RenderedLines.Clear();
	}

	public float PlaySound(string sound, float vol = 1f, float startOffset = 0f)
	{
		return SlotsAudioManager.Instance.Play(Resources.Load("Audio/" + sound) as AudioClip, vol, startOffset, -1);
	}

	public void StopSounds()
	{
		SlotsAudioManager.Instance.Stop();
	}

	public event EventHandler OnAnimationComplete;
	public void RaiseAnimationComplete()
	{
		if (OnAnimationComplete != null)
		{
			OnAnimationComplete(this, EventArgs.Empty);
		}
	}

	#region Trail Snapshot

	/// <summary>
	/// Renders the camera from this view's pose into a temporary 2048 by 1536 texture and wraps it
	/// in a sprite anchored at its centre. The sprite is offset in z by Content's local depth and
	/// returned inactive, and the camera is turned off again.
	/// </summary>
	public GameObject TakeSnapshot(Camera cam)
	{
		cam.gameObject.SetActive(true);
		cam.transform.position = transform.position;
		cam.transform.rotation = transform.rotation;
		cam.targetTexture = RenderTexture.GetTemporary(2048, 1536);
		cam.Render();

		GameObject sprite = tk2dSprite.CreateFromTexture(cam.targetTexture, 
		                                                 tk2dSpriteCollectionSize.ForResolution(1, 2048, 1536), 
		                                                 new Rect(0, 0, 2048, 1536), 
		                                                 new Vector2(1024, 768));
		sprite.transform.position = new Vector3(transform.position.x,
		                                        transform.position.y,
		                                        transform.position.z + Content.transform.localPosition.z);
		sprite.GetComponent<tk2dSprite>().MakePixelPerfect();
		sprite.SetActive(false);
		cam.gameObject.SetActive(false);

		return sprite;
	}
	#endregion

	public void SaveUser()
	{
		UserManager.Instance.Save(false);
	}

	/// <summary>
	/// Waits ten end-of-frame yields before saving the user.
	/// </summary>
	private IEnumerator DelaySave()
	{
		for(int i=0; i < 10; i++)
		{
			yield return new WaitForEndOfFrame();
		}
		UserManager.Instance.Save(false);
	}

	#region BG dim

	private void ApplyBGDim()
	{
		if (BGDim != null)
		{
			BGDim.SetActive(true);
		}
	}

	private void RemoveBGDim()
	{
		if (BGDim != null)
		{
			BGDim.SetActive(false);
		}
	}
	#endregion

	public void WipeStickySymbols()
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			reels[i].WipeStickySymbols();
		}
	}

	public GameObject SyncHiddenPrefab;

	/// <summary>
	/// The type of the first buff chooses the branch for the whole list, and an empty list returns
	/// at once. Buffs are grouped per reel by X, and reel i's effect starts 0.05 * i seconds late.
	/// The more specific buff types are tested before StickySymbolBuff, which every element
	/// matches.
	/// </summary>
	public void UpdateStickySymbols(List<Engine.StickySymbolBuff> stickies, 
	                                bool endOfSpin = true, 
	                                bool dimmable = false)
	{
		if(stickies.Count == 0)
		{
			return;
		}
		bool playsound = false;
		if (stickies[0] is MeltingStickySymbolBuff &&
		    dimmable)
		{
			DimEverything();
		}
		
		for (int i = 0; i < Config.ReelCount; i++)
		{
			List<Engine.StickySymbolBuff> reelStickies = new List<StickySymbolBuff>();
			foreach(Engine.StickySymbolBuff stickySymbol in stickies)
			{
				if (stickySymbol.X == i)
				{
					reelStickies.Add(stickySymbol);
				}
			}

			if (stickies[0] is MeltingStickySymbolBuff)
			{
				// The wild targets are looked up by name in the config of the screen GameLogic
				// currently shows; a missing name yields a null entry from Find.
				List<Symbol> symbols = (GameLogic.CurrentScreen as SlotMachineView).Config.Symbols;
				List<Symbol> targetSymbols = new List<Symbol>() { symbols.Find(s => s.Name == "Wild0"),
					symbols.Find(s => s.Name == "Wild1"),
					symbols.Find(s => s.Name == "Wild2") };
				reels[i].MeltingStickySymbols(reelStickies, (i * 0.05f), 
				                              targetSymbols, 
				                              endOfSpin);
			}
			else if (stickies[0] is SyncHiddenSymbolBuff)
			{
				playsound = true;
				reels[i].ShowSyncHiddenSymbols(reelStickies, (i * 0.05f));
			}

			else if (stickies[0] is StickySymbolBuff)
			{
				reels[i].StickySymbols(reelStickies, (i * 0.05f));
			}
		}

		// The reveal sound plays once after all reels are handled, and only for the sync-hidden
		// branch.
		if(playsound)
		{
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/CloudReveal") as AudioClip, 0.25f, 0, -1);
		}
	}
}
