using System;
using UnityEngine;
using Engine;
using Holoville.HOTween;

/// <summary>
/// Pairs each map button with the action button at the same index: clicking a map button hides all
/// action buttons and, if its own was hidden, pops that one in, so at most one shows at a time.
/// </summary>
public class MapManager : MonoBehaviour {

	public MapButton[] ActionButtons = null;
	public MapButton[] MapButtons = null;
	public SlotMachineView[] SlotMachines = null;

	private void Start()
	{
		for(int i = 0; i < ActionButtons.Length; i++)
		{
			MapButton button = ActionButtons[i];
			// Copied on each pass so every handler keeps its own index instead of sharing the loop
			// variable.
			int index = i;
			button.Clicked += delegate(object s, EventArgs e) {
				if(SlotMachines.Length > index)
				{
				}
			};
		}
		
		HideAllButtons() ;
		// Index 0 shows first; ActionButtons must not be empty and needs at least as many entries
		// as MapButtons.
		ShowButton(0) ;
		for(int i = 0; i < MapButtons.Length; i++)
		{
			MapButton button = MapButtons[i];
			int index = i;
			button.Clicked += delegate(object s, EventArgs e) {
				bool active = ActionButtons[index].gameObject.activeSelf ;
				HideAllButtons() ;
				if(!active)
					ShowButton(index) ;
				else
					ActionButtons[index].gameObject.SetActive(!active);
			};
		}
	}
	
	private void HideAllButtons()
	{
		for(int i = 0; i < ActionButtons.Length; i++)
		{
			MapButton button = ActionButtons[i];
			button.gameObject.SetActive(false);
		}		
	}
	
	private void ShowButton(int index)
	{
		ActionButtons[index].gameObject.SetActive(true) ;
		ActionButtons[index].transform.localScale = new Vector3(0.3f,0.3f,0.3f) ;
		// Grows from 0.3 to full scale over half a second with an overshooting ease.
		HOTween.To(ActionButtons[index].transform, .5f, new TweenParms()
       		.Prop("localScale", new Vector3(1f,1f,1f))
       		.Ease(EaseType.EaseOutBack)
       	);		
	}
	
	void Update () {
	
	}
}
