/*
 * A login or guest prompt that hides itself and then raises OnLogin or OnGuest for the button
 * pressed.
 */
using UnityEngine;
using System;
using Engine;

public class TangoAuthDialog : MonoBehaviour {
	
	public event Action OnLogin;
	public event Action OnGuest;
	
	public tk2dUIItem LoginButton;
	public tk2dUIItem GuestButton;

	// Use this for initialization
	void Start () {
		LoginButton.OnClick += LoginButton_OnClick;
		GuestButton.OnClick += GuestButton_OnClick;
	}

	void GuestButton_OnClick ()
	{
		// Closing first lets a handler reopen the dialog.
		Close();
		if(OnGuest != null) {
			OnGuest();
		}
	}

	void LoginButton_OnClick ()
	{
		Close();
		if(OnLogin != null) {
			OnLogin();
		}
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Close() {
		gameObject.SetActive(false);
	}
}
