/*
 * Enumerates four card suits and two colors, each with None.
 */
namespace Engine
{
	public enum DoubleOrNothingCard
	{
		Heart,
		Club,
		Spade,
		Diamond,
		None
	}
	public enum DoubleOrNothingColor
	{
		Red,
		Black,
		None
	}
}
