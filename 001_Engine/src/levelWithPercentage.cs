/*
 * Pairs a Level with a float percentage value, with no logic.
 */
using UnityEngine;
using Excel;

namespace Engine {
	public class LevelWithPercentage {
		public Level Level { get; set; }
		public float Percent { get; set; }
	}
}
