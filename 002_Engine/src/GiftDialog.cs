/*
 * Shows a one-button message panel for gift results. The message is fixed text for an error
 * status, a received-gift line built from the gift's credit count and the friend's first name, or
 * caller-supplied text. Each Open method commits its text, stores or clears the callback, and then
 * activates the object. OK runs that callback, raises OnClose and hides the panel.
 */
using System;
using Engine;
using UnityEngine;

public class GiftDialog : MonoBehaviour {
	
	public tk2dUIItem OkButton;
	public tk2dTextMesh Text;
	
	Action completionAction;
	
	public event System.Action OnClose;
	
	void Start () {
		OkButton.OnClick += delegate { 
			if (completionAction != null)
				completionAction();
			if (OnClose != null) OnClose();
			gameObject.SetActive(false);
		};
	}
	
	public void OpenWithError(TangoGiftStatus status) {
		// A status with no case here leaves the previous message in place.
		switch(status) {
		case TangoGiftStatus.AlreadyCollected:
			Text.text = "You have already collected this gift.";
			break;
		case TangoGiftStatus.Expired:
			Text.text = "Sorry, this gift has expired.";
			break;
		case TangoGiftStatus.FriendDailyLimitHit:
			Text.text = "Sorry, you have hit your limit of gifts from this friend today (2). Try again tomorrow.";
			break;
		case TangoGiftStatus.GlobalDailyLimitHit:
			Text.text = "Sorry, you have hit the daily limit for gifts collected (10). Try again tomorrow.";
			break;
		case TangoGiftStatus.NotFriend:
			Text.text = "Sorry, you have attempted to redeem a gift from someone who is not your Tango Friend.";
			break;
		}
		Text.Commit();
		// Clearing the callback stops a callback stored by an earlier open from running when this
		// error is dismissed.
		completionAction = null;
		gameObject.SetActive(true);
	}
	
	public void OpenWithGift(TangoFriend friend, string giftType, Action callback) {
		Text.text = "You have received a gift of " + UserManager.Instance.User.LastBundleConfig.GetGift(giftType).Count + " Credits from " + friend.FirstName;
		Text.Commit();
		
		completionAction = callback;
		gameObject.SetActive(true);
	}
	
	public void OpenWithSDKError(string text, Action callback) {
		Text.text = text;
		Text.Commit();
		
		completionAction = callback;
		gameObject.SetActive(true);
	}
}
