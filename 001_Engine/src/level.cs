/*
 * Stores one level's tuning values as settable properties: experience required, spin and
 * experience multipliers, credit and win-point grants, daily bonus, dialog type, luck factors,
 * low-balance thresholds and quest rewards.
 */
using UnityEngine;
using Excel;

namespace Engine {
	// A level isn't just a number, and it shouldn't be passed around as just an int.
	public class Level {
		public int LevelNum { get; set; }
		public double RequiredExp { get; set; }
		/// <summary>
		/// Payout.GetScaledPayout multiplies "Exp" rewards by the user's level value of this
		/// property.
		/// </summary>
		public double ExpSpinMultiplier { get; set; }
		public double CreditGrant { get; set; }
		public double WinPointsGrant { get; set; }
		public double DailyBonus { get; set; }
		public string DialogType { get; set; }
		public double LevelLuckFactor { get; set; }
		public double LevelLuckFactor1 { get; set; }
		public double LowBalanceThreshold0 { get; set; }
		public double LowBalanceThreshold1 { get; set; }
		public double LowBalanceThreshold2 { get; set; }
		public double WinPointsOnCollect { get; set; }
		public double QuestSmallReward { get; set; }
		public double QuestMediumReward { get; set; }
		public double QuestLargeReward { get; set; }
		public double ExpMultiplier0 { get; set; }
		public double ExpMultiplier1 { get; set; }
		public double ExpMultiplier2 { get; set; }
		public double ExpMultiplier3 { get; set; }
	}
}
