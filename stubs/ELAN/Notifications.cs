// Host/test-facing part of the local-notification stand-in (ELANManager): what is scheduled.
using System;
using System.Collections.Generic;

namespace StandIns
{
    public static class Notifications
    {
        /// <summary>Notifications scheduled and not cancelled, in the order scheduled.</summary>
        public static readonly List<Notification> Scheduled = new List<Notification>();

        internal static int NextId = 1;

        public class Notification
        {
            internal Notification(int id, DateTime due)
            {
                Id = id;
                Due = due;
            }

            public int Id { get; private set; }
            /// <summary>When it shows (UTC).</summary>
            public DateTime Due { get; private set; }
        }
    }
}
