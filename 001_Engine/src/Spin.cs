/*
 * Holds one kept spin and turns its wins into resources: AllWinnings asks each win's Payout for a
 * scaled payout, passing the bet for ordinary wins and 1 for BonusWinning so bonus amounts ignore
 * the bet, together with the user and the win's multiplier. The Winning subclasses record where a
 * win landed: the payline and its symbols, every scatter cell, or a single independent-scatter
 * cell.
 */
using System;
using System.Collections.Generic;

namespace Engine {
    public class Spin {
        private string _MachineName;
        private double _BetAmount;
        private DateTime _SpinTime;
        private SpinResult _Result;
        private User _User;
        public Spin() {
        }

        /// <summary>
        /// SlotMachine.Spin sets only BetAmount, Result and User, leaving MachineName and SpinTime
        /// at their defaults.
        /// </summary>
        public string MachineName { get => _MachineName; set => _MachineName = value; }
        public double BetAmount { get => _BetAmount; set => _BetAmount = value; }
        public DateTime SpinTime { get => _SpinTime; set => _SpinTime = value; }
        public SpinResult Result { get => _Result; set => _Result = value; }
        public User User { get => _User; set => _User = value; }

        public List<Resource> AllWinnings() {
            List<Resource> winnings = new List<Resource>();
            foreach(Winning win in Result.Winnings) {
                if (win is BonusWinning) {
                    winnings.Add(win.Payout.GetScaledPayout(1, this.User, win.Multiplier));
                }
                else {
                    winnings.Add(win.Payout.GetScaledPayout(BetAmount, this.User, win.Multiplier));
                }
            }
            return winnings;
        }
    }

    public class Winning {
        private Payout _Payout;
        private double _Multiplier;
        /// <summary>
        /// Multiplier starts at 1, so a win nobody adjusts is paid unscaled.
        /// </summary>
        public Winning() {
            Multiplier = 1;
        }

        public Payout Payout { get => _Payout; set => _Payout = value; }
        public double Multiplier { get => _Multiplier; set => _Multiplier = value; }
    }

    public class BonusWinning : Winning {
        /// <summary>
        /// Builds a fixed Credits payout of the given amount with no symbol and Count 0, typed
        /// "Bonus".
        /// </summary>
        public BonusWinning(double amount) {
            Payout = new Payout() {
                Amount = amount,
                Count = 0,
                RewardType = "Credits",
                Symbol = null,
                Type = "Bonus"
            };
        }
    }

    public class WinningLine : Winning {
        private Payline _Payline;
        private List<SymbolWithPosition> _Symbols;

        public Payline Payline { get => _Payline; set => _Payline = value; }
        public List<SymbolWithPosition> Symbols { get => _Symbols; set => _Symbols = value; }
    }

    public class WinningScatter : Winning {
        private List<UnityEngine.Vector2> _Matches;
        public List<UnityEngine.Vector2> Matches { get => _Matches; set => _Matches = value; }
    }

    public class WinningIndependantScatter : Winning {
        private UnityEngine.Vector2 _Pos;
        private bool _DoubleExpAdded;

        public UnityEngine.Vector2 Pos { get => _Pos; set => _Pos = value; }
        /// <summary>
        /// True on the extra copy added while a DoubleExpBuff is active.
        /// </summary>
        public bool DoubleExpAdded { get => _DoubleExpAdded; set => _DoubleExpAdded = value; }
    }
}
