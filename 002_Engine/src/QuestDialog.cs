using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// Lists every achievement with its current quest and the progress toward it. One row per
/// achievement is made from RowPrefab, whose children 0, 1 and 2 carry the tk2dTextMesh for the
/// title, the description and the progress. The component stays on an active object (LobbyLogic
/// finds it by type); only Content is shown and hidden.
/// </summary>
public class QuestDialog : MonoBehaviour
{
    public GameObject Content;
    public tk2dUIItem CloseButton;
    public GameObject RowPrefab;
    public GameObject RowContainer;
    public float RowHeight = 60f;

    public event Action OnClose;

    List<GameObject> rows = new List<GameObject>();

    void Start()
    {
        CloseButton.OnClick += CloseButton_OnClick;
    }

    /// <summary>
    /// Builds the rows once; later calls change nothing.
    /// </summary>
    public void Init()
    {
        while (rows.Count < UserManager.Instance.Achievements.Count)
        {
            GameObject row = Instantiate(RowPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            row.transform.parent = RowContainer.transform;
            row.transform.localPosition = new Vector3(0, -rows.Count * RowHeight, 0);
            rows.Add(row);
        }
    }

    public void Open()
    {
        Refresh();
        Content.SetActive(true);
    }

    /// <summary>
    /// Rows follow the achievements' sort value, so the quests nearest completion come first and
    /// fully collected achievements last.
    /// </summary>
    public void Refresh()
    {
        User user = UserManager.Instance.User;
        foreach (Achievement achievement in UserManager.Instance.Achievements)
        {
            achievement.UpdateSortValue(user);
        }
        List<Achievement> sorted = UserManager.Instance.Achievements.OrderBy(a => a.SortOrder).ToList();

        for (int i = 0; i < rows.Count && i < sorted.Count; i++)
        {
            Achievement achievement = sorted[i];
            Quest quest = achievement.CurrentQuest(user);
            string progress;

            if (quest == null)
            {
                // Every quest of the set is collected: the last one stays on show.
                quest = achievement.SubQuests[achievement.SubQuests.Count - 1];
                progress = "Complete";
            }
            else if (quest.IsCompleted(user))
            {
                progress = "Complete";
            }
            else if (quest.AllOrNothing)
            {
                // These quests report no partial progress (Achievement.Update).
                progress = string.Empty;
            }
            else
            {
                double count = Math.Min(user.GetResource(quest.TrackedResource).Count, quest.ResourceTarget);
                progress = Util.CreditFormat(count) + " / " + Util.CreditFormat(quest.ResourceTarget);
            }

            SetRowText(rows[i], 0, quest.Title);
            SetRowText(rows[i], 1, quest.Description);
            SetRowText(rows[i], 2, progress);
        }
    }

    void SetRowText(GameObject row, int child, string value)
    {
        tk2dTextMesh text = row.transform.GetChild(child).GetComponent<tk2dTextMesh>();
        text.text = value;
        text.Commit();
    }

    void CloseButton_OnClick()
    {
        Content.SetActive(false);
        if (OnClose != null) OnClose();
    }
}
