using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Glow behind a symbol cell while its reel shifts: the tk2dSprite on this object (an arrow, flipped
/// to point down for a negative shift) fades in and out once per shifted row, one second each, then
/// the effect hides itself.
/// </summary>
public class SymbolBGEffect : MonoBehaviour
{
	private Sequence display;

	public void Display(int count, bool positive)
	{
		if (display != null)
		{
			display.Kill();
		}

		gameObject.SetActive(true);
		transform.localScale = new Vector3(1f, positive ? 1f : -1f, 1f);

		tk2dSprite sprite = GetComponent<tk2dSprite>();
		sprite.color = new Color(1f, 1f, 1f, 0f);

		display = new Sequence();
		for (int i = 0; i < count; i++)
		{
			display.Append(HOTween.To(sprite, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
			display.Append(HOTween.To(sprite, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		}
		display.AppendCallback(() => {
			gameObject.SetActive(false);
		});
		display.Play();
	}
}
