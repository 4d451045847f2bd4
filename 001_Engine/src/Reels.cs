/*
 * Counts stop combinations for weighted reels: each reel sums its symbols' luck-adjusted weights,
 * and the machine multiplies the per-reel totals.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WeightedReelLayout : List<WeightedSymbol>
    {
        public int GetTotalStops(double luckFactor)
        {
            int count = 0;

            foreach(WeightedSymbol ws in this)
            {
                count += ws.GetWeight(luckFactor);
            }

            return count;
        }
    }

    public class WeightedMachineLayout : List<WeightedReelLayout>
    {
        public int GetTotalStops(double luckFactor)
        {
            // Starts at 1 because the reel totals are multiplied: reels of 10, 12 and 8 stops give
            // 960, and a machine with no reels gives 1.
            int count = 1;

            foreach(WeightedReelLayout wrl in this)
            {
                count *= wrl.GetTotalStops(luckFactor);
            }
            return count;
        }
    }
}
