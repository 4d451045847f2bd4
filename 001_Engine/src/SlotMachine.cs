/*
 * Runs one slot machine from its config. Spin picks a weighted stop on each reel, may shift the
 * visible window, lets the user's buff manager add sticky or hidden-symbol buffs, then hands the
 * symbol grid to CalculateResultsForLayout, which overlays those buffs, scores paylines and
 * scatters, gathers anticipation data and sorts the wins. Spin may throw a result away and call
 * itself again until a Credits win appears or its retry budget runs out, and only the kept attempt
 * charges the bet, grants experience and pays out. CalculateResultsForPosition maps one integer
 * onto a stop per reel for the same scoring without touching the user's resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Engine {
    public class SlotMachine {
        /// <summary>
        /// Only used to draw a seed for each machine's own generator in the constructor.
        /// </summary>
        private static System.Random RandSeed = new System.Random();
        private System.Random Rand;
        private SlotConfig config;
        public SlotConfig Config {
            get {
                return config;
            }
        }
        public SlotMachine(SlotConfig slotConfig) {
            config = slotConfig;
            Rand = new System.Random(RandSeed.Next());
        }
        /// <summary>
        /// A scaling bet needs at least bet units of the bet resource, while a fixed bet needs just
        /// one unit, matching what Spin later deducts.
        /// </summary>
        public bool CanSpin(double bet, User user) {
            var resource = user.GetResource(Config.BetResource);
            if (config.ScalingBet && resource.Count < bet) {
                return false;
            }
            else if (!config.ScalingBet && resource.Count < 1) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// retryCount is how many attempts may be thrown away while no Credits win shows, so up to
        /// retryCount + 1 grids are rolled: with 2, a miss recurses with 1, another miss with 0,
        /// and that third attempt is kept whatever it shows. luckFactor moves every symbol weight
        /// between its base and lucky value.
        /// </summary>
        public Spin Spin(double bet, User user, double luckFactor = 0, int retryCount = 0, double expMultiplier = 1, bool verbose = false) {
            MachineSymbols VisibleSymbols = new MachineSymbols();
            List<Buff> buffsToRemove = new List<Buff>();
            // Before rolling, melting sticky buffs with no turns left and every hidden-symbol buff
            // are removed, so they no longer sit in ActiveBuffs when this attempt is scored; this
            // pruning runs again on each retry.
            var matchedBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach (Buff buff in matchedBuffs) {
                if (buff is MeltingStickySymbolBuff) {
                    MeltingStickySymbolBuff stickyWildBuff = buff as MeltingStickySymbolBuff;
                    if (!(stickyWildBuff.TurnsRemaining > 0)) {
                        buffsToRemove.Add(stickyWildBuff);
                    }
                }
                else if (buff is SyncHiddenSymbolBuff) {
                    buffsToRemove.Add(buff);
                }
            }
            foreach (Buff buff in buffsToRemove) {
                user.BuffManager.ActiveBuffs.Remove(buff);
            }
            List<int> FinalPositions = new List<int>();
            List<int> PositionShifts = new List<int>();
            // Each reel in Layout adds its start index to FinalPositions, its window shift to
            // PositionShifts and its visible column to VisibleSymbols.
            foreach (WeightedReelLayout reel in config.Layout) {
                int total = 0;
                foreach (var symbol in reel) {
                    total = total + symbol.GetWeight(luckFactor);
                }
                // pos is uniform over the summed weights and the loop finds the symbol whose
                // weight band holds it: weights 3, 1, 2 give total 6, and pos 4 passes index 0
                // (sum 3) and index 1 (sum 4) and stops at index 2 because 4 + 2 > 4.
                int pos = Rand.Next(total);
                int lastIndex = 0;
                int sum = 0;
                for (int j = 0; j < reel.Count; j++) {
                    if (sum + reel[j].GetWeight(luckFactor) > pos) break;
                    lastIndex += 1;
                    sum += reel[j].GetWeight(luckFactor);
                }
                // lastIndex reaches reel.Count only when no band covers pos, for example when
                // every weight is zero, since Next(0) returns 0 and no sum ever exceeds it.
                if (lastIndex >= reel.Count) throw new Exception("Index issue!!!");
                if (verbose) Console.WriteLine("Index: " + lastIndex + " " + total);
                FinalPositions.Add(lastIndex);
                // The window starting at lastIndex is scanned for shift markers: a "+" symbol in
                // the last row moves the window forward along the strip by 2, in the
                // second-to-last row by 1, and a "-" symbol in row 0 or 1 moves it back by 2 or 1.
                // Later rows overwrite earlier ones, so the last marker found decides; with 3
                // rows, a "+" symbol at stop lastIndex + 2 gives shift 2 and ends up in the top
                // row.
                int shiftAmount = 0;
                for (int j = 0; j < config.VisibleSymbolsPerReel; j++) {
                    Symbol symbol = null;
                    int layoutPos = (lastIndex + j) % reel.Count;
                    symbol = reel[layoutPos].Symbol;
                    WeightedSymbol weightedSymbol = reel[layoutPos];
                    if (symbol != null) {
                        if (weightedSymbol.ShiftType == "+") {
                            if (j >= config.VisibleSymbolsPerReel - 2) {
                                if (j == config.VisibleSymbolsPerReel - 1) shiftAmount = 2;
                                else if (j == config.VisibleSymbolsPerReel - 2) shiftAmount = 1;
                            }
                        }
                        else if (weightedSymbol.ShiftType == "-") {
                            if (j <= 1) {
                                if (j == 0) shiftAmount = -2;
                                else if (j == 1) shiftAmount = -1;
                            }
                        }
                    }
                }
                // FinalPositions keeps the unshifted lastIndex, so the shown window starts at
                // FinalPositions plus PositionShifts for the same reel.
                PositionShifts.Add(shiftAmount);
                ReelSymbols symbols = new ReelSymbols();
                for (int j = 0; j < config.VisibleSymbolsPerReel; j++) {
                    Symbol symbol = null;
                    // Adding reel.Count keeps the index non-negative when a "-" shift pulls it
                    // below zero: with 3 rows, lastIndex 0 and shift -2 the rows read stops
                    // Count-2, Count-1 and 0.
                    int layoutPos = (lastIndex + j + shiftAmount + reel.Count) % reel.Count;
                    symbol = reel[layoutPos].Symbol;
                    if (symbol != null) symbols.Add(symbol);
                    else throw new Exception("Symbol not found!");
                }
                VisibleSymbols.Add(symbols);
            }

            // Buffs the buff manager returns for this attempt are kept here so a rejected attempt
            // can take them back out of ActiveBuffs.
            List<Buff> stickyBuffsToAdd = new List<Buff>();
            // StickyPattern chooses at most one sticky scheme: "Wilds", "MeltingWilds" or
            // "SyncHidden"; any other value adds no buffs.
            if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "Wilds") {
                for (int x = 0; x < VisibleSymbols.Count; x++) {
                    for (int y = 0; y < VisibleSymbols[x].Count; y++) {
                        stickyBuffsToAdd.AddRange(user.BuffManager.TryAddStickyWild(x, y, VisibleSymbols[x][y], config.Name, config.BetResource));
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "MeltingWilds") {
                // A StickyClearPattern of "Spins:N" sets how many spins a melting wild lasts; any
                // other shape keeps the default of 3, and a non-numeric N makes Convert.ToInt32
                // throw.
                string[] clearArgs = config.StickyClearPattern.Split(':');
                int numSpins = 3;
                if (clearArgs.Length == 2 && clearArgs[0] == "Spins") {
                    numSpins = Convert.ToInt32(clearArgs[1]);
                }
                for (int x = 0; x < VisibleSymbols.Count; x++) {
                    for (int y = 0; y < VisibleSymbols[x].Count; y++) {
                        stickyBuffsToAdd.AddRange(user.BuffManager.TryAddMeltingStickyWild(x, y, VisibleSymbols[x][y], numSpins, config.Name, config.BetResource, VisibleSymbols[x].Count));
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Config.StickyPattern) && config.StickyPattern == "SyncHidden") {
                // This branch replaces the list with whatever TryAddSyncHidden returns, which is
                // why the retry path checks for null.
                stickyBuffsToAdd = user.BuffManager.TryAddSyncHidden(VisibleSymbols, config.Symbols, config.Name, config.BetResource);
            }

            var results = CalculateResultsForLayout(VisibleSymbols, user);
            results.FinalPositions = FinalPositions;
            results.PositionShifts = PositionShifts;
            var spin = new Spin() { BetAmount = bet, Result = results, User = user };
            // An attempt is kept when no retries remain or any win pays Credits; Find returns null
            // when none does.
            bool noCrits = retryCount <= 0 || spin.Result.Winnings.Count != 0 && spin.Result.Winnings.Find(w => w.Payout.RewardType == "Credits") != null;
            if (!noCrits) {
                // fsRetry is bumped only when this call had exactly 30 retries left and its
                // attempt showed no Credits win; a call started with 30 bumps it at most once,
                // since the recursion passes 29 and less.
                if (retryCount == 30) {
                    user.GetResource("fsRetry").Count += 1;
                }
                // Undoing this attempt's sticky buffs leaves only the kept attempt's buffs on the
                // user.
                if (stickyBuffsToAdd != null) {
                    foreach (Buff buff in stickyBuffsToAdd) {
                        if (user.BuffManager.ActiveBuffs.Contains(buff)) {
                            user.BuffManager.ActiveBuffs.Remove(buff);
                        }
                    }
                    stickyBuffsToAdd.Clear();
                    stickyBuffsToAdd = null;
                }
                return Spin(bet, user, luckFactor, retryCount - 1, expMultiplier, verbose);
            }
            // Each melting buff valid for this machine and bet resource loses one turn on the kept
            // spin; once it reaches zero the next Spin prunes it before rolling.
            matchedBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach (Buff buff in matchedBuffs) {
                if (buff is MeltingStickySymbolBuff) {
                    MeltingStickySymbolBuff stickyWildBuff = buff as MeltingStickySymbolBuff;
                    stickyWildBuff.TurnsRemaining -= 1;
                }
            }
            // Fixed bets always cost one unit of the bet resource; scaling bets cost the bet
            // itself.
            double multiplier = 1; // non scaling bets
            if (Config.ScalingBet) multiplier = bet;
            user.UpdateResource(new Resource() { Name = Config.BetResource, Count = -multiplier });
            // SpinExp records the raw expMultiplier, but the granted Exp and Exp wins use it
            // clamped to at least 1: with ExpSpinMultiplier 2, bet 10 and expMultiplier 0.5,
            // SpinExp is 10 while 20 Exp is granted.
            results.SpinExp = user.Level.ExpSpinMultiplier * bet * expMultiplier;
            if (expMultiplier < 1) expMultiplier = 1;
            user.UpdateResource(new Resource() { Name = "Exp", Count = user.Level.ExpSpinMultiplier * bet * expMultiplier});
            // Spin.AllWinnings scales each win by bet and multiplier, then Exp entries get the
            // clamped expMultiplier on top before being granted and passed to DrainWinPoints.
            List<Resource> allWinnings = spin.AllWinnings();
            foreach (var win in allWinnings) {
                if (win.Name == "Exp") win.Count *= expMultiplier;
            }
            user.UpdateResources(allWinnings);
            user.DrainWinPoints(allWinnings);
            return spin;
        }
        /// <summary>
        /// pos packs one stop per reel as mixed-radix digits, the first reel lowest: with reels of
        /// 10 and 8 stops, pos 37 gives reel 0 stop 7, leaves 3, and gives reel 1 stop 3. No shifts
        /// are applied, no buffs change, no resources move, and FinalPositions and PositionShifts
        /// stay unset. luckFactor defaults to 1 here, not 0 as in Spin.
        /// </summary>
        public SpinResult CalculateResultsForPosition(int pos, User user, double luckFactor = 1) {
            if (pos >= config.Layout.GetTotalStops(luckFactor)) throw new Exception("Pos out of bounds");
            MachineSymbols VisibleSymbols = new MachineSymbols();
            for (int i = 0; i < config.Layout.Count; i++) {
                WeightedReelLayout reel = config.Layout[i];
                int total = 0;
                foreach (WeightedSymbol weightedSymbol in reel) {
                    total = total + weightedSymbol.GetWeight(luckFactor);
                }
                int reelPos = pos % reel.GetTotalStops(luckFactor);
                pos = pos - reelPos;
                pos = pos / reel.GetTotalStops(luckFactor);
                ReelSymbols symbols = new ReelSymbols();
                for (int j = 0; j < config.VisibleSymbolsPerReel; j++) {
                    Symbol symbol = null;
                    // Here each unit of weight is its own stop, unlike Spin, which steps one
                    // symbol per row: stop (reelPos + j) % total is matched by subtracting weights
                    // until the remainder goes negative, so weights 3, 1, 2 and stop 4 go 1, 0, -2
                    // and pick the third symbol.
                    int shiftAmount = (reelPos + j) % total;
                    foreach (WeightedSymbol weightedSymbol in reel) {
                        shiftAmount = shiftAmount - weightedSymbol.GetWeight(luckFactor);
                        if (shiftAmount < 0) {
                            symbol = weightedSymbol.Symbol;
                            break;
                        }
                    }
                    if (symbol != null) symbols.Add(symbol);
                    else throw new Exception("Symbol not found!");
                }
                VisibleSymbols.Add(symbols);
            }
            return CalculateResultsForLayout(VisibleSymbols, user);
        }
        private SpinResult CalculateResultsForLayout(MachineSymbols visibleSymbols, User user) {
            var result = new SpinResult();
            List<int> reelsWithAnticipation = new List<int>();
            var anticipating = new List<Vector2>();
            // Sticky and hidden-symbol buffs write their symbols straight into the passed grid, so
            // every later step scores the overlaid symbols.
            var activeBuffs = user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource);
            foreach (Buff buff in activeBuffs) {
                if (buff is ResultLayoutAdjustmentBuff) {
                    if (buff is StickySymbolBuff) {
                        StickySymbolBuff stickySymbolBuff = buff as StickySymbolBuff;
                        visibleSymbols[stickySymbolBuff.X][stickySymbolBuff.Y] = stickySymbolBuff.StuckSymbol;
                    }
                    else if (buff is SyncHiddenSymbolBuff) {
                        SyncHiddenSymbolBuff hiddenSymbolBuff = buff as SyncHiddenSymbolBuff;
                        visibleSymbols[hiddenSymbolBuff.X][hiddenSymbolBuff.Y] = hiddenSymbolBuff.StuckSymbol;
                    }
                }
            }
            var linesSymbols = new List<PaylineSymbols>();
            foreach (Payline line in config.Paylines) {
                linesSymbols.Add(line.GetMaskedLine(visibleSymbols));
            }
            foreach (PaylineSymbols line in linesSymbols) {
                List<LinePayout> matchedPayouts = new List<LinePayout>();
                foreach (Payout curPayout in config.Payouts) {
                    if (curPayout is LinePayout) {
                        LinePayout linePayout = curPayout as LinePayout;
                        if (linePayout.LineMatches(line)) {
                            matchedPayouts.Add(linePayout);
                        }
                    }
                }
                if (matchedPayouts.Count > 0) {
                    LinePayout highestPayout = null;
                    // Only one payout is paid per line: the largest Amount, and on a tie the one
                    // listed first in config.Payouts, since only a strictly larger Amount replaces
                    // it.
                    foreach (LinePayout payout in matchedPayouts) {
                        if (highestPayout == null || highestPayout.Amount < payout.Amount) {
                            highestPayout = payout;
                        }
                    }
                    // The line multiplier is the largest symbol Multiplier on the line, never
                    // below 1, so symbol multipliers under 1 have no effect.
                    double multiplier = 1;
                    foreach(SymbolWithPosition syDef in line) {
                        if (syDef.Symbol.Multiplier > multiplier) multiplier = syDef.Symbol.Multiplier;
                    }
                    // MultiplierBuffs stack by multiplication when they target this machine name,
                    // this bet resource and the chosen payout's reward type; this loop reads
                    // ActiveBuffs directly rather than the filtered list used above.
                    foreach (Buff buff in user.BuffManager.ActiveBuffs) {
                        if (buff.IsMachineSpecific() && buff.TargetMachine == config.Name) {
                            if (buff.IsMachineTypeSpecific() && buff.TargetMachineType == config.BetResource) {
                                if (buff is ResourceInflowBuff && highestPayout.RewardType == (buff as ResourceInflowBuff).TargetResource) {
                                    if (buff is MultiplierBuff) {
                                        multiplier = multiplier * ((buff as MultiplierBuff).ResourceMultiplier);
                                    }
                                }
                            }
                        }
                    }
                    result.Winnings.Add(new WinningLine { Payline = line.Payline, Symbols = line, Payout = highestPayout, Multiplier = multiplier });
                }
                // Each anticipated line adds its reel index; duplicates are removed after scatter
                // anticipation.
                foreach (Anticipation anticipation in Config.Anticipation) {
                    if (anticipation is LineAnticipation) {
                        int index;
                        List<Vector2> anticipatingPoses;
                        if ((anticipation as LineAnticipation).IsAnticipated(line, out index, out anticipatingPoses)) {
                            reelsWithAnticipation.Add(index);
                        }
                    }
                }
            }
            foreach (Payout curPayout in config.Payouts) {
                if (curPayout is ScatterPayout) {
                    ScatterPayout scatterPayout = curPayout as ScatterPayout;
                    // A ScatterPayout pays once for the whole grid, listing every cell whose
                    // symbol name equals the scatter symbol's.
                    if (scatterPayout.ScatterMatches(visibleSymbols)) {
                        // Matches holds every cell showing the scatter symbol, as (reel, row).
                        var matches = new List<Vector2>();
                        for (int x = 0; x < visibleSymbols.Count; x++) {
                            for (int y = 0; y < visibleSymbols[x].Count; y++) {
                                if (visibleSymbols[x][y].Name == scatterPayout.Symbol.Name) matches.Add(new Vector2(x, y));
                            }
                        }
                        result.Winnings.Add(new WinningScatter { Payout = curPayout, Matches = matches });
                    }
                }
                else if (curPayout is IndependantScatterPayout) {
                    // An independent scatter adds one win per matching cell; for an Exp reward
                    // while any DoubleExpBuff is active, that cell gets a second identical win
                    // marked DoubleExpAdded, so AllWinnings pays it twice.
                    IndependantScatterPayout scatterPayout = curPayout as IndependantScatterPayout;
                    int x = 0;
                    foreach (ReelSymbols reel in visibleSymbols) {
                        int y = 0;
                        foreach (Symbol sym in reel) {
                            if (scatterPayout.ScatterMatch(sym)) {
                                result.Winnings.Add(new WinningIndependantScatter { Payout = curPayout, Pos = new Vector2(x, y), DoubleExpAdded = false });
                                if (curPayout.RewardType == "Exp" && user.BuffManager.ActiveBuffs.Find(b => b is DoubleExpBuff) != null) {
                                    result.Winnings.Add(new WinningIndependantScatter { Payout = curPayout, Pos = new Vector2(x, y), DoubleExpAdded = true });
                                }
                            }
                            y++;
                        }
                        x++;
                    }
                }
            }
            foreach (Anticipation anticipation in Config.Anticipation) {
                if (anticipation is ScatterAnticipation) {
                    List<int> anticipatingReels;
                    List<Vector2> anticipatingPoses;
                    if ((anticipation as ScatterAnticipation).IsAnticipated(visibleSymbols, config, out anticipatingReels, out anticipatingPoses)) {
                        reelsWithAnticipation.AddRange(anticipatingReels);
                    }
                    // Anticipating positions are kept even when IsAnticipated returns false, while
                    // reels are added only when it returns true.
                    anticipating.AddRange(anticipatingPoses);
                }
            }
            // Duplicates are dropped while the first-seen order of reels is kept.
            var reelList = new List<int>();
            foreach (int reel in reelsWithAnticipation) {
                if (!reelList.Contains(reel)) reelList.Add(reel);
            }
            result.AnticipationReels = reelList;
            result.AnticipatingSymbols = anticipating;
            // "Credits" wins come first, other types follow by name, and wins of the same type run
            // from highest Amount down.
            result.Winnings.Sort(delegate(Winning a, Winning b) {
                // List.Sort is not stable, so wins with the same reward type and Amount may come
                // out in any order.
                if (a.Payout.RewardType == b.Payout.RewardType) {
                    // places highest payout first
                    return -(a.Payout.Amount.CompareTo(b.Payout.Amount)); 
                }
                else if (a.Payout.RewardType == "Credits") {
                    return -1;
                }
                else if (b.Payout.RewardType == "Credits") {
                    return 1;
                }
                else {
                    // Ordinal comparison orders the remaining types by character code, so it is
                    // case-sensitive and culture-independent.
                    return string.CompareOrdinal(a.Payout.RewardType, b.Payout.RewardType);
                }
            });
            return result;
        }
    }

    public class SpinResult {
        private List<Int32> _FinalPositions;
        private List<Int32> _PositionShifts;
        private List<Winning> _Winnings;
        private double _SpinExp;
        private List<Int32> _AnticipationReels;
        private List<UnityEngine.Vector2> _AnticipatingSymbols;

        /// <summary>
        /// Only Winnings starts as an empty list; the other lists stay null until assigned, and
        /// CalculateResultsForPosition never assigns FinalPositions or PositionShifts.
        /// </summary>
        public SpinResult() {
            Winnings = new List<Winning>();
        }

        public List<Int32> FinalPositions { get => _FinalPositions; set => _FinalPositions = value; }
        public List<Int32> PositionShifts { get => _PositionShifts; set => _PositionShifts = value; }
        public List<Winning> Winnings { get => _Winnings; set => _Winnings = value; }
        public double SpinExp { get => _SpinExp; set => _SpinExp = value; }
        public List<Int32> AnticipationReels { get => _AnticipationReels; set => _AnticipationReels = value; }
        public List<UnityEngine.Vector2> AnticipatingSymbols { get => _AnticipatingSymbols; set => _AnticipatingSymbols = value; }
    }


    public static class ResourceEx {
        /// <summary>
        /// Adds the Count of every resource whose Name matches exactly, giving 0 for an empty list
        /// or no match.
        /// </summary>
        public static double SumResource(this List<Resource> resources, string name) {
            double total = 0;
            foreach(Resource resource in resources) {
                if (resource.Name == name) {
                    total += resource.Count;
                }
            }
            return total;
        }
    }
}
