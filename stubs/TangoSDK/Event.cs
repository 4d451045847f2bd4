// Stand-in for the Tango SDK (TangoSDK.Event): reads an event message sent to the handler named at Session.init.
// An event is JSON: { "eventCode": "...", "content": "..." }.
using System.Text.Json.Nodes;

namespace TangoSDK
{
    public class Event
    {
        private readonly string eventCode;
        private readonly string content;

        public Event(string message)
        {
            JsonObject e = JsonNode.Parse(message).AsObject();
            eventCode = (string)e["eventCode"];
            content = (string)e["content"];
        }

        public object getEventCode()
        {
            return eventCode;
        }

        public object getContent()
        {
            return content;
        }
    }
}
