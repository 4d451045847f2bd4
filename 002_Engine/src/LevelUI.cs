/*
 * Animates an experience bar and level readout when the player's experience changes.
 * StartAnimation flashes two diamond sprites with spinning shines, fades the bright and glow bars
 * in, and then tweens the Exp property toward the new value. Each step of that tween runs the Exp
 * setter, which recomputes the bar fill, glow width, text and digit sprites. A counter of running
 * Exp tweens lets only the last one to finish finalize the text and fade everything out. That
 * fade-out tween is kept so a later call can cancel it.
 */
using UnityEngine;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;
using Engine;

public class LevelUI : MonoBehaviour {

	public tk2dTextMesh LevelDisplay;
	public tk2dClippedSprite LevelBar;
	public tk2dClippedSprite LevelBrightBar;
	public tk2dSlicedSprite LevelGlowBar;
	
	public tk2dSprite LargeDiamond;
	public tk2dSprite LargeDiamondGlow;
	public tk2dSprite LargeDiamondShine;
	
	public tk2dSprite SmallDiamond;
	public tk2dSprite SmallDiamondGlow;
	public tk2dSprite SmallDiamondShine;
	
	public GameObject Diamonds;

	public tk2dSprite LevelHundreds;
	public tk2dSprite LevelTens;
	public tk2dSprite LevelOnes;
	
	public tk2dTextMesh LevelNextDisplay;
	
	/// <summary>
	/// Counts Exp tweens that are started but not yet complete. The finalize-and-fade step runs
	/// only when it drops back to 0, so overlapping calls fade out once, after the last tween ends.
	/// </summary>
	private int animating = 0;

	/// <summary>
	/// Holds the pending bar fade-out, or null; the next StartAnimation kills it so the old fade
	/// doesn't dim and hide a new animation.
	/// </summary>
	private Tweener existingExpGrow;
	
	
	/// <summary>
	/// The alphas go through their setters so the sprites are already transparent when they are
	/// first reactivated.
	/// </summary>
	void Start () {

		LargeDiamond.gameObject.SetActive(false);
		LargeDiamondGlow.gameObject.SetActive(false);
		LargeDiamondShine.gameObject.SetActive(false);
		SmallDiamond.gameObject.SetActive(false);
		SmallDiamondGlow.gameObject.SetActive(false);
		SmallDiamondShine.gameObject.SetActive(false);
		
		LevelBrightBar.gameObject.SetActive(false);
		LevelGlowBar.gameObject.SetActive(false);

		BarAlpha = 0;
		DiamondAlpha = 0;
	}

