/*
 * Tracks a chain of sub-quests for one user and treats the first uncollected quest in list order
 * as the current one. Update advances only that quest. It raises OnQuestComplete when the quest
 * finishes, or OnQuestProgress the first time the quest's Update reports its progress flag;
 * Above50 stops that event from repeating. UpdateSortValue turns the current quest's progress into
 * an ordering key. SubQuests must be assigned before any of these run.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Achievement
    {
        public String Set { get; set; }

        public List<Quest> SubQuests { get; set; }

        public event Action<Achievement> OnQuestComplete;

        public event Action<Achievement> OnQuestProgress;

        public double SortOrder { get; set; }
        public bool Above50 { get; set; }

        public Achievement()
        {
        }

        /// <summary>
        /// Returns null when every sub-quest is collected or the list is empty, and callers read
        /// that as a finished chain.
        /// </summary>
        public Quest CurrentQuest(User user)
        {
            Quest quest = null;

            for (int i = 0; i < SubQuests.Count; i++)
            {
                if (!SubQuests[i].IsCollected(user))
                {
                    quest = SubQuests[i];
                    break;
                }
            }

            return quest;
        }

        /// <summary>
        /// An empty SubQuests list counts as complete.
        /// </summary>
        public bool IsComplete(User user)
        {
            foreach (var quest in SubQuests)
            {
                if (!quest.IsCollected(user))
                {
                    return false;
                }
            }
            return true;
        }

        public void Update(User user)
        {
            var progressOver50 = false;
            var quest = CurrentQuest(user);

            if (quest != null)
            {
                if (quest.Update(user, out progressOver50))
                {
                    if (OnQuestComplete != null)
                    {
                        OnQuestComplete(this);
                    }

                    Above50 = false;
                }
                else if (progressOver50 && !Above50)
                {
                    Above50 = true;

                    // All-or-nothing quests still set Above50, so they stay silent for the rest of
                    // that quest.
                    if (!quest.AllOrNothing && OnQuestProgress != null)
                    {
                        OnQuestProgress(this);
                    }
                }
            }
        }

        public void UpdateSortValue(User user)
        {
            var quest = CurrentQuest(user);
            if (quest != null)
            {
                // If the ratio comes out as 0.25, the key is (1 - 0.25) * 1000 + 1000 = 1750.
                // In-progress keys fall from 2000 at no progress to 1000 at full, and a finished
                // chain's 10000 sits beyond all of them.
                var totalProgress = user.GetResource(quest.TrackedResource).Count / quest.ResourceTarget;
                SortOrder = (1 - totalProgress) * 1000 + 1000;
            }
            else
            {
                SortOrder = 10000;
            }
        }
    }
}
