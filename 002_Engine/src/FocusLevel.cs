/// <summary>
/// How a reel shows the symbols picked out of a win: flashing and animated, animated, or only lit.
/// </summary>
public enum FocusLevel
{
    FlashAnimation,
    Animation,
    Bright
}
