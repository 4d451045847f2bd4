/// <summary>
/// The suit shown on a Hi-Lo playing card; it only changes the card's look.
/// </summary>
public enum CardSuit
{
    Club,
    Diamond,
    Heart,
    Spade
}
