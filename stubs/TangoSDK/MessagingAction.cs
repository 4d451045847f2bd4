// Stand-in for the Tango SDK (TangoSDK.MessagingAction): the button of a sent message and the link it opens.
namespace TangoSDK
{
    public class MessagingAction
    {
        public MessagingAction(string text, string url, string mimeType)
        {
            Text = text;
            Url = url;
            MimeType = mimeType;
        }

        public string Text { get; private set; }
        public string Url { get; private set; }
        public string MimeType { get; private set; }
    }
}
