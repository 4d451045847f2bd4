/*
 * Plays a one-second reveal that slides two clipped sprites apart, then destroys its own game
 * object. Start puts both sprites at their progress-0 positions and has HOTween tween the Progress
 * property from 0 to 1. Each write to Progress moves the sprites and recomputes their clip
 * rectangles.
 */
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class JiuhuaSyncHiddenAnimation : MonoBehaviour
{
	public tk2dClippedSprite Left;
	public tk2dClippedSprite Right;
	
	// Use this for initialization
	void Start ()
	{
		float duration = 1f;
		
		Left.transform.localPosition = new Vector3(Left.GetBounds().size.x / 2f, -Left.GetBounds().size.y / 2f, 0);
		// Right keeps a z of -0.1 here and in the setter, so its depth offset from Left never
		// changes.
		Right.transform.localPosition = new Vector3(Right.GetBounds().size.x / 2f, -Right.GetBounds().size.y / 2f, -.1f);
		
		HOTween.To(this, duration, new TweenParms().Prop("Progress", 1f).OnComplete(()=>{
			Destroy(gameObject);
		}));
	}
	
	float progress = 0f;
	public float Progress
	{
		get { return progress; }
		set
		{
			progress = value;
			// At progress 0.5, Left is shifted left by half its width with its clip rect starting
			// at x 0.5. Right is shifted right by half its width with a clip width of 0.5.
			Left.transform.localPosition = new Vector3(Left.GetBounds().size.x / 2f - Left.GetBounds().size.x * progress, -Left.GetBounds().size.y / 2f, 0);
			Right.transform.localPosition = new Vector3(Right.GetBounds().size.x / 2f + Right.GetBounds().size.x * progress, -Right.GetBounds().size.y / 2f, -.1f);
			
			Left.ClipRect = new Rect(progress, 0, 1, 1);
			Right.ClipRect = new Rect(0, 0, 1 - progress, 1);
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
