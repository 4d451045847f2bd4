using System.Collections.Generic;
using Engine;

/// <summary>
/// A pick bonus screen: it is given the picks that win and the ones only shown.
/// </summary>
public interface IPickRandomBonusView
{
    void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings);
}
