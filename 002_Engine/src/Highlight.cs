using UnityEngine;
using System;
using Holoville.HOTween;

/// <summary>
/// A pulsing frame around a symbol cell or a whole reel. Origin is the box's top-left corner in the
/// parent's space and Box its width and height (height negative, as the rows go down). The frame is
/// the tk2dSlicedSprite on this object.
/// </summary>
public class Highlight : MonoBehaviour
{
	public Vector3 Origin;
	public Vector2 Box;

	private Tweener pulse;

	public void Play()
	{
		Stop();

		tk2dSlicedSprite frame = GetComponent<tk2dSlicedSprite>();
		transform.localPosition = new Vector3(Origin.x + Box.x / 2f, Origin.y + Box.y / 2f, Origin.z);
		frame.dimensions = new Vector2(Math.Abs(Box.x), Math.Abs(Box.y));

		pulse = HOTween.To(frame, 0.4f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.3f)).Loops(-1));
		pulse.loopType = LoopType.Yoyo;
	}

	public void Stop()
	{
		if (pulse != null)
		{
			pulse.Kill();
			pulse = null;
		}
		GetComponent<tk2dSlicedSprite>().color = Color.white;
	}
}
