/*
 * Produces bet-scaled cash offers from the weighted ranges in config.PossibleResults. MinOffer and
 * MaxOffer report the lowest RangeMin and highest RangeMax across all results, times the bet.
 * GetNextOffer picks one result by weight, takes a uniform value inside its range and rounds the
 * scaled offer up to a multiple of ten. Each instance draws from its own Random, seeded from the
 * shared static RandSeed.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class DealNoDealBonusMachine : BonusMachine
    {
        private static System.Random RandSeed = new System.Random();
        private System.Random Rand;

        private DealNoDealConfig config;

        public DealNoDealConfig Config
        {
            get { return config; }
        }

        public DealNoDealBonusMachine(DealNoDealConfig pickConfig)
        {
            config = pickConfig;
            Rand = new Random(RandSeed.Next());
        }
        
        public double MinOffer(double betAmount)
        {
            // Starting at double.MaxValue means the first RangeMin always replaces it. With no
            // results, MaxValue times the bet comes back.
            double min = double.MaxValue;
            foreach(DealNoDealResult r in config.PossibleResults)
            {
                if (r.RangeMin < min)
                    min = r.RangeMin;
            }

            return min * betAmount;
        }

        public double MaxOffer(double betAmount)
        {
            // Starting at zero means negative RangeMax values never raise the result, and an empty
            // config gives an offer of 0.
            double max = 0;
            foreach(DealNoDealResult r in config.PossibleResults)
            {
                if (r.RangeMax > max)
                    max = r.RangeMax;
            }

            return max * betAmount;
        }

        public double GetNextOffer(double betAmount)
        {
            List<DealNoDealResult> possibles = new List<DealNoDealResult>();
            foreach (DealNoDealResult result in config.PossibleResults)
            {
                possibles.Add(result);
            }

            float weightTotal = 0;
            foreach (DealNoDealResult result in possibles)
            {
                weightTotal += result.Weight;
            }

            // Weighted draw: with weights 1 and 3 the total is 4, and a roll of 2.5 passes the
            // first entry (2.5 - 1 = 1.5) and stops at index 1. If float rounding runs past every
            // entry, pickedIndex stays 0.
            float randomPick = ((float)Rand.NextDouble()) * weightTotal;

            int pickedIndex = 0;
            for (int i = 0; i < possibles.Count; ++i)
            {
                if (randomPick < possibles[i].Weight)
                {
                    pickedIndex = i;
                    break;
                }
                else
                {
                    randomPick -= possibles[i].Weight;
                }
            }
            DealNoDealResult grouping = possibles[pickedIndex];
            // Uniform value in [RangeMin, RangeMax) of the chosen grouping.
            double offerPerc = (grouping.RangeMax - grouping.RangeMin) * Rand.NextDouble() + grouping.RangeMin;
            // For example, 0.437 on a bet of 100 gives 43.7, then 4.37 tens, rounded up to 5 tens,
            // so the offer is 50.
            offerPerc = Math.Ceiling(offerPerc * betAmount / 10) * 10;
            return offerPerc;
        }

    }
}
