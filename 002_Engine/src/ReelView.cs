using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Engine;

/// <summary>
/// One reel. The transform's origin is the reel's top-left corner; Size is its width and height
/// and rows go downward. ReelPosition is the strip index shown in the top row (fractions scroll
/// between rows), so row r shows Symbols[ReelPosition + r], as SlotMachine.Spin reads the strip.
/// Lowering ReelPosition moves the symbols down, which is the spinning direction.
/// Children: "Row0".."RowN" hold the strip's symbol views (RowN only shows while the reel is
/// between rows), "StickyR" holds the symbol laid over row R by a sticky buff; while the reel
/// rests, a row covered by a sticky is hidden, so exactly one symbol per row is shown.
/// </summary>
public class ReelView : MonoBehaviour
{
	public WeightedReelLayout Symbols;
	public int VisibleSymbols;
	public List<string> SymbolBG;
	public bool AvoidEdgeWilds;
	public tk2dSpriteCollectionData ArtSet;
	public Vector2 Size;
	public GameObject SyncHiddenPrefab;
	public SwapAnimationDoober SwapAnimationDoober;

	/// <summary>
	/// Raised when the reel comes to rest after CompleteSpinAt.
	/// </summary>
	public event EventHandler OnSpinCompleted;

	/// <summary>
	/// Symbols per second for the next spin. When it was never set (the free-spin machine spins
	/// without SlotMachineView.Spin), the machine's SpinningSpeed is used.
	/// </summary>
	public float SpinSpeed { private get; set; }

	private enum ReelState { Idle, Spinning, Stopping }

	private ReelState state = ReelState.Idle;
	private float reelPosition;
	private int direction = 1;
	private float speed;
	private float targetSpeed;
	private float accelerationTime;

	private int stopPosition;
	private float stopStart;
	private float stopTime;
	private float stopElapsed;
	private List<int> landingAnticipation;

	private List<GameObject> rows;
	private List<SymbolView> rowViews;
	private Dictionary<int, SymbolView> overlays = new Dictionary<int, SymbolView>();
	private Dictionary<int, StickySymbolBuff> overlayBuffs = new Dictionary<int, StickySymbolBuff>();
	// Strip index -> symbol shown there instead of the strip's own one.
	private Dictionary<int, Symbol> swapped = new Dictionary<int, Symbol>();
	// Bumped by WipeStickySymbols so sticky placements still waiting on their delay are dropped.
	private int stickyGeneration;

	private SlotMachineView machine;

	public float ReelPosition
	{
		get { return reelPosition; }
		set
		{
			reelPosition = value;
			Refresh();
		}
	}

	void Start()
	{
		Refresh();
	}

	void Update()
	{
		// A touch that begins over the reel (its ray meets the machine's reel area there) touches it.
		if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began)
		{
			RaycastHit hit;
			if (Physics.Raycast(tk2dCamera.Instance.camera.ScreenPointToRay(Input.touches[0].position), out hit, Mathf.Infinity))
			{
				Vector3 point = hit.point - transform.position;
				if (point.x >= 0 && point.x < Size.x && point.y <= 0 && point.y > -Size.y)
				{
					Touched();
				}
			}
		}

