/// <summary>
/// The screen GameLogic.Transition switches to.
/// </summary>
public enum TransitionTarget
{
    MainSlot,
    Bonus,
    FreeSpinSlot,
    Double
}
