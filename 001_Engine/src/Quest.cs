using UnityEngine;
using System;

namespace Engine {
    /// <summary>
    /// One quest row from the Quests sheet. Progress, completion and collection are stored on the
    /// user as resources, not on this object.
    /// </summary>
    public class Quest {
        // Config file
        private string name;
        private string title;
        private string description;
        private string trackedResource;
        private double resourceTarget;
        private string clearedResourceOnComplete;
        private double rewardCredits;
        private string rewardExpSize;
        private bool allOrNothing;

        public string Name { get { return name; } set { name = value; } }
        public string Title { get { return title; } set { title = value; } }
        public string Description { get { return description; } set { description = value; } }

        // The resource being counted for this quest
        // e.g "QuestResource"
        public string TrackedResource { get { return trackedResource; } set { trackedResource = value; } }

        // When the count of the tracked resource reaches this number, the quest is considered complete.
        public double ResourceTarget { get { return resourceTarget; } set { resourceTarget = value; } }

        // Optional. A resource to set a count of zero for when the quest is complete.
        public string ClearedResourceOnComplete { get { return clearedResourceOnComplete; } set { clearedResourceOnComplete = value; } }

        // Number of credits to award for completing the quest.
        public double RewardCredits { get { return rewardCredits; } set { rewardCredits = value; } }

        // How much exp the player receives from this quest.
        // Options are "large", "medium", and "small".
        //
        // The actual amount of exp is taken from the player's level.
        public string RewardExpSize { get { return rewardExpSize; } set { rewardExpSize = value; } }

        public bool AllOrNothing { get { return allOrNothing; } set { allOrNothing = value; } }

        // ---------------------------------------------------------------------------------

        // The user has a resource with this name where the count is stored.
        public string GetCompletionToken() {
            return "Quest_" + Name + "_Completed";
        }

        // The user has a resource with this name where the count is stored.
        // If count is not zero, the reward for this quest has been collected.
        public string GetCollectionToken() {
            return "Quest_" + Name + "_Collected";
        }

        public bool IsCompleted(User user) {
            // If the user has any nonzero amount of this
            // token, the quest has been completed.
            if(user.GetResource(this.GetCompletionToken()).Count > 0) {
                return true;
            } else {
                return false;
            }
        }

        // Returns true if this action completed the quest.
        // If the state changes from not complete to complete,
        // this returns true. Otherwise, false.
        //
        // If the user hasn't done at least half of the progress,
        // the function will return false and above50 will be false.
        public bool Update(User user, out bool above50) {
            // Defaults to true, so only the below-half branch reports false. An already complete
            // or just completed quest leaves it true.
            above50 = true;

            if(this.IsCompleted(user)) {
                // If this quest is already complete, do nothing. Don't update progress for it.
                return false;
            } else if(user.GetResource(TrackedResource).Count >= ResourceTarget) {
                // The user just reached 100% of the goal. Update the completion token count, return true to continue showing the popup.
                user.GetResource(GetCompletionToken()).Count = 1;
                return true;
            } else {
                // If the user has less than half of the count of the tracked resource, above50 will be set to false.
                if(user.GetResource(TrackedResource).Count < (ResourceTarget / 2.0)) {
                    above50 = false;
                }
                return false;
            }
        }

        public bool IsCollected(User user) {
            return user.GetResource(this.GetCollectionToken()).Count >= 1;
        }

        public double Collect(User user) {
            // Pays only when the quest is completed and not yet collected. It returns the credits
            // paid, or 0 otherwise, so repeated calls pay once.
            if(this.IsCompleted(user) == true) {
                if(this.IsCollected(user) == false) {
                    user.UpdateResource(new Resource() {
                        Name = "Credits",
                        Count = RewardCredits
                    });
                    // The exp amount comes from the user's level at collection time, not at
                    // completion time.
                    user.UpdateResource(new Resource() {
                        Name = "Exp",
                        Count = GetExpReward(user)
                    });

                    // The collected token is set after both rewards are granted. The optional
                    // cleared resource is zeroed last, which resets progress if it names the
                    // tracked resource.
                    user.GetResource(GetCollectionToken()).Count = 1;
                    if(!String.IsNullOrEmpty(ClearedResourceOnComplete)) {
                        user.GetResource(ClearedResourceOnComplete).Count = 0;
                    }
                    return RewardCredits;
                }
            }
            return 0;
        }

        // Based on the player's level, this function will return the amount of exp
        // this quest is worth.
        public double GetExpReward(User user) {
            double result = 0;
            switch(this.RewardExpSize) {
                case "large":
                    result = user.Level.QuestLargeReward;
                    break;
                case "medium":
                    result = user.Level.QuestMediumReward;
                    break;
                case "small":
                // Any other value, including null or a misspelling, falls through to the small
                // reward.
                default:
                    result = user.Level.QuestSmallReward;
                    break;
            }
            return result;
        }
    }
}
