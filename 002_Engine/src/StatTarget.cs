/// <summary>
/// Which analytics services an event logged through StatsManager goes to.
/// </summary>
public enum StatTarget
{
    All
}
