/*
 * Holds friend profile records for two platforms and, for one of them, decides whether a received
 * gift can be collected. IsGiftValid checks a claim against the friend's receive history and
 * prunes old entries when the claim passes. It does not record the claim itself: GiftReceived does
 * that, so a collect is counted only if it is recorded after validation.
 */
using System;
using System.Collections.Generic;


namespace Engine
{
    public class TangoProfile
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ProfileImage { get; set; }
        public string ID { get; set; }
        public string Gender { get; set; }
        public string Birthday { get; set; }
    }

    public class TangoFriend : TangoProfile
    {
        public bool HasInstalled { get; set; }
        public bool IsFriend { get; set; }
        public List<TangoPlatforms> Platforms { get; set; }
        public Dictionary<string, DateTime> SendHistory { get; set; }
        public List<TangoReceiveHistory> ReceiveHistory { get; set; }

        public TangoFriend()
        {
            SendHistory = new Dictionary<string, DateTime>();
            ReceiveHistory = new List<TangoReceiveHistory>();
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure sets FailType: expiry, then an
        /// exact duplicate, then the daily limit. Send times are measured against DateTime.UtcNow,
        /// so they must be UTC for the 3-day ages to come out right.
        /// </summary>
        public bool IsGiftValid(string giftName, DateTime sendTime, DateTime clickTime, int dailyLimit, out TangoGiftStatus FailType)
        {
            // check for expired
            if ((DateTime.UtcNow - sendTime).TotalDays > 3)
            {
                // The test is strictly over 3 days, so a send exactly 72 hours old still passes
                // and one 73 hours old fails.
                FailType = TangoGiftStatus.Expired;
                return false;
            }

            // check for already collected
            int matches = 0;
            foreach (TangoReceiveHistory received in ReceiveHistory)
            {
                if (received.ItemName == giftName)
                {
                    if (received.SendTime == sendTime)
                    {
                        // A duplicate is the same gift name with an identical send time, whatever
                        // the click time.
                        FailType = TangoGiftStatus.AlreadyCollected;
                        return false;
                    }
                    else
                    {
                        // Other claims of this gift name within 22 hours of this click count
                        // toward the limit. dailyLimit such claims block another.
                        if ((clickTime - received.ClickTime).TotalHours < 22)
                            matches++;
                    }
                }
            }

            // check if we have reached our daily gift limit
            if (matches >= dailyLimit)
            {
                // With dailyLimit 2 and two earlier claims clicked 5 and 20 hours before this
                // click, matches is 2 and the claim fails. A dailyLimit of 0 fails every claim
                // that reaches this check.
                FailType = TangoGiftStatus.FriendDailyLimitHit;
                return false;
            }

            // gift is good... trim receive history
            ReceiveHistory.RemoveAll(r => (DateTime.UtcNow - r.SendTime).TotalDays > 3);

            // Pruning happens only when the claim passes and drops entries whose send is over 3
            // days old, before FailType is set to Success.
            FailType = TangoGiftStatus.Success;

            return true;
        }

        /// <summary>
        /// Only entries added here are read by the duplicate and daily-limit checks in IsGiftValid.
        /// </summary>
        public void GiftReceived(string giftName, DateTime sendTime, DateTime clickTime)
        {
            ReceiveHistory.Add(new TangoReceiveHistory { ItemName = giftName, SendTime = sendTime, ClickTime = clickTime });
        }
    }

    public class TangoReceiveHistory
    {
        public string ItemName { get; set; }
        public DateTime SendTime { get; set; }
        public DateTime ClickTime { get; set; }
    }


    public class FBFriend
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public bool Installed { get; set; }
        /// <summary>
        /// Nullable, so an unset time is kept apart from every real DateTime value.
        /// </summary>
        public DateTime? LastGift { get; set; }
        public DateTime? LastInvite { get; set; }
        public string InstallBounty { get; set; }
        public bool CollectedInviteBounty { get; set; }
        public bool CollectedInstallBounty { get; set; }
    }
}
