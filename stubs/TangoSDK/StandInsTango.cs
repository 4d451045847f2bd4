// Host/test-facing part of the Tango stand-in (TangoSDK.Session): what the game sent to Tango, kept in memory.
using System.Collections.Generic;
using TangoSDK;

namespace StandIns
{
    public static class Tango
    {
        /// <summary>Every sendMessageToRecipients call, in order.</summary>
        public static readonly List<Message> Sent = new List<Message>();

        /// <summary>How often installTango was called.</summary>
        public static int InstallRequests;

        public class Message
        {
            internal Message(List<string> recipients, string title, string imageUrl, string description, Dictionary<Platform, MessagingAction> actions)
            {
                Recipients = new List<string>(recipients);
                Title = title;
                ImageUrl = imageUrl;
                Description = description;
                Actions = new Dictionary<Platform, MessagingAction>(actions);
            }

            public List<string> Recipients { get; private set; }
            public string Title { get; private set; }
            public string ImageUrl { get; private set; }
            public string Description { get; private set; }
            public Dictionary<Platform, MessagingAction> Actions { get; private set; }
        }
    }
}
