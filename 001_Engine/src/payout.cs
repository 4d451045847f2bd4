/*
 * Holds one payout row's data and scales its reward into a named Resource; "Exp" rewards also
 * scale by the user's level multiplier, and "FreeSpin" keeps the raw Amount.
 */
namespace Engine {
	public class Payout {
		// ========================================================================
		// Game Spreadsheet Data
		// ========================================================================

		public Symbol Symbol { get; set; }
		public string Type { get; set; } //straight, scatter
		public int Count { get; set; }
		public string RewardType { get; set; }
		public double Amount { get; set; } // payout * Bet

		public Resource GetScaledPayout(double bet, User user, double multiplier) {
			// Example: bet 2, multiplier 3 and Amount 5 give Count 30 for any type other than
			// "Exp" or "FreeSpin".
			double output = Amount;
			if (RewardType == "Exp") {
				output = multiplier * bet * Amount * user.Level.ExpSpinMultiplier;
			}
			else if (RewardType != "FreeSpin") {
				output = multiplier * bet * Amount;
			}
			return new Resource { Name = RewardType, Count = output };
		}
	}
}
