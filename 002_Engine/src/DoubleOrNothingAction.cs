using Engine;

/// <summary>
/// What the player chose in Double or Nothing: take the winnings, or bet on a color (double) or a
/// suit (quad). The selection not made stays None.
/// </summary>
public class DoubleOrNothingAction
{
    public bool TakeWinnings { get; set; }
    public DoubleOrNothingColor DoubleSelection { get; set; }
    public DoubleOrNothingCard QuadSelection { get; set; }

    public DoubleOrNothingAction()
    {
        TakeWinnings = false;
        DoubleSelection = DoubleOrNothingColor.None;
        QuadSelection = DoubleOrNothingCard.None;
    }
}
