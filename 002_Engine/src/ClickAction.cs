/// <summary>
/// The menu entry the player clicked.
/// </summary>
public enum ClickAction
{
    Support,
    Map,
    Purchase,
    Help,
    Close
}
