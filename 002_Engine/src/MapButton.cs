/*
 * Map button that lets other scripts subscribe to a click raised through RaiseClicked.
 */
using UnityEngine;
using System;

public class MapButton : MonoBehaviour {
	
	public event EventHandler Clicked;	
	
	void Start()
	{
	}
	
	void Update () {
	
	}
	
	public void RaiseClicked() 
	{
		if(Clicked != null)
			Clicked (this, EventArgs.Empty);
	}
}
