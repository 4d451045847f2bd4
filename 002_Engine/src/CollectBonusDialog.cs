/*
 * Shows a bonus panel with the player's friend count, the level's daily bonus, and that bonus plus
 * the friend bonus, and logs a view stat each time it opens. Open activates Content and then fills
 * and commits every text mesh. Close hides Content and raises OnClose. Start wires both buttons so
 * that each closes the panel first; Invite then starts the invite flow and logs a stat, while
 * Collect raises OnCollect.
 */
using UnityEngine;

public class CollectBonusDialog : MonoBehaviour {
	
	public tk2dTextMesh TotalFriends;
	public tk2dTextMesh BaseBonus;
	public tk2dTextMesh TotalBonus;
	public tk2dTextMesh PerFriendAmountText;
	
	public tk2dUIItem InviteButton;
	public tk2dUIItem CollectButton;

	public GameObject Content;
	
	public event System.Action OnCollect;
	public event System.Action OnClose;
	
	void Start () {
		// Close runs before the invite call, so OnClose subscribers fire before the invite flow
		// starts.
		InviteButton.OnClick += delegate {
			Close();
			TangoManager.Instance.InvokeInvite();
			
			StatsManager.Instance.TangoLogEvent("tangoCoinBonusDialogClickInvite",
                new System.Collections.Generic.Dictionary<string, object>() {
                {"currentAppFriends", TangoManager.Instance.GetFriendCount(false).ToString()},
				{"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()},
				{"userID", UserManager.Instance.User.UserID}
            });
		};
		
		CollectButton.OnClick += delegate {
			Close();
			if (OnCollect != null) OnCollect();
		};
	}
	
	public void Open() {
		Content.SetActive(true);
		
		TotalFriends.text = TangoManager.Instance.GetFriendCount(false).ToString();
		TotalFriends.Commit();
		
		BaseBonus.text = Util.CreditFormat(UserManager.Instance.User.Level.DailyBonus);
		BaseBonus.Commit();
		
		// This line is fixed text and is not derived from GetFriendBonus or the friend count.
		PerFriendAmountText.text = "Increase your bonus by 100 per friend! (Max 5)";
		PerFriendAmountText.Commit();
		
		// The total is the level's daily bonus plus whatever GetFriendBonus returns.
		TotalBonus.text = Util.CreditFormat(UserManager.Instance.User.Level.DailyBonus + TangoManager.Instance.GetFriendBonus());
		TotalBonus.Commit();
		
		// TANGO STATS
		double tangoFriends = TangoManager.Instance.GetFriendCount(true);
		double appFriends = TangoManager.Instance.GetFriendCount(false);
		// The non-app figure is the difference of the two counts. For example, 12 Tango friends
		// with 5 on the app gives 7.
		StatsManager.Instance.TangoLogEvent("tangoCoinBonusDialogView",
            new System.Collections.Generic.Dictionary<string, object>() {
				{"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()},
				{"userID", UserManager.Instance.User.UserID},
                {"currentAppFriends", appFriends.ToString()},
				{"currentNonAppFriends", (tangoFriends-appFriends).ToString()},
				{"currentTangoFriends", tangoFriends.ToString()}
            });
	}
	
	public void Close() {
		Content.SetActive(false);
		if (OnClose != null) OnClose();
	}
}
