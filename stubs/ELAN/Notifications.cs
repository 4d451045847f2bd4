// Host/test-facing part of the local-notification stand-in (ELANManager): what is scheduled and what was cancelled.
using System;
using System.Collections.Generic;

namespace StandIns
{
    public static class Notifications
    {
        /// <summary>Notifications scheduled and not cancelled, in the order scheduled.</summary>
        public static readonly List<Notification> Scheduled = new List<Notification>();

        /// <summary>Every id cancelled, in order (also ids that had nothing scheduled).</summary>
        public static readonly List<int> Cancelled = new List<int>();

        internal static int NextId = 1;

        public class Notification
        {
            internal Notification(int id, string title, string subtitle, DateTime due)
            {
                Id = id;
                Title = title;
                Subtitle = subtitle;
                Due = due;
            }

            public int Id { get; private set; }
            public string Title { get; private set; }
            public string Subtitle { get; private set; }
            /// <summary>When it shows (UTC).</summary>
            public DateTime Due { get; private set; }
        }
    }
}
