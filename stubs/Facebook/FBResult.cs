// Stand-in for the Facebook SDK (FBResult): the answer handed to a FacebookDelegate.
public class FBResult
{
    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    /// <summary>Null or empty when the call succeeded.</summary>
    public string Error { get; private set; }

    /// <summary>The answer's text (JSON for FB.API, the link for FB.GetDeepLink).</summary>
    public string Text { get; private set; }
}