		if (state == ReelState.Spinning)
		{
			// Speeds up to (or down to, after ChangeReelSpeeds) the target over the acceleration time.
			float step = Math.Max(targetSpeed, speed) * Time.deltaTime / Math.Max(accelerationTime, 0.0001f);
			if (speed < targetSpeed)
			{
				speed = Math.Min(targetSpeed, speed + step);
			}
			else
			{
				speed = Math.Max(targetSpeed, speed - step);
			}
			reelPosition = Wrap(reelPosition - direction * speed * Time.deltaTime);
			Refresh();
		}
		else if (state == ReelState.Stopping)
		{
			stopElapsed += Time.deltaTime;
			if (stopElapsed >= stopTime)
			{
				Land();
			}
			else
			{
				reelPosition = stopStart + (stopPosition - stopStart) * EaseOutBack(stopElapsed / stopTime);
				Refresh();
			}
		}
	}

	#region Spinning

	/// <summary>
	/// The reel is touched (a touch on it, or its UI item): the machine stops it now while it spins
	/// (SlotMachineView.RaiseReelTouched).
	/// </summary>
	public void Touched()
	{
		Machine.RaiseReelTouched(Machine.Reels.IndexOf(this));
	}

	/// <summary>
	/// Starts spinning; direction 1 moves the symbols down, -1 up. Animations stop, and overlays the
	/// machine drops at the start of a spin go (sync-hidden reveals, melted-out sticky wilds).
	/// </summary>
	public void StartSpin(int direction)
	{
		// A spin takes over from a drag spring-back or a shift still running.
		HOTween.Kill(this);
		StopAllSymbolAnimations();

		foreach (int row in new List<int>(overlayBuffs.Keys))
		{
			StickySymbolBuff buff = overlayBuffs[row];
			if (buff is SyncHiddenSymbolBuff
			    || (buff is MeltingStickySymbolBuff && !((buff as MeltingStickySymbolBuff).TurnsRemaining > 0)))
			{
				RemoveOverlay(row);
			}
		}
		Refresh();

		this.direction = direction;
		targetSpeed = SpinSpeed > 0 ? SpinSpeed : Config.SpinningSpeed;
		accelerationTime = Config.AccelerationTime;
		state = ReelState.Spinning;
	}

	/// <summary>
	/// Changes the speed of this reel if it is still spinning (the anticipation slow-down).
	/// </summary>
	public void ChangeReelSpeeds(float speed)
	{
		if (state == ReelState.Spinning)
		{
			targetSpeed = speed;
		}
	}

	/// <summary>
	/// Brings the reel to rest with row 0 on strip index position, decelerating over the machine's
	/// DecelerationTime unless instant, then plays the stop and hit sounds, starts the anticipation
	/// animations on the given rows and raises OnSpinCompleted. The deceleration begins at the
	/// distance that keeps the current speed, so it always takes the same time.
	/// </summary>
	public void CompleteSpinAt(int position, bool instant, List<int> anticipationSymbols)
	{
		stopPosition = Wrap(position);
		landingAnticipation = anticipationSymbols;

		stopTime = Config.DecelerationTime;
		if (instant || stopTime <= 0)
		{
			Land();
			return;
		}

		// EaseOutBack starts at about 4.7 times its average speed.
		float distance = speed * stopTime / 4.7f;
		stopStart = stopPosition + direction * distance;
		stopElapsed = 0;
		state = ReelState.Stopping;
		reelPosition = stopStart;
		Refresh();
	}

	private void Land()
	{
		state = ReelState.Idle;
		speed = 0;
		reelPosition = stopPosition;
		Refresh();

		PlaySound(Config.StopSound);
		for (int row = 0; row < VisibleSymbols; row++)
		{
			// HitSound steps through a "multi:" list on each read, so each landed symbol reads it once.
			PlaySound(CellView(row).Symbol.HitSound);
		}
		if (landingAnticipation != null)
		{
			foreach (int row in landingAnticipation)
			{
				SymbolView view = CellView(row);
				view.Animate(AnimationLibrary, view.Symbol.AnticipationAnimation, false);
				PlaySound(view.Symbol.AnticipationSound);
			}
		}

		if (OnSpinCompleted != null)
		{
			OnSpinCompleted(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Moves the window by amount rows (positive shows later strip entries, as SpinResult's
	/// PositionShifts), one second per row. The reel with the largest shift plays the stop sound.
	/// </summary>
	public void Shift(int amount, bool isLargestShift)
	{
		float end = (float)Math.Round(reelPosition) + amount;
		HOTween.To(this, Math.Abs(amount), new TweenParms().Prop("ReelPosition", end).Ease(EaseType.EaseOutQuad).OnComplete(() => {
			ReelPosition = Wrap((int)end);
			if (isLargestShift)
			{
				PlaySound(Config.StopSound);
			}
		}));
	}

	#endregion

	#region Symbols shown

	/// <summary>
	/// The symbol view at a visible row: the sticky symbol laid over it, if any, otherwise the strip's.
	/// </summary>
	public SymbolView GetSymbolAtRelative(int row)
	{
		return CellView(row);
	}

	/// <summary>
	/// Rows set in mask are focused (FlashAnimation: match animation and blink; Animation: match
	/// animation; Bright: full colour), the others dim; a null mask dims the reel. reelIndex is not needed here.
	/// </summary>
	public void FocusSymbolsInMask(ReelMask mask, tk2dSpriteAnimation library, FocusLevel focusLevel, int reelIndex)
	{
		for (int row = 0; row < VisibleSymbols; row++)
		{
			SymbolView view = CellView(row);
			if (mask != null && row < mask.Count && mask[row])
			{
				Focus(view, library, focusLevel);
			}
			else
			{
				view.Dim();
			}
		}
	}

	public void FocusSymbolsOfName(string name, FocusLevel focusLevel)
	{
		for (int row = 0; row < VisibleSymbols; row++)
		{
			SymbolView view = CellView(row);
			if (view.Symbol.Name == name)
			{
				Focus(view, AnimationLibrary, focusLevel);
			}
			else
			{
				view.Dim();
			}
		}
	}

	/// <summary>
	/// The bonus trigger: every shown copy of symbol plays its match animation and blinks, the rest dim.
	/// </summary>
	public void BonusAnimateSymbols(Symbol symbol, tk2dSpriteAnimation library)
	{
		for (int row = 0; row < VisibleSymbols; row++)
		{
			SymbolView view = CellView(row);
			if (view.Symbol.Name == symbol.Name)
			{
				view.Animate(library, symbol.MatchAnimation, true);
			}
			else
			{
				view.Dim();
			}
		}
	}

	public void DimEverything()
	{
		for (int row = 0; row < VisibleSymbols; row++)
		{
			CellView(row).Dim();
		}
	}

	public void StopAllSymbolAnimations()
	{
		if (rowViews != null)
		{
			foreach (SymbolView view in rowViews)
			{
				view.StopAnimation();
			}
		}
		foreach (SymbolView view in overlays.Values)
		{
			view.StopAnimation();
		}
	}

	private void Focus(SymbolView view, tk2dSpriteAnimation library, FocusLevel focusLevel)
	{
		if (focusLevel == FocusLevel.FlashAnimation)
		{
			view.Animate(library, view.Symbol.MatchAnimation, true);
		}
		else if (focusLevel == FocusLevel.Animation)
		{
			view.Animate(library, view.Symbol.MatchAnimation, false);
		}
		else
		{
			view.StopAnimation();
		}
	}

	#endregion

	#region Swapped symbols

	/// <summary>
	/// After delay, the strip entry shown at row becomes target: the swap doober fires over it and
	/// the symbol plays the named animation. The swap stays with that strip entry until
	/// ClearNonVisibleSwappedSymbols finds it out of view.
	/// </summary>
	public void PlaySwapAnimation(int row, Symbol target, string animation, float delay)
	{
		After(delay, () => {
			swapped[Wrap((int)Math.Round(reelPosition) + row)] = target;
			Refresh();
			rowViews[row].Animate(AnimationLibrary, animation, false);
			if (SwapAnimationDoober != null)
			{
				SwapAnimationDoober.Fire(transform, new Vector3(Size.x / 2f, -(row + 0.5f) * CellHeight, -0.3f));
			}
		});
	}

	public void ClearNonVisibleSwappedSymbols()
	{
		int first = (int)Math.Round(reelPosition);
		foreach (int index in new List<int>(swapped.Keys))
		{
			if (Wrap(index - first) >= VisibleSymbols)
			{
				swapped.Remove(index);
			}
		}
		Refresh();
	}

	#endregion

	#region Sticky symbols

	/// <summary>
	/// Lays each buff's StuckSymbol over row Y after delay. The overlays stay across spins until
	/// WipeStickySymbols.
	/// </summary>
	public void StickySymbols(List<StickySymbolBuff> stickies, float delay)
	{
		int generation = stickyGeneration;
		After(delay, () => {
			if (generation != stickyGeneration)
			{
				return;
			}
			foreach (StickySymbolBuff sticky in stickies)
			{
				bool added = !overlays.ContainsKey(sticky.Y);
				SymbolView view = PlaceOverlay(sticky, sticky.StuckSymbol);
				if (added)
				{
					view.ShowFlair();
				}
			}
		});
	}

	/// <summary>
	/// Melting wilds show targetSymbols[0], [1], [2] as their turns run out (TotalTurns - 1 -
	/// TurnsRemaining; the buff loses its first turn on the spin that adds it). The update sent
	/// while the reels spin (endOfSpin false) skips buffs this spin has just added (not Animated
	/// yet), so they appear only once the reels have stopped. An overlay whose buff has no turns
	/// left goes when the next spin starts.
	/// </summary>
	public void MeltingStickySymbols(List<StickySymbolBuff> stickies, float delay, List<Symbol> targetSymbols, bool endOfSpin)
	{
		int generation = stickyGeneration;
		After(delay, () => {
			if (generation != stickyGeneration)
			{
				return;
			}
			foreach (StickySymbolBuff sticky in stickies)
			{
				if (!endOfSpin && !sticky.Animated)
				{
					continue;
				}
				Symbol symbol = sticky.StuckSymbol;
				MeltingStickySymbolBuff melting = sticky as MeltingStickySymbolBuff;
				if (melting != null && targetSymbols.Count > 0)
				{
					int stage = Math.Max(0, Math.Min(targetSymbols.Count - 1, melting.TotalTurns - 1 - melting.TurnsRemaining));
					if (targetSymbols[stage] != null)
					{
						symbol = targetSymbols[stage];
					}
				}

				SymbolView shown;
				bool changed = !overlays.TryGetValue(sticky.Y, out shown) || shown.Symbol != symbol;
				SymbolView view = PlaceOverlay(sticky, symbol);
				if (changed)
				{
					view.ShowFlair();
				}
			}
		});
	}

	/// <summary>
	/// Reveals the symbols drawn for the sync-hidden cells: the symbol is laid over row Y and a copy
	/// of SyncHiddenPrefab (the split reveal) plays over that cell. They go when the next spin starts.
	/// </summary>
	public void ShowSyncHiddenSymbols(List<StickySymbolBuff> stickies, float delay)
	{
		int generation = stickyGeneration;
		After(delay, () => {
			if (generation != stickyGeneration)
			{
				return;
			}
			foreach (StickySymbolBuff sticky in stickies)
			{
				PlaceOverlay(sticky, sticky.StuckSymbol);
				if (SyncHiddenPrefab != null)
				{
					// The reveal's origin is the cell's top-left corner.
					GameObject reveal = Instantiate(SyncHiddenPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					reveal.transform.parent = transform;
					reveal.transform.localPosition = new Vector3(0f, -sticky.Y * CellHeight, -0.3f);
					reveal.transform.localRotation = Quaternion.identity;
				}
			}
		});
	}

	public void WipeStickySymbols()
	{
		stickyGeneration++;
		foreach (int row in new List<int>(overlays.Keys))
		{
			RemoveOverlay(row);
		}
		Refresh();
	}

	private SymbolView PlaceOverlay(StickySymbolBuff sticky, Symbol symbol)
	{
		SymbolView view;
		if (!overlays.TryGetValue(sticky.Y, out view))
		{
			GameObject holder = new GameObject("Sticky" + sticky.Y);
			holder.transform.parent = transform;
			holder.transform.localPosition = new Vector3(Size.x / 2f, -(sticky.Y + 0.5f) * CellHeight, -0.2f);
			holder.transform.localRotation = Quaternion.identity;
			view = SymbolViewPool.Instance.Take(holder.transform);
			overlays[sticky.Y] = view;
		}
		overlayBuffs[sticky.Y] = sticky;
		view.Show(symbol, ArtSet, null);
		view.StopAnimation();
		Refresh();
		return view;
	}

	private void RemoveOverlay(int row)
	{
		SymbolView view = overlays[row];
		GameObject holder = view.transform.parent.gameObject;
		SymbolViewPool.Instance.Return(view);
		Destroy(holder);
		overlays.Remove(row);
		overlayBuffs.Remove(row);
	}

	#endregion

	#region Layout

	private float CellHeight
	{
		get { return Size.y / VisibleSymbols; }
	}

	/// <summary>
	/// Places the rows for the current ReelPosition and shows their symbols.
	/// </summary>
	private void Refresh()
	{
		if (Symbols == null || Symbols.Count == 0 || VisibleSymbols <= 0)
		{
			return;
		}

		if (rows == null)
		{
			rows = new List<GameObject>();
			rowViews = new List<SymbolView>();
			for (int k = 0; k <= VisibleSymbols; k++)
			{
				GameObject row = new GameObject("Row" + k);
				row.transform.parent = transform;
				row.transform.localRotation = Quaternion.identity;
				rows.Add(row);
				rowViews.Add(SymbolViewPool.Instance.Take(row.transform));
			}
		}

		float cell = CellHeight;
		// A position within a thousandth of a row counts as resting on that row.
		float pos = reelPosition;
		if (Math.Abs(pos - Math.Round(pos)) < 0.001f)
		{
			pos = (float)Math.Round(pos);
		}
		int first = (int)Math.Floor(pos);
		float frac = pos - first;

		for (int k = 0; k <= VisibleSymbols; k++)
		{
			float top = (k - frac) * cell;
			bool inside = top < Size.y - 0.001f * cell && top + cell > 0.001f * cell;
			bool covered = frac == 0f && overlays.ContainsKey(k);
			rows[k].SetActive(inside && !covered);
			rows[k].transform.localPosition = new Vector3(Size.x / 2f, -(top + cell / 2f), 0f);

			int index = Wrap(first + k);
			rowViews[k].Show(DisplaySymbol(index), ArtSet, Background(index));
		}
	}

	private Symbol DisplaySymbol(int index)
	{
		Symbol symbol;
		if (!swapped.TryGetValue(index, out symbol))
		{
			symbol = Symbols[index].Symbol;
		}

		// While landing, wilds that only peek in from beyond the final rows are shown as the next
		// plain symbol of the strip.
		if (AvoidEdgeWilds && state == ReelState.Stopping && Wrap(index - stopPosition) >= VisibleSymbols && symbol.IsWild())
		{
			for (int i = 1; i < Symbols.Count; i++)
			{
				Symbol next = Symbols[Wrap(index + i)].Symbol;
				if (!next.IsWild())
				{
					return next;
				}
			}
		}
		return symbol;
	}

	private string Background(int index)
	{
		if (SymbolBG == null || SymbolBG.Count == 0)
		{
			return null;
		}
		return SymbolBG[index % SymbolBG.Count];
	}

	/// <summary>
	/// The view showing a visible row while the reel rests: the sticky overlay, or the strip's symbol.
	/// </summary>
	private SymbolView CellView(int row)
	{
		SymbolView view;
		if (overlays.TryGetValue(row, out view))
		{
			return view;
		}
		return rowViews[row];
	}

	private int Wrap(int index)
	{
		return ((index % Symbols.Count) + Symbols.Count) % Symbols.Count;
	}

	private float Wrap(float position)
	{
		position %= Symbols.Count;
		return position < 0 ? position + Symbols.Count : position;
	}

	private static float EaseOutBack(float t)
	{
		const float c1 = 1.70158f;
		const float c3 = c1 + 1f;
		float u = t - 1f;
		return 1f + c3 * u * u * u + c1 * u * u;
	}

	#endregion

	#region Machine

	/// <summary>
	/// The SlotMachineView above this reel (the reels are built under its Content).
	/// </summary>
	private SlotMachineView Machine
	{
		get
		{
			Transform t = transform.parent;
			while (machine == null && t != null)
			{
				machine = t.GetComponent<SlotMachineView>();
				t = t.parent;
			}
			return machine;
		}
	}

	private SlotConfig Config
	{
		get { return Machine.Config; }
	}

	private tk2dSpriteAnimation AnimationLibrary
	{
		get { return Machine != null ? Machine.AnimationLibrary : null; }
	}

	private void PlaySound(string sound)
	{
		if (!string.IsNullOrEmpty(sound))
		{
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/" + sound) as AudioClip, 1f, 0f, -1f);
		}
	}

	private void After(float delay, Action callback)
	{
		Sequence sequence = new Sequence();
		sequence.AppendInterval(delay);
		sequence.AppendCallback(() => { callback(); });
		sequence.Play();
	}

	#endregion
}
