/// <summary>
/// How GameLogic.Transition switches screens: a fade through black, a white flash or a card flip.
/// </summary>
public enum TransitionType
{
    FadeBlack,
    Flip,
    FlashWhite
}
