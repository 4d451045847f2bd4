/*
 * Drives one step of a bonus track: a value label between two bracket sprites, a sliced background
 * sprite and a skull marker. Start hides the brackets and saves the label's local position. Init
 * shows a formatted value and marks the step Available. FlashStep fades the brackets in after a
 * delay, and back out unless it is the final step. FlyValueTo swaps the background and sends the
 * label away, and SetEmpty can swap the value for the skull. Reset restores the saved label
 * position and background.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class WheelBonusStep : MonoBehaviour
{
    public tk2dSprite LeftBracket;
	public tk2dSprite RightBracket;
	public tk2dTextMesh Value;
	public GameObject Skull;
	public bool Available;
	
	/// <summary>
	/// Filled by the first Reset with the current background sprite name, and restored on later
	/// Resets. Reset must therefore run once before FlyValueTo changes the background, or the
	/// changed sprite would be the one cached.
	/// </summary>
	private string normalSprite = string.Empty;
	private Vector3 startingValuePos;
	
	// Use this for initialization
	void Start ()
	{
		LeftBracket.gameObject.SetActive(false);
		RightBracket.gameObject.SetActive(false);
		
		// Init and Reset restore this position, so calling them before Start would move the label
		// to the zero vector.
		startingValuePos = Value.transform.localPosition;
	}
	
	public void Reset()
    {
		Value.text = string.Empty;
		Value.Commit();

		LeftBracket.gameObject.SetActive(false);
		RightBracket.gameObject.SetActive(false);
		
		Value.transform.localPosition = startingValuePos;
		Value.gameObject.SetActive(true);
		
		if (string.IsNullOrEmpty(normalSprite))
			normalSprite = GetComponent<tk2dSlicedSprite>().CurrentSprite.name;
		else
			GetComponent<tk2dSlicedSprite>().SetSprite(normalSprite);
		
		Skull.SetActive(false);
    }
	
	public void Init(double value)
	{
		Value.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.OptionalDecimals);
		Value.Commit();

		LeftBracket.gameObject.SetActive(false);
		RightBracket.gameObject.SetActive(false);
		
		Value.transform.localPosition = startingValuePos;
		Value.gameObject.SetActive(true);
		
		Available = true;
	}
	
	/// <summary>
	/// The brackets start transparent. At delay the sound plays and both fade to opaque over 0.125
	/// s. Unless final, they fade out from delay + 0.25 to delay + 0.375, so with delay 1 they are
	/// fully visible from 1.125 s to 1.25 s.
	/// </summary>
	public void FlashStep(float delay, bool final)
	{
		LeftBracket.gameObject.SetActive(true);
		RightBracket.gameObject.SetActive(true);
		
		LeftBracket.color = new Color(1, 1, 1, 0);
		RightBracket.color = new Color(1, 1, 1, 0);
		
		Sequence sequence = new Sequence();
		sequence.InsertCallback(delay, () => {
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_CreditRollSingle") as AudioClip, 1, 0, -1);
		});
		sequence.Insert(delay, HOTween.To(LeftBracket, .125f, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
		sequence.Insert(delay, HOTween.To(RightBracket, .125f, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
		
		if (!final)
		{
			sequence.Insert(delay + .25f, HOTween.To(LeftBracket, .125f, new TweenParms().Prop("color", new Color(1, 1, 1, 0))));
			sequence.Insert(delay + .25f, HOTween.To(RightBracket, .125f, new TweenParms().Prop("color", new Color(1, 1, 1, 0))));
		}
		
		sequence.Play();
	}
	
	public void FlyValueTo(Vector3 pos)
	{
		GetComponent<tk2dSlicedSprite>().SetSprite("bonus_pyramid_empty");
		
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/FarEast/AdventureSlots_FarEast_CardSuccess") as AudioClip, 1, 0, -1);
		
		// The tweened property is position, so pos is in world space. Reset later puts the label
		// back at its saved local position.
		HOTween.To(Value.transform, 1f, new TweenParms().Prop("position", pos).OnComplete(() => {
			Value.gameObject.SetActive(false);
		}));
	}
	
	/// <summary>
	/// With leaveValue true only the brackets are hidden and the label stays visible. The skull
	/// appears only when the value is hidden.
	/// </summary>
	public void SetEmpty(bool leaveValue = false)
	{
		LeftBracket.gameObject.SetActive(false);
		RightBracket.gameObject.SetActive(false);
		
		if (!leaveValue)
		{
			Value.gameObject.SetActive(false);
			
			Skull.SetActive(true);
		}
	}
}
