/*
 * Defines a reel symbol's display and scoring data and its weighted place on a reel strip.
 * Symbol's HitSound getter can step through several sounds, and WeightedSymbol turns base and
 * lucky weights into the weight used for a given luck factor.
 */
using System;

namespace Engine {
    public class Symbol {
        private string _Name;
        private string _Type;
        private string _ArtAsset;
        private string _MatchSound;
        private string _MatchAnimation;
        private string _MatchAnimationType;
        private string _AnticipationSound;
        private string _AnticipationAnimation;
        private double _Multiplier;
        private double _SyncHiddenWeight;
        private string hitSound;
        private int hitCount;

        public string Name { get => _Name; set => _Name = value; }
        public string Type { get => _Type; set => _Type = value; }
        public string ArtAsset { get => _ArtAsset; set => _ArtAsset = value; }
        public string MatchSound { get => _MatchSound; set => _MatchSound = value; }
        public string MatchAnimation { get => _MatchAnimation; set => _MatchAnimation = value; }
        public string MatchAnimationType { get => _MatchAnimationType; set => _MatchAnimationType = value; }
        public string AnticipationSound { get => _AnticipationSound; set => _AnticipationSound = value; }
        public string AnticipationAnimation { get => _AnticipationAnimation; set => _AnticipationAnimation = value; }
        public double Multiplier { get => _Multiplier; set => _Multiplier = value; }
        public double SyncHiddenWeight { get => _SyncHiddenWeight; set => _SyncHiddenWeight = value; }

        /// <summary>
        /// A value containing "multi:" is split on ':' and each read returns the next part and
        /// advances hitCount, with null once they run out: "multi:a:b" gives "a", then "b", then
        /// null until ResetHitCount. Any other value is returned unchanged.
        /// </summary>
        public string HitSound { 
            get {
                if (!String.IsNullOrEmpty(hitSound) && hitSound.Contains("multi:")) {
                    var sounds = hitSound.Split(':');
                    if (sounds.Length > hitCount + 1) {
                        hitCount++;
                        return sounds[hitCount];
                    }
                    else return null;
                }
                else return hitSound;
            }
            set {
                hitSound = value;
            }
        }

        public void ResetHitCount() {
            hitCount = 0;
        }

        /// <summary>
        /// HiddenWild counts as wild as well as Wild.
        /// </summary>
        public bool IsWild() {
            return Type == "Wild" || Type == "HiddenWild";
        }
    }
    public class WeightedSymbol {
        private Symbol _Symbol;
        private Int32 _BaseWeight;
        private Int32 _LuckyWeight;
        private Int32 _SubPiecePosition;
        private Int32 _TotalPieces;
        /// <summary>
        /// SlotMachine.Spin reads "+" or "-" here to shift the visible window when this symbol
        /// shows near the bottom or top rows.
        /// </summary>
        private String _ShiftType;

        public Symbol Symbol { get => _Symbol; set => _Symbol = value; }
        public Int32 BaseWeight { get => _BaseWeight; set => _BaseWeight = value; }
        public Int32 LuckyWeight { get => _LuckyWeight; set => _LuckyWeight = value; }
        public Int32 SubPiecePosition { get => _SubPiecePosition; set => _SubPiecePosition = value; }
        public Int32 TotalPieces { get => _TotalPieces; set => _TotalPieces = value; }
        public String ShiftType { get => _ShiftType; set => _ShiftType = value; }

        /// <summary>
        /// Linear between BaseWeight at luck 0 and LuckyWeight at luck 1, extrapolating outside
        /// that range; Convert.ToInt32 rounds halves to even, so base 10, lucky 20 and luck 0.25
        /// give 12.5, which becomes 12.
        /// </summary>
        public int GetWeight(double luckFactor) {
            return Convert.ToInt32(BaseWeight + ((LuckyWeight - BaseWeight) * luckFactor));
        }
    }
}
