/*
 * Runs a card gamble after a win. Double settles a red/black guess and Quad a four-suit guess.
 * Each first decides win or loss with a chance set by the variant, then picks a card that matches
 * that outcome, then logs the card in the DoubleOrNothingData passed in. That object's six-card
 * History drives SelectCard, which favours the least-seen suits, and the logical-choice checks.
 * Its win histories feed the win-cap variant, and TotalTries counts the guaranteed early wins.
 * Each method returns the card, and its out value is the new bet: multiplied on a win, zero on a
 * loss.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class DoubleOrNothingMachine : BonusMachine
    {
        private static System.Random RandSeed = new System.Random();

        private System.Random Rand;

        public DoubleOrNothingMachine()
        {
            Rand = new Random(RandSeed.Next());
        }

        /// <summary>
        /// Variants: 1 is a 50% coin flip, 2 leans 55/45 toward logical colour choices, 3 caps wins
        /// against recent history, and any other value is a plain 50% flip.
        /// </summary>
        public DoubleOrNothingCard Double(DoubleOrNothingData userData, DoubleOrNothingColor selection, double betAmount, double spinBetAmount, bool first, int variant, out double newBetAmount)
        {
            bool belowThreshold = spinBetAmount < 50000;
            bool doubling = false;
            if(variant == 1)//Mostly Random
            {
                // On a first gamble with a spin bet under 50000, the win is forced while
                // TotalTries is below 3. TotalTries only grows for exactly such gambles (see the
                // AddHistory call below), so the first three of them are wins.
                if(first && belowThreshold && userData.TotalTries < 3)
                {
                    doubling = true;
                }
                else
                {
                    doubling = Rand.NextDouble() < 0.5;
                }
            }
            else if(variant == 2)//Mostly Logical
            {
                if(first && belowThreshold && userData.TotalTries < 3)
                {
                    doubling = true;
                }
                else
                {
                    bool logical = LogicalColor(userData.History, selection);
                    if (logical)
                    {
                        doubling = Rand.NextDouble() < 0.55;
                    }
                    else
                    {
                        doubling = Rand.NextDouble() < 0.45;
                    }
                }
            }
            else if(variant == 3)//Win Cap
            {
                int wins;
                int losses;
                CountWinLoss(userData.DoubleWinHistory, out wins, out losses);
                // Win cap: with 3 wins and 1 loss stored, the odds are 7 against 9, so
                // Rand.Next(16) < 7 gives a 7/16 win chance. Each stored win lowers the next win
                // chance, and each stored loss raises it.
                int winOdds = 10 - wins;
                int lossOdds = 10 - losses;
                doubling = Rand.Next(winOdds + lossOdds) < winOdds;
            }
            else//Just random
            {
                doubling = Rand.NextDouble() < 0.5;
            }

            DoubleOrNothingCard card;
            // The card's colour follows the outcome. A winning Red guess or a losing Black guess
            // shows a red suit, and every other case shows a black suit.
            if ((doubling && selection == DoubleOrNothingColor.Red) || (!doubling && selection == DoubleOrNothingColor.Black))
            {
                List<DoubleOrNothingCard> options = new List<DoubleOrNothingCard>();
                options.Add(DoubleOrNothingCard.Diamond);
                options.Add(DoubleOrNothingCard.Heart);
                card = SelectCard(options, userData.History);
            }
            else
            {
                List<DoubleOrNothingCard> options = new List<DoubleOrNothingCard>();
                options.Add(DoubleOrNothingCard.Spade);
                options.Add(DoubleOrNothingCard.Club);
                card = SelectCard(options, userData.History);
            }

            // belowThreshold is passed only for first gambles, so later gambles in the same chain
            // never raise TotalTries.
            userData.AddHistory(card, doubling, true, first ? belowThreshold : false);

            if(doubling)
            {
                newBetAmount = betAmount * 2;
            }
            else
            {
                newBetAmount = 0;
            }
            return card;
        }

        /// <summary>
        /// The baseline is one in four, matching a suit guess. Variant 2 uses 27.5% or 22.5%
        /// depending on LogicalCard, variant 3 uses the win cap, and variant 1 falls to the plain
        /// 25%.
        /// </summary>
        public DoubleOrNothingCard Quad(DoubleOrNothingData userData, DoubleOrNothingCard selection, double betAmount, double spinBetAmount, bool first, int variant, out double newBetAmount)
        {
            bool belowThreshold = spinBetAmount < 50000;
            bool quading = false;
            if(variant == 2)//Mostly Logical
            {
                bool logical = LogicalCard(userData.History, selection);
                if(logical)
                {
                    quading = Rand.NextDouble() < 0.275;
                }
                else
                {
                    quading = Rand.NextDouble() < 0.225;
                }
            }
            else if(variant == 3)//Win Cap
            {
                int wins;
                int losses;
                CountWinLoss(userData.QuadWinHistory, out wins, out losses);
                // With empty history the odds are 5 against 15, which is 25%. After 2 wins and 3
                // losses they become 3 against 12, which is 20%.
                int winOdds = 5 - wins;
                int lossOdds = 15 - losses;
                quading = Rand.Next(winOdds + lossOdds) < winOdds;
            }
            else
            {
                quading = Rand.NextDouble() < 0.25;
            }

            DoubleOrNothingCard card;
            if(quading)
            {
                // A win shows the chosen suit, and a loss shows one of the other three, picked by
                // SelectCard.
                card = selection;
            }
            else
            {
                List<DoubleOrNothingCard> options = new List<DoubleOrNothingCard>();
                if(selection != DoubleOrNothingCard.Club) options.Add(DoubleOrNothingCard.Club);
                if(selection != DoubleOrNothingCard.Diamond) options.Add(DoubleOrNothingCard.Diamond);
                if(selection != DoubleOrNothingCard.Heart) options.Add(DoubleOrNothingCard.Heart);
                if(selection != DoubleOrNothingCard.Spade) options.Add(DoubleOrNothingCard.Spade);
                card = SelectCard(options, userData.History);
            }
            userData.AddHistory(card, quading, false, false);

            if(quading)
            {
                newBetAmount = betAmount * 4;
            }
            else
            {
                newBetAmount = 0;
            }
            return card;
        }

        public void CountWinLoss(List<bool> history, out int wins, out int losses)
        {
            wins = 0;
            losses = 0;
            foreach (bool h in history)
            {
                if (h) wins++;
                else losses++;
            }
        }

        /// <summary>
        /// Counts how often each option appears in history and keeps only the options with the
        /// lowest count. For example, with options Diamond and Heart, and history holding two
        /// hearts and one diamond, Diamond is returned. Options must be non-empty and distinct:
        /// Dictionary.Add throws on a duplicate, and an empty list leaves nothing to index.
        /// </summary>
        public DoubleOrNothingCard SelectCard(List<DoubleOrNothingCard> options, List<DoubleOrNothingCard> history)
        {
            Dictionary<DoubleOrNothingCard, int> matches = new Dictionary<DoubleOrNothingCard, int>();
            foreach (DoubleOrNothingCard option in options)
            {
                matches.Add(option, 0);
            }
            foreach (DoubleOrNothingCard card in history)
            {
                if (matches.ContainsKey(card))
                {
                    matches[card]++;
                }
            }

            // 1000 only has to exceed any count; AddHistory keeps History at six cards or fewer.
            int smallestMatch = 1000;
            foreach (int quantity in matches.Values)
            {
                if (quantity < smallestMatch) smallestMatch = quantity;
            }

            List<DoubleOrNothingCard> available = new List<DoubleOrNothingCard>();
            foreach (DoubleOrNothingCard option in options)
            {
                if (matches[option] == smallestMatch)
                {
                    available.Add(option);
                }
            }

            return available[Rand.Next(available.Count)];
        }

        /// <summary>
        /// True when the guess names the colour seen less often in History, or when both colours
        /// tie. Any card that is not a diamond or heart counts as black.
        /// </summary>
        public bool LogicalColor(List<DoubleOrNothingCard> history, DoubleOrNothingColor selection)
        {
            int red = 0;
            int black = 0;
            foreach (DoubleOrNothingCard card in history)
            {
                if (card == DoubleOrNothingCard.Diamond || card == DoubleOrNothingCard.Heart)
                {
                    red++;
                }
                else
                {
                    black++;
                }
            }
            if (black == red)
            {
                return true;
            }
            else if (black < red)
            {
                return selection == DoubleOrNothingColor.Black;
            }
            else
            {
                return selection == DoubleOrNothingColor.Red;
            }
        }

        /// <summary>
        /// True when the chosen suit's count equals the lowest count, so several suits can be
        /// logical at once on a tie. Anything that is not a club, diamond or heart is counted as a
        /// spade.
        /// </summary>
        public bool LogicalCard(List<DoubleOrNothingCard> history, DoubleOrNothingCard selection)
        {
            int hearts = 0;
            int diamonds = 0;
            int clubs = 0;
            int spades = 0;
            foreach (DoubleOrNothingCard card in history)
            {
                if (card == DoubleOrNothingCard.Club) clubs++;
                else if (card == DoubleOrNothingCard.Diamond) diamonds++;
                else if (card == DoubleOrNothingCard.Heart) hearts++;
                else spades++;
            }

            // "Logical" means picking a least-seen suit.
            int minEntry = hearts;
            if (diamonds < minEntry) minEntry = diamonds;
            if (clubs < minEntry) minEntry = clubs;
            if (spades < minEntry) minEntry = spades;

            if (selection == DoubleOrNothingCard.Club && clubs == minEntry)
            {
                return true;
            }
            else if (selection == DoubleOrNothingCard.Diamond && diamonds == minEntry)
            {
                return true;
            }
            else if (selection == DoubleOrNothingCard.Heart && hearts == minEntry)
            {
                return true;
            }
            else if (selection == DoubleOrNothingCard.Spade && spades == minEntry)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Per-player gamble state that must be kept and passed back in for history-based choices and
    /// the win cap to work. The starting history holds four black and two red cards, so early on
    /// red is the logical colour and hearts or diamonds are the least-seen suits.
    /// </summary>
    public class DoubleOrNothingData
    {
        public List<DoubleOrNothingCard> History;
        public List<bool> DoubleWinHistory;
        public List<bool> QuadWinHistory;
        public int TotalTries;
        
        public DoubleOrNothingData()
        {
            History = new List<DoubleOrNothingCard>()
            {
                DoubleOrNothingCard.Spade,
                DoubleOrNothingCard.Club,
                DoubleOrNothingCard.Spade,
                DoubleOrNothingCard.Heart,
                DoubleOrNothingCard.Diamond,
                DoubleOrNothingCard.Club,
            };
            DoubleWinHistory = new List<bool>();
            QuadWinHistory = new List<bool>();
            TotalTries = 0;
        }

        /// <summary>
        /// Keeps only the last six cards. The doubling flag picks which win list gets the result,
        /// and a list is emptied once it reaches 20 entries, so the win cap sees at most 19 past
        /// results.
        /// </summary>
        public void AddHistory(DoubleOrNothingCard card, bool winning, bool doubling, bool belowThreshold)
        {
            History.Add(card);
            while (History.Count > 6)
            {
                History.RemoveAt(0);
            }
            if(doubling)
            {
                DoubleWinHistory.Add(winning);
                if (DoubleWinHistory.Count >= 20) DoubleWinHistory.Clear();
            }
            else
            {
                QuadWinHistory.Add(winning);
                if (QuadWinHistory.Count >= 20) QuadWinHistory.Clear();
            }
            if(belowThreshold)
            {
                TotalTries++;
            }
        }
    }
}
