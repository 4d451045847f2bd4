/*
 * Holds a bet amount together with an integer minimum level value.
 */
namespace Engine {
	public class Bet {
		public int MinLevel { get; set; }
		public double BetAmount { get; set; }
	}
}
