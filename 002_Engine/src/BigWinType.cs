/// <summary>
/// The celebration tier of a spin's win; Not means no big win.
/// </summary>
public enum BigWinType
{
    Not,
    BigWin,
    MegaWin,
    EpicWin,
    FiveOfAKind,
    DoubleExp
}
