using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// Shows one completed quest and its reward. UILogic queues completions and opens the next one
/// from OnClose, so IsOpen is already false when OnClose is raised.
/// </summary>
public class QuestCompleteDialog : MonoBehaviour
{
    public GameObject Content;
    public tk2dTextMesh Title;
    public tk2dTextMesh Description;
    public tk2dTextMesh Reward;
    public tk2dUIItem CollectButton;

    public event Action OnReward;
    public event Action OnClose;

    Quest quest;

    void Start()
    {
        CollectButton.OnClick += CollectButton_OnClick;
    }

    public bool IsOpen
    {
        get
        {
            return Content.activeSelf;
        }
    }

    /// <summary>
    /// The achievement's current quest is the completed one: it stays current until collected.
    /// The Exp reward shown is the one for the user's level now; Collect pays by the level at
    /// collection, which is the same while the dialog is open.
    /// </summary>
    public void Open(Achievement achievement)
    {
        User user = UserManager.Instance.User;
        quest = achievement.CurrentQuest(user);

        Title.text = quest.Title;
        Title.Commit();
        Description.text = quest.Description;
        Description.Commit();
        Reward.text = Util.CreditFormat(quest.RewardCredits) + " Credits\r\n" + Util.CreditFormat(quest.GetExpReward(user)) + " Diamonds";
        Reward.Commit();

        Content.SetActive(true);
    }

    /// <summary>
    /// Quest.Collect pays only once, so a second press of the same quest grants nothing.
    /// </summary>
    void CollectButton_OnClick()
    {
        User user = UserManager.Instance.User;
        double credits = quest.Collect(user);
        user.Stats.TrackInflow("quests", credits);
        UserManager.Instance.Save(true);

        StatsManager.Instance.LogEvent("questCollected", new Dictionary<string, object>
        {
            { "quest", quest.Name },
            { "playerLevel", user.Level.LevelNum.ToString() }
        }, currencyAmount: credits);

        if (OnReward != null) OnReward();

        Content.SetActive(false);
        if (OnClose != null) OnClose();
    }
}
