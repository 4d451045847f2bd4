/*
 * Shows a scrollable friend picker in which every given friend starts selected, and hands the
 * selected friends to a callback when Send is pressed. Each friend's selection lives in a
 * FriendRow record. Only rows inside the visible band get an MFSRow view, which is taken from a
 * pool or instantiated, and views go back to the pool as their rows scroll out. GiftMode switches
 * the send button art, the empty-list message and the stat event names between gifting and
 * inviting. PopulateAndOpen must run before Send, because it sets the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MFSDialog : MonoBehaviour {
	
	public MFSRow RowPrefab;
	public tk2dUIItem CloseButton;
	public tk2dUIItem SelectAllToggle;
	public tk2dUIItem SendButton;
	public tk2dSprite SendButtonSprite;
	public GameObject ScrollContent;
	public tk2dTextMesh PromptText;
	public tk2dTextMesh NoFriendText;
	public tk2dUIScrollableArea ScrollArea;

	/// <summary>
	/// Holds views that no row is using; a new view is instantiated only when this list is empty.
	/// </summary>
	List<MFSRow> RowPool = new List<MFSRow>();

	Action<List<Engine.TangoFriend>> SendCallback;
	List<Engine.TangoFriend> Friends;
	List<FriendRow> Rows = new List<FriendRow>();
	/// <summary>
	/// Counts every pull over the dialog's lifetime and is never reset, so after 25 pulls each
	/// further pull also unloads unused assets.
	/// </summary>
	int CycledRows = 0;
	bool GiftMode = false;
	bool selectAll = false;

	void Start () {
		CloseButton.OnClick += CloseButton_OnClick;
		SelectAllToggle.OnClick += SelectAllToggle_OnClick;
		SendButton.OnClick += SendButton_OnClick;
	}

	void SendButton_OnClick ()
	{
		List<Engine.TangoFriend> friends = new List<Engine.TangoFriend>();
		// Selection is read from the records rather than the views, so friends scrolled out of
		// sight still count.
		foreach(FriendRow row in Rows) { 
			if (row.Selected)
				friends.Add(row.Friend);
		}
		SendCallback(friends);
		// Closing after the callback puts every view back in the pool and clears Rows.
		CloseButton_OnClick();
		
		if (GiftMode) {
			StatsManager.Instance.TangoQuickEvent("tangoGiftMFSSendClick");
		} else {
			StatsManager.Instance.TangoQuickEvent("tangoInviteMFSSendClick");
		}
	}

	void SelectAllToggle_OnClick ()
	{
		// PopulateAndOpen sets this to true, so the first press after opening deselects everyone.
		selectAll = !selectAll;
		if (selectAll) {
			foreach(FriendRow row in Rows) {
				row.Selected = true;
				// A row without a view only needs its record set; Update copies the record to a
				// view when the row scrolls in.
				if (row.DisplayedRow != null)
					row.DisplayedRow.Selected = true;
			}
			SelectAllToggle.GetComponentInChildren<tk2dSprite>().SetSprite("buy_check_yes");
			if (GiftMode) {
				StatsManager.Instance.QuickEvent("tangoGiftMFSSelectAll");
			} else {
				StatsManager.Instance.QuickEvent("tangoInviteMFSSelectAll");
			}
		} else {
			foreach(FriendRow row in Rows) {
				row.Selected = false;
				if (row.DisplayedRow != null)
					row.DisplayedRow.Selected = false;
			}
			SelectAllToggle.GetComponentInChildren<tk2dSprite>().SetSprite("circle_black");
			if (GiftMode) {
				StatsManager.Instance.QuickEvent("tangoGiftMFSDeselectAll");
			} else {
				StatsManager.Instance.QuickEvent("tangoInviteMFSDeselectAll");
			}
		}
	}

	void CloseButton_OnClick ()
	{
		foreach(FriendRow row in Rows) {
			ReturnToPool(row);
		}
		Rows.Clear();
		gameObject.SetActive(false);
		Resources.UnloadUnusedAssets();
	}

	public void PopulateAndOpen(List<Engine.TangoFriend> friends, Action<List<Engine.TangoFriend>> callback, string prompt, bool gift) {
		GiftMode = gift;
		
		// Resets the scroll to the top without raising scroll events before the rows are rebuilt.
		ScrollArea.SetScrollPercentWithoutEvent(0.0f);
		
		Friends = friends;
		SendCallback = callback;
		// Views left from an earlier open go back to the pool before their records are discarded.
		foreach(FriendRow row in Rows) { 
			ReturnToPool(row);
		}
		Rows.Clear();
		// Rows are spaced 1.364681 apart going down, so the first three sit at 1.564681, 0.2 and
		// -1.164681. Content length starts at 4 and grows by one spacing per friend, so three
		// friends give 8.094043.
		float yPos = 1.564681f;
		float height = 4;
		foreach(Engine.TangoFriend f in friends) {
			FriendRow row = new FriendRow() { Friend = f, YPos = yPos, Selected = true };
			Rows.Add(row);
			yPos -= 1.364681f;
			height += 1.364681f;			
		}
		ScrollArea.ContentLength = height;
		selectAll = true;
		
		if (gift) {
			SendButtonSprite.SetSprite("button_sendgifts");
		} else
		{
			SendButtonSprite.SetSprite("button_send_invites");
		}
		
		PromptText.text = prompt;
		PromptText.Commit();
		
		if (friends.Count > 0) {
			NoFriendText.gameObject.SetActive(false);
		} else {
			if (gift) {
				NoFriendText.text = "You have sent gifts to all your friends, try again tomorrow to send more!";
			} else {
				NoFriendText.text = "You have sent invitations to all your friends, try again tomorrow to send more!";
			}
			NoFriendText.Commit();
			NoFriendText.gameObject.SetActive(true);
		}

		gameObject.SetActive(true);
		SelectAllToggle.GetComponentInChildren<tk2dSprite>().SetSprite("buy_check_yes");
		
		// TANGO STATS
		if (gift) {
			StatsManager.Instance.TangoLogEvent("tangoGiftMFSView",
                new System.Collections.Generic.Dictionary<string, object>() {
                    {"friendsInMFS", friends.Count.ToString()},
					{"source", "lobby"},
					{"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()}
                });
		}
		else {
			StatsManager.Instance.TangoLogEvent("tangoInviteMFSView",
                new System.Collections.Generic.Dictionary<string, object>() {
                    {"friendsInMFS", friends.Count.ToString()}
                });
		}
	}
	
	void Update() {
		// update rows
		foreach(FriendRow row in Rows) {
			// A row's on-screen height is the content's scroll offset plus the row's fixed YPos.
			float worldYPos = ScrollContent.transform.localPosition.y + row.YPos;
			// visible check
			if (worldYPos <= 3.0f && worldYPos > -3.0f) {
				if (row.DisplayedRow == null) {
					PullFromPool(row);
					row.DisplayedRow.Setup(row.Friend);
					row.DisplayedRow.transform.parent = ScrollContent.transform;
					row.DisplayedRow.transform.localPosition = new Vector3(-0.3428196f, row.YPos, -1.444042f);
					// The view takes its selection from the record, which holds the friend's state
					// while the row has no view.
					row.DisplayedRow.Selected = row.Selected;
					row.DisplayedRow.SetVisible();
				}
			} else {
				// ReturnToPool does nothing for a row without a view, so rows that stay off-screen
				// cost only this check each frame.
				ReturnToPool(row);
			}
		}
	}
	
	private void PullFromPool(FriendRow row) {
		MFSRow display;
		if (RowPool.Count > 0) {
			display = RowPool[0];
			RowPool.RemoveAt(0);
		} else {
			display = Instantiate(RowPrefab, Vector3.zero, Quaternion.identity) as MFSRow;
		}
		// AddDisplay subscribes the record to the view's selection changes, so taps on the view
		// update the record.
		row.AddDisplay(display);
		CycledRows++;
		if (CycledRows > 25) {
			Resources.UnloadUnusedAssets();
		}
	}
	
	private void ReturnToPool(FriendRow row) {
		if (row.DisplayedRow != null) {
			MFSRow display = row.DisplayedRow;
			// Detaching before pooling unsubscribes the record, so a reused view can no longer
			// change this friend's selection.
			row.RemoveDisplay();
			display.SetInvisible();
			RowPool.Add(display);
		}
	}
}

/// <summary>
/// Keeps one friend's selection and slot height apart from any view, and links to the MFSRow
/// showing it, if there is one.
/// </summary>
public class FriendRow {
	public bool Selected  {
		get; set;
	}
	public Engine.TangoFriend Friend {
		get; set;
	}
	public float YPos {
		get; set;
	}
	public MFSRow DisplayedRow {
		get; set;
	}
	public void AddDisplay(MFSRow display) {
		// Detaching any earlier view first keeps the record subscribed to at most one view.
		RemoveDisplay();
		DisplayedRow = display;
		DisplayedRow.OnSelectionChanged += DisplayedRow_OnSelectionChanged;
	}
	public void RemoveDisplay() {
		if (DisplayedRow != null) {
			DisplayedRow.OnSelectionChanged -= DisplayedRow_OnSelectionChanged;
			DisplayedRow = null;
		}
	}

	void DisplayedRow_OnSelectionChanged (bool selected)
	{
		Selected = selected;
	}
}
