using UnityEngine;
using Holoville.HOTween;
using Engine;

/// <summary>
/// One symbol on a reel, taken from SymbolViewPool. Its tk2dSprite shows the symbol's ArtAsset by
/// name; a "BG" child shows the reel's symbol background and a "Value" child shows the Exp
/// symbol's value. Animations are played on a tk2dSpriteAnimator added on first use.
/// </summary>
public class SymbolView : MonoBehaviour
{
	/// <summary>
	/// The symbol shown, null until Show is called.
	/// </summary>
	public Symbol Symbol;

	/// <summary>
	/// Set when the object is destroyed (for example with its reel on a scene change), so the pool
	/// never hands it out again.
	/// </summary>
	public bool Destroyed;

	private tk2dSprite sprite;
	private tk2dSprite background;
	private tk2dTextMesh valueText;
	private tk2dSpriteAnimator animator;
	private tk2dSpriteCollectionData artSet;
	private string backgroundName;
	private Sequence flair;

	void Awake()
	{
		sprite = gameObject.AddComponent<tk2dSprite>();
	}

	void OnDestroy()
	{
		Destroyed = true;
	}

	/// <summary>
	/// Shows symbol from artSet, with the background sprite bg behind it (none when bg is null).
	/// Nothing changes when the same symbol, art set and background are shown already.
	/// </summary>
	public void Show(Symbol symbol, tk2dSpriteCollectionData art, string bg)
	{
		if (symbol == Symbol && art == artSet && bg == backgroundName)
		{
			return;
		}
		Symbol = symbol;
		artSet = art;
		backgroundName = bg;

		SetSprite(sprite, symbol.ArtAsset);

		if (bg != null)
		{
			if (background == null)
			{
				background = AddChild("BG", 0.05f).AddComponent<tk2dSprite>();
			}
			background.gameObject.SetActive(true);
			SetSprite(background, bg);
		}
		else if (background != null)
		{
			background.gameObject.SetActive(false);
		}

		RefreshValue();
	}

	/// <summary>
	/// The Exp symbol carries the experience it pays at the current bet (SymbolViewPool.ExpValue).
	/// </summary>
	public void RefreshValue()
	{
		bool isExp = Symbol != null && Symbol.Name == "Exp";
		if (isExp && valueText == null)
		{
			valueText = AddChild("Value", -0.05f).AddComponent<tk2dTextMesh>();
		}
		if (valueText != null)
		{
			valueText.gameObject.SetActive(isExp);
			if (isExp)
			{
				valueText.text = Util.CreditFormat(SymbolViewPool.Instance.ExpValue, false, false, Util.DecimalFormat.OptionalDecimals);
				valueText.Commit();
			}
		}
	}

	/// <summary>
	/// Plays the clip named clipName from library (if it has one) at full brightness; flash also
	/// blinks the symbol.
	/// </summary>
	public void Animate(tk2dSpriteAnimation library, string clipName, bool flash)
	{
		StopAnimation();

		tk2dSpriteAnimationClip clip = null;
		if (library != null && !string.IsNullOrEmpty(clipName))
		{
			clip = library.GetClipByName(clipName);
		}
		if (clip != null)
		{
			if (animator == null)
			{
				animator = gameObject.AddComponent<tk2dSpriteAnimator>();
			}
			animator.enabled = true;
			animator.Play(clip, 0f, 0f);
		}

		if (flash)
		{
			Tweener blink = HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.35f)).Loops(-1));
			blink.loopType = LoopType.Yoyo;
		}
	}

	/// <summary>
	/// Stops any animation or blink and shows the symbol's own art at full brightness.
	/// </summary>
	public void StopAnimation()
	{
		if (animator != null)
		{
			animator.enabled = false;
		}
		HOTween.Kill(sprite);
		sprite.color = Color.white;
		if (Symbol != null)
		{
			SetSprite(sprite, Symbol.ArtAsset);
		}
	}

	public void Dim()
	{
		StopAnimation();
		sprite.color = new Color(0.4f, 0.4f, 0.4f, 1f);
	}

	/// <summary>
	/// A short scale pop, e.g. when the symbol grants experience.
	/// </summary>
	public void ShowFlair()
	{
		if (flair != null)
		{
			flair.Kill();
		}
		transform.localScale = Vector3.one;
		flair = new Sequence();
		flair.Append(HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1.4f, 1.4f, 1f)).Ease(EaseType.EaseOutQuad)));
		flair.Append(HOTween.To(transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack)));
		flair.Play();
	}

	/// <summary>
	/// Used by the pool when the view is given back: no tween, animation or dimming is left over.
	/// </summary>
	public void Clear()
	{
		if (flair != null)
		{
			flair.Kill();
			flair = null;
		}
		transform.localScale = Vector3.one;
		StopAnimation();
	}

	private void SetSprite(tk2dSprite target, string spriteName)
	{
		if (artSet != null)
		{
			target.SetSprite(artSet, spriteName);
		}
		else
		{
			target.SetSprite(spriteName);
		}
	}

	private GameObject AddChild(string childName, float z)
	{
		GameObject child = new GameObject(childName);
		child.transform.parent = transform;
		child.transform.localPosition = new Vector3(0f, 0f, z);
		child.transform.localRotation = Quaternion.identity;
		return child;
	}
}
