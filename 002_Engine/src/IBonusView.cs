using System;

/// <summary>
/// The screen of a bonus round. It raises OnComplete when the round is over.
/// </summary>
public interface IBonusView
{
    event Action OnComplete;
}
