/*
 * Builds the reveal sequence for a find-a-pair bonus. One result is chosen by weight to be the
 * pair, and the returned queue holds distinct single results, shuffled together with one copy of
 * the pair, followed by the pair's second copy. Because of that order, the match only completes on
 * the final reveal. The out queue holds what the player never reveals: the spare copy of each
 * revealed single and both copies of every unused result. Every count is UnscaledWin.Count times
 * the bet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class FindPairBonusMachine : BonusMachine
    {
        private static System.Random RandSeed = new System.Random();
        private System.Random Rand;

        private FindPairConfig config;

        public FindPairConfig Config
        {
            get { return config; }
        }

        public FindPairBonusMachine(FindPairConfig pickConfig)
        {
            config = pickConfig;
            Rand = new Random(RandSeed.Next());
        }
        
        public Queue<GraphicAndResource> BuildWinnings(double betAmount, out Queue<GraphicAndResource> NonWinnings)
        {
            // Rand.Next excludes its bound, so numAwards runs from MinimumPicks to
            // PossibleResults.Count - 1. For example, 6 results with MinimumPicks 3 give 3, 4 or 5
            // reveals.
            int numAwards = config.MinimumPicks + Rand.Next(config.PossibleResults.Count - config.MinimumPicks);

            Queue<GraphicAndResource> winnings = new Queue<GraphicAndResource>();
            NonWinnings = new Queue<GraphicAndResource>();
            
            List<FindPairResult> copy = new List<FindPairResult>();
            foreach(FindPairResult r in config.PossibleResults)
            {
                copy.Add(r);
            }

            float weightTotal = 0;
            foreach (FindPairResult result in copy)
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
            FindPairResult pick = copy[pickedIndex];
            // Each non-pair result goes in twice, as the two unseen halves of a pair.
            List<FindPairResult> filler = new List<FindPairResult>();
            foreach(FindPairResult r in copy)
            {
                if(r != pick)
                {
                    filler.Add(r);
                    filler.Add(r);
                }
            }

            // Two reveals are kept for the pair itself, so numAwards - 2 singles are drawn. That
            // is at most Count - 3, which is below the number of distinct filler results.
            int listLength = numAwards - 2;
            List<FindPairResult> winningPairs = new List<FindPairResult>();
            for(int i = 0; i < listLength; ++i)
            {
                FindPairResult fill = filler[Rand.Next(filler.Count)];
                winningPairs.Add(fill);
                NonWinnings.Enqueue(new GraphicAndResource
                {
                    Graphic = fill.Graphic,
                    Name = fill.UnscaledWin.Name,
                    Count = fill.UnscaledWin.Count * betAmount
                });
                // Removing every copy stops a single from being drawn twice. One copy was already
                // queued as a non-winning tile, so only that spare appears there.
                filler.RemoveAll(r => r == fill);
            }

            // Leftover filler, both copies of each unused result, goes to the non-winnings in
            // random order. For example, with 6 results and 2 singles drawn, 3 unused results add
            // 6 entries, which makes 8 in total.
            while (filler.Count > 0)
            {
                int pickedFillMissingIndex = Rand.Next(filler.Count);
                FindPairResult pickedMissing = filler[pickedFillMissingIndex];
                NonWinnings.Enqueue(new GraphicAndResource
                {
                    Graphic = pickedMissing.Graphic,
                    Name = pickedMissing.UnscaledWin.Name,
                    Count = pickedMissing.UnscaledWin.Count * betAmount
                });
                filler.RemoveAt(pickedFillMissingIndex);
            }

            // The pair's first copy is shuffled in with the singles, so it can turn up at any
            // point before the end.
            winningPairs.Add(pick);

            while (winningPairs.Count > 0)
            {
                int pickedWinningIndex = Rand.Next(winningPairs.Count);
                FindPairResult pickedWinning = winningPairs[pickedWinningIndex];

                winnings.Enqueue(new GraphicAndResource
                {
                    Graphic = pickedWinning.Graphic,
                    Name = pickedWinning.UnscaledWin.Name,
                    Count = pickedWinning.UnscaledWin.Count * betAmount
                });
                winningPairs.RemoveAt(pickedWinningIndex);
            }
            // The second copy of the pair always comes last, so the queue length equals numAwards.
            winnings.Enqueue(new GraphicAndResource
            {
                Graphic = pick.Graphic,
                Name = pick.UnscaledWin.Name,
                Count = pick.UnscaledWin.Count * betAmount
            });
            return winnings;
        }
    }
}