	public void StartAnimation(double newExp, float delay = 0f)
	{
        // With no change there is nothing to show, so no effects or sound play.
        if (newExp == this.Exp)
        {
            return;
        }

		LevelBrightBar.gameObject.SetActive(true);
		LevelGlowBar.gameObject.SetActive(true);
		LargeDiamond.gameObject.SetActive(true);
		LargeDiamondGlow.gameObject.SetActive(true);
		SmallDiamond.gameObject.SetActive(true);
		SmallDiamondGlow.gameObject.SetActive(true);


		// The diamonds fade and grow in over 0.2s after the delay, hold for 0.2s, then fade out
		// over 0.5s starting at delay+0.4.
		HOTween.To(this, 0.2f, new TweenParms()
				.Delay(delay)
				.Prop("DiamondAlpha", 1f)
		);
		HOTween.To(this, 0.5f, new TweenParms()
				.Delay(delay + 0.4f)
				.Prop("DiamondAlpha", 0f)
		);

		//Large
		Holoville.HOTween.Sequence largeDiamondSequence = new Holoville.HOTween.Sequence();
		// Timeline: sound at delay; shine shows at delay+0.2, turns 90° (relative) while doubling
		// in size over 0.2s, turns another 90° while shrinking back over 0.3s, then hides.
		largeDiamondSequence.AppendInterval(delay);  //Start before the alpha fade
		largeDiamondSequence.AppendCallback(()=> {
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Diamonds_Collect") as AudioClip, .4f, 0, -1);
		});
		largeDiamondSequence.AppendInterval(0.2f);
		largeDiamondSequence.AppendCallback(() => {
			if (LargeDiamondShine != null) {
				LargeDiamondShine.gameObject.SetActive(true);
			}
		});
		largeDiamondSequence.Append(HOTween.To(LargeDiamondShine.transform, 0.2f, new TweenParms()
				.Prop("rotation", Quaternion.Euler(0, 0, 90f), true)
				.Prop("localScale", new Vector3(2.0f, 2.0f, 2.0f))
				.Ease(EaseType.Linear)));
		largeDiamondSequence.Append(HOTween.To(LargeDiamondShine.transform, 0.3f, new TweenParms()
				.Prop("rotation", Quaternion.Euler(0, 0, 90f), true)
				.Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f))
				.Ease(EaseType.Linear)));
		largeDiamondSequence.AppendCallback(() => {
			if (LargeDiamondShine != null) {
				LargeDiamondShine.gameObject.SetActive(false);
			}
		});
		
		largeDiamondSequence.Play();
		

		//Small
		Holoville.HOTween.Sequence smallDiamondSequence = new Holoville.HOTween.Sequence();
		// The small shine runs the same steps 0.2s after the large one, with no sound.
		smallDiamondSequence.AppendInterval(delay + 0.4f);
		smallDiamondSequence.AppendCallback(() => {
			if (SmallDiamondShine != null) {
				SmallDiamondShine.gameObject.SetActive(true);
			}
		});
		smallDiamondSequence.Append(HOTween.To(SmallDiamondShine.transform, 0.2f, new TweenParms()
				.Prop("rotation", Quaternion.Euler(0, 0, 90f), true)
				.Prop("localScale", new Vector3(2.0f, 2.0f, 2.0f))
				.Ease(EaseType.Linear)));
		smallDiamondSequence.Append(HOTween.To(SmallDiamondShine.transform, 0.3f, new TweenParms()
				.Prop("rotation", Quaternion.Euler(0, 0, 90f), true)
				.Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f))
				.Ease(EaseType.Linear)));
		smallDiamondSequence.AppendCallback(() => {
			if (SmallDiamondShine != null) {
				SmallDiamondShine.gameObject.SetActive(false);
			}
		});

		smallDiamondSequence.Play();


		if (existingExpGrow != null) {
			HOTween.Kill (existingExpGrow);
			existingExpGrow = null;
		}

		HOTween.To (this, 0.2f, new TweenParms()
		           .Delay (delay + 0.2f)
		           .Prop("BarAlpha", 1f)
		           );

		// Caps experience at the top level's requirement so the bar can't be driven past the
		// highest level.
		Level max = GameConfig.Instance.HighestLevel();

		if (newExp > max.RequiredExp) {
			newExp = max.RequiredExp;
		}

		// This is re-checked after the cap: a player already at the cap skips the tween here even
		// though the early return was not taken.
		if (newExp != Exp) {
			animating++;
			// PlugDouble lets HOTween drive the double Exp property, so the display updates every
			// frame of this 1s tween; OnComplete then assigns the exact final value.
			HOTween.To(this, 1f, new TweenParms()
				.Delay(delay + 0.2f)
				.Prop("Exp", new Holoville.HOTween.Plugins.Core.PlugDouble(newExp))
				.OnComplete(()=> {
				Exp = newExp;
				animating--;
				// Only the last tween to finish finalizes the text and starts the 0.7s fade that
				// hides every effect sprite.
				if (animating == 0) {
					FinalizeExp();
					existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
							             .Prop("BarAlpha", 0f)
							             .OnComplete(() => {
								LargeDiamond.gameObject.SetActive(false);
								LargeDiamondGlow.gameObject.SetActive(false);
								LargeDiamondShine.gameObject.SetActive(false);
								SmallDiamond.gameObject.SetActive(false);
								SmallDiamondGlow.gameObject.SetActive(false);
								SmallDiamondShine.gameObject.SetActive(false);
								
								LevelBrightBar.gameObject.SetActive(false);
								LevelGlowBar.gameObject.SetActive(false);

								existingExpGrow = null;
							}));
				}
			}));
		} else if (animating == 0) {
			// No Exp tween is needed, but the fade-out must still start; it waits until delay+0.4
			// so the diamond flash shows first.
			FinalizeExp();
			existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
				.Prop("BarAlpha", 0f)
				.Delay(delay+0.4f)
				.OnComplete(() => {
					LargeDiamond.gameObject.SetActive(false);
					LargeDiamondGlow.gameObject.SetActive(false);
					LargeDiamondShine.gameObject.SetActive(false);
					SmallDiamond.gameObject.SetActive(false);
					SmallDiamondGlow.gameObject.SetActive(false);
					SmallDiamondShine.gameObject.SetActive(false);
					
					LevelBrightBar.gameObject.SetActive(false);
					LevelGlowBar.gameObject.SetActive(false);

					existingExpGrow = null;
				}));
		}
	}
	
	
	private float barAlpha;
	/// <summary>
	/// The tweens address BarAlpha, DiamondAlpha and Exp by name string, so renaming these
	/// properties breaks the animations.
	/// </summary>
	public float BarAlpha {
		get {
			return barAlpha;
		}
		set {
			barAlpha = value;
			LevelGlowBar.color = new Color(1f, 1f, 1f, value);
			LevelBrightBar.color = new Color(1f, 1f, 1f, value);
		}
	}
	
	private float diamondAlpha;
	public float DiamondAlpha {
		get {
			return diamondAlpha;
		}
		set {
			diamondAlpha = value;
			LargeDiamond.color = new Color(1f, 1f, 1f, value);
			LargeDiamondGlow.color = new Color(1f, 1f, 1f, value);
			SmallDiamond.color = new Color(1f, 1f, 1f, value);
			SmallDiamondGlow.color = new Color(1f, 1f, 1f, value);
			
			// Scale follows alpha, so the diamonds grow from 1x to 1.5x as they fade in.
			float scale = 1f+diamondAlpha*0.5f;
			LargeDiamond.transform.localScale = new Vector3(scale, scale, scale);
			LargeDiamondGlow.transform.localScale = new Vector3(scale, scale, scale);
			SmallDiamond.transform.localScale = new Vector3(scale, scale, scale);
			SmallDiamondGlow.transform.localScale = new Vector3(scale, scale, scale);
		}
	}
	
	private double exp;
	/// <summary>
	/// The setter rebuilds the whole display from the raw value, so it runs on every tween update
	/// as well as on direct assignment.
	/// </summary>
	public double Exp {
		get {
			return exp;
		}
		set {
			exp = value;
			LevelWithPercentage lp = GameConfig.Instance.CalculateLevelForExp(value);

			Level nextLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == lp.Level.LevelNum + 1);
			const float start = 0.17f;

			const float end = 1 - start;

			// (1-0.17)/0.83 is 1, so per = 0.17 + 0.83*Percent; for example, 0.5 gives 0.585, so
			// the bar never looks empty.
			float per = (1-start) / end * lp.Percent;
			per *= end;
			per += start;

			LevelBar.ClipRect = new Rect(0, 0, per, 1);
			LevelBrightBar.ClipRect = new Rect(0, 0, per, 1);


			// The glow width tracks the fill with a floor of 80; for example, per 0.585 gives
			// 60+230*0.585 = 194.55.
			float w = 60 + 230 * per;
			if (w < 80) {
				w = 80;
			}
			LevelGlowBar.dimensions = new Vector2(w, 72);


			LevelDisplay.text = Util.CreditFormat(exp, false, false, Util.DecimalFormat.NoDecimals);
			LevelDisplay.Commit();
			
			// When no level is numbered one above the current one, the player is at the top level.
			if (nextLevel != null) {
				LevelNextDisplay.text = "NEXT LEVEL AT " + Util.CreditFormat(nextLevel.RequiredExp, true, true, Util.DecimalFormat.OptionalDecimals);
				LevelNextDisplay.Commit();
			} else {
				LevelNextDisplay.text = "MAX LEVEL REACHED!";
				LevelNextDisplay.Commit();
			}

			// Digits fill slots from LevelHundreds rightward whatever the level's size: level 7
			// uses only LevelHundreds, 42 puts "text_4" there and "text_2" in LevelTens, and 135
			// uses all three.
			if (lp.Level.LevelNum < 10){
				LevelHundreds.SetSprite("text_" + lp.Level.LevelNum);
				LevelHundreds.gameObject.SetActive(true);
				LevelTens.gameObject.SetActive(false);
				LevelOnes.gameObject.SetActive(false);
			} else if (lp.Level.LevelNum < 100){
				int digit = lp.Level.LevelNum / 10;
				LevelHundreds.SetSprite("text_" + digit);
				digit = lp.Level.LevelNum % 10;
				LevelTens.SetSprite("text_" + digit);
				LevelHundreds.gameObject.SetActive(true);
				LevelTens.gameObject.SetActive(true);
				LevelOnes.gameObject.SetActive(false);
			} else {
				int digit = lp.Level.LevelNum / 100;
				LevelHundreds.SetSprite("text_" + digit);
				digit = (lp.Level.LevelNum % 100) / 10;
				LevelTens.SetSprite("text_" + digit);
				digit = lp.Level.LevelNum % 10;
				LevelOnes.SetSprite("text_" + digit);
				LevelHundreds.gameObject.SetActive(true);
				LevelTens.gameObject.SetActive(true);
				LevelOnes.gameObject.SetActive(true);
			}
		}
	}

	
	/// <summary>
	/// Runs after the last Exp tween and redraws the count with optional decimals instead of the
	/// whole-number format used while tweening.
	/// </summary>
	public void FinalizeExp() {
		LevelDisplay.text = Util.CreditFormat(exp, false, false, Util.DecimalFormat.OptionalDecimals);
		LevelDisplay.Commit();
	}
}
