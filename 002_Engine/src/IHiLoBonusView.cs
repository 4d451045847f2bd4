/// <summary>
/// Marks the Hi-Lo bonus screen; its members are reached through HiLoBonusView itself.
/// </summary>
public interface IHiLoBonusView
{
}
