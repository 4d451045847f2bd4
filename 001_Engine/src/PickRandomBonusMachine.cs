/*
 * Builds the reveal order for a pick-until-end bonus. Results are drawn by weight without
 * replacement until a second "EndBonus" entry comes up, and that second one is accepted only after
 * MinimumPicks other results. Whatever stays undrawn goes to the out queue. A count is scaled by
 * the bet only when its result has ScaleResult set.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class PickRandomBonusMachine : BonusMachine
    {
        private static System.Random RandSeed = new System.Random();
        private System.Random Rand;

        private PickRandomConfig config;

        public PickRandomConfig Config
        {
            get { return config; }
        }

        public PickRandomBonusMachine(PickRandomConfig pickConfig)
        {
            config = pickConfig;
            Rand = new Random(RandSeed.Next());
        }
        
        public Queue<Resource> BuildWinnings(double betAmount, out Queue<Resource> NonWinnings)
        {
            Queue<Resource> winnings = new Queue<Resource>();
            NonWinnings = new Queue<Resource>();

            List<PickRandomResult> copy = new List<PickRandomResult>();
            foreach(PickRandomResult r in config.PossibleResults)
            {
                copy.Add(r);
            }

            int endBonusCount = 0;
            int regularCount = 0;

            // Ends on the second EndBonus drawn. The config needs at least two EndBonus entries
            // and at least MinimumPicks others, or the loop cannot finish.
            while (endBonusCount < 2)
            {
                float weightTotal = 0;
                foreach (PickRandomResult result in copy)
                {
                    weightTotal += result.Weight;
                }

                float randomPick = ((float)Rand.NextDouble()) * weightTotal;

                int pickedIndex = 0;
                for (int i = 0; i < copy.Count; ++i)
                {
                    if (randomPick < copy[i].Weight)
                    {
                        pickedIndex = i;
                        break;
                    }
                    else
                    {
                        randomPick -= copy[i].Weight;
                    }
                }
                PickRandomResult pick = copy[pickedIndex];

                if(pick.UnscaledWin.Name == "EndBonus")
                {
                    // Rejecting the draw leaves copy unchanged, so a redraw follows. For example,
                    // with MinimumPicks 3 and only two regular picks so far, a second EndBonus is
                    // thrown back.
                    if (endBonusCount + 1 == 2 && regularCount < Config.MinimumPicks)
                        continue;
                }
                else
                {
                    regularCount++;
                }
                winnings.Enqueue(new Resource {
                    Name = pick.UnscaledWin.Name,
                    Count = pick.ScaleResult ? pick.UnscaledWin.Count * betAmount : pick.UnscaledWin.Count
                });
                // Removing the pick keeps it from being drawn twice and from appearing in
                // NonWinnings.
                copy.Remove(pick);
                if (pick.UnscaledWin.Name == "EndBonus")
                    endBonusCount++;
            }

            foreach(PickRandomResult x in copy)
            {
                NonWinnings.Enqueue(new Resource
                {
                    Name = x.UnscaledWin.Name,
                    Count = x.ScaleResult ? x.UnscaledWin.Count * betAmount : x.UnscaledWin.Count
                });
            }

            return winnings;
        }
    }
}
