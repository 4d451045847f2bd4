/*
 * Runs a higher-or-lower bonus on card values 2 to 14. GetTotalPicks draws by weight how many
 * steps the round lasts, GetReward and GetRewards turn step entries into bet-scaled payouts, and
 * GetNextValue deals each next value. The filter passed to GetNextValue decides whether the guess
 * is forced to fail, favoured, or left to chance. Values equal to the current one are never dealt,
 * so there are no ties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class HiLoBonusMachine : BonusMachine
    {
        private static System.Random RandSeed = new System.Random();
        private System.Random Rand;

        private HiLoConfig config;

        public HiLoConfig Config
        {
            get { return config; }
        }

        public HiLoBonusMachine(HiLoConfig hiloConfig)
        {
            config = hiloConfig;
            Rand = new Random(RandSeed.Next());
        }

        /// <summary>
        /// Weighted draw over PossibleResults that returns the chosen entry's Step. If float
        /// rounding runs past every entry, the first one is used.
        /// </summary>
        public int GetTotalPicks()
        {
            float weightTotal = 0;
            foreach (HiLoResult result in config.PossibleResults)
            {
                weightTotal += result.Weight;
            }

            float randomPick = ((float)Rand.NextDouble()) * weightTotal;

            int pickedIndex = 0;
            for (int i = 0; i < config.PossibleResults.Count; ++i)
            {
                if (randomPick < config.PossibleResults[i].Weight)
                {
                    pickedIndex = i;
                    break;
                }
                else
                {
                    randomPick -= config.PossibleResults[i].Weight;
                }
            }

            return config.PossibleResults[pickedIndex].Step;
        }

        public double GetReward(int steps, double betAmount)
        {
            // Uses the first entry whose Step equals steps.
            return config.PossibleResults.Find(r => r.Step == steps).Reward * betAmount;
        }

        /// <summary>
        /// One payout per config entry, in config order.
        /// </summary>
        public List<double> GetRewards(double betAmount)
        {
            List<double> rewards = new List<double>();
            foreach(HiLoResult r in Config.PossibleResults)
            {
                rewards.Add(r.Reward * betAmount);
            }
            return rewards;
        }

        /// <summary>
        /// Suggests the side holding more of the other values. At 8 both sides hold six (2-7 and
        /// 9-14), which gives Hi. At 9, seven values lie below against five above, which gives Low.
        /// </summary>
        public HiLoChoice GetLogicalChoice(int currentValue)
        {
            List<int> lowValues = new List<int>();
            List<int> highValues = new List<int>();
            for (int i = 2; i < 15; ++i)
            {
                if (i < currentValue)
                {
                    lowValues.Add(i);
                }
                else if (i > currentValue)
                {
                    highValues.Add(i);
                }
            }

            if (lowValues.Count > highValues.Count)
            {
                return HiLoChoice.Low;
            }
            else
            {
                return HiLoChoice.Hi;
            }
        }

        /// <summary>
        /// Returns whether the dealt value proves the guess right. A choice that is neither Hi nor
        /// Low always counts as right.
        /// </summary>
        public bool GetNextValue(int currentValue, HiLoChoice userChoice, HiLoNextFilter filter, out int nextValue)
        {
            List<int> lowValues = new List<int>();
            List<int> highValues = new List<int>();
            List<int> allValues = new List<int>();
            for (int i = 2; i < 15; ++i)
            {
                if (i < currentValue)
                {
                    lowValues.Add(i);
                    allValues.Add(i);
                }
                else if (i > currentValue)
                {
                    highValues.Add(i);
                    allValues.Add(i);
                }
            }

            // Fail deals from the side opposite the guess, so the guess always loses. That side
            // must hold at least one value.
            if(filter == HiLoNextFilter.Fail)
            {
                if(userChoice == HiLoChoice.Low)
                {
                    nextValue = PickFrom(highValues);
                }
                else
                {
                    nextValue = PickFrom(lowValues);
                }
            }
            else if(filter == HiLoNextFilter.LogicalOrRandom || filter == HiLoNextFilter.LogicalOnlyCentered)
            {
                // The guess is favoured only when more than three values lie on the guessed side.
                // For example, at 5 a Low guess sees only 2, 3 and 4, so it is not favoured.
                bool takeLogical = (userChoice == HiLoChoice.Low && lowValues.Count > 3) || (userChoice == HiLoChoice.Hi && highValues.Count > 3);
                if(filter == HiLoNextFilter.LogicalOrRandom)
                {
                    if (takeLogical)
                    {
                        if (userChoice == HiLoChoice.Low)
                        {
                            nextValue = PickFrom(lowValues);
                        }
                        else
                        {
                            nextValue = PickFrom(highValues);
                        }
                    }
                    else
                    {
                        nextValue = PickFrom(allValues);
                    }
                }
                else
                {
                    // When favoured, the guess wins, dealt from the guessed side, limited to 4-12.
                    // Because more than three values lie on that side, the limited list always
                    // keeps at least 4 and 5 (Low) or 11 and 12 (Hi). When not favoured, this
                    // filter deals from the opposite side, so the guess loses. For example, a Hi
                    // guess at 12 has only 13 and 14 above, so it loses.
                    if (takeLogical)
                    {
                        if (userChoice == HiLoChoice.Low)
                        {
                            nextValue = PickFrom(lowValues, true);
                        }
                        else
                        {
                            nextValue = PickFrom(highValues, true);
                        }
                    }
                    else
                    {
                        if (userChoice == HiLoChoice.Low)
                        {
                            nextValue = PickFrom(highValues);
                        }
                        else
                        {
                            nextValue = PickFrom(lowValues);
                        }
                    }
                }
            }
            else
            {
                nextValue = PickFrom(allValues);
            }

            if(userChoice == HiLoChoice.Hi)
            {
                return nextValue > currentValue;
            }
            else if(userChoice == HiLoChoice.Low)
            {
                return nextValue < currentValue;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Picks uniformly from the list. With centered set, only values 4 to 12 remain, so the
        /// edge cards 2, 3, 13 and 14 are skipped. The list that is used must not be empty.
        /// </summary>
        public int PickFrom(List<int> values, bool centered = false)
        {
            if(centered)
            {
                List<int> centeredValues = new List<int>();
                foreach(int value in values)
                {
                    if(value > 3 && value < 13)
                    {
                        centeredValues.Add(value);
                    }
                }
                return centeredValues[Rand.Next(centeredValues.Count)];
            }
            else
            {
                return values[Rand.Next(values.Count)];
            }
        }
    }
}
