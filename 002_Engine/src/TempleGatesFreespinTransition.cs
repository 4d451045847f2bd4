/*
 * Runs the free-spin pick screen. Each option button reports its click, the picked button gets its
 * checkmark and the dialog's PickedValue, the others dim, and three seconds later the dialog is
 * told to finish. Init must run before each pick to reset the buttons and the done flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class TempleGatesFreespinTransition : MonoBehaviour
{
	
	public tk2dUIItem[] OptionButtons;

	private List<GameObject> TempAssets;

	private bool done = false;
	
	private PickRewardTransitionDialog Data;
	
	// Use this for initialization
	void Start ()
	{
		foreach(tk2dUIItem button in OptionButtons)
		{	
			// A per-iteration copy gives each delegate its own button.
			tk2dUIItem curButton = button;
			button.OnClick += delegate { Clicked(curButton); }; 
		}
	}

	public void Init(PickRewardTransitionDialog data)
	{
		Data = data;
		done = false;
		TempAssets = new List<GameObject>();
		
		foreach(tk2dUIItem button in OptionButtons)
		{	
			button.GetComponentInChildren<tk2dSprite>().color = new Color(1,1,1,1);
            button.transform.GetChild(0).gameObject.SetActive(false);
		}
	}
	
	void Clicked(tk2dUIItem button)
	{
		// done ignores further clicks until Init clears it.
		if(!done) {
			foreach(tk2dUIItem reset in OptionButtons)
			{
				reset.GetComponentInChildren<tk2dSprite>().color = new Color(.5f, .5f, .5f, .5f);
			}
			
			button.GetComponentInChildren<tk2dSprite>().color = new Color(1,1,1,1);
            button.transform.GetChild(0).gameObject.SetActive(true); // Checkmark object
            button.GetComponentInChildren<tk2dTextMesh>().text = Data.PickedValue;
            button.GetComponentInChildren<tk2dTextMesh>().Commit();
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Pot_Coin") as AudioClip);
			
			done = true;
			Invoke("RaiseComplete", 3f);
		}
	}
	
	
	void RaiseComplete() 
	{
		Data.RaiseComplete();		
	}
}
