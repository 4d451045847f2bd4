/*
 * Keeps one list of active buffs that game code adds to, queries and clears by machine and machine
 * type, and reports most additions and removals through two events. A buff matches a query when
 * each of its machine and type targets is empty or equal to the given one. The adders turn reel
 * positions into sticky, melting-sticky and sync-hidden symbol buffs, and the free-spin routine
 * swaps an existing multiplier for a newly rolled one. The double-experience methods change the
 * list without raising either event, and any code can also change ActiveBuffs directly without
 * one.
 */
using System;
using System.Collections.Generic;


namespace Engine
{
    public class BuffManager
    {
        public event Action<Buff> OnBuffAdded;
        public event Action<Buff> OnBuffRemoved;

        /// <summary>
        /// Used only for the sync-hidden weighted pick; the free-spin multiplier roll makes its own
        /// Random.
        /// </summary>
        private Random Rand = new Random();
        public List<Buff> ActiveBuffs;

        public BuffManager()
        {
            ActiveBuffs = new List<Buff>();
        }

        /// <summary>
        /// Removes each buff that GetValidActiveBuffs matches and raises OnBuffRemoved after each
        /// removal; looping over that separate list lets ActiveBuffs change inside the loop without
        /// breaking the enumeration.
        /// </summary>
        public void ClearBuffs(string machine, string machineType)
        {
            var validBuffs = GetValidActiveBuffs(machine, machineType);

            foreach (var buff in validBuffs)
            {
                ActiveBuffs.Remove(buff);
                if (OnBuffRemoved != null)
                    OnBuffRemoved(buff);
            }
        }

        /// <summary>
        /// A buff with neither target set matches any arguments, and a set target must equal its
        /// argument exactly. Returns a new list and leaves ActiveBuffs unchanged.
        /// </summary>
        public List<Buff> GetValidActiveBuffs(string machine, string machineType)
        {
            var validBuffs = new List<Buff>();

            foreach (Buff buff in ActiveBuffs)
            {
                bool canInclude = true;

                if (buff.IsMachineSpecific() && buff.TargetMachine != machine)
                {
                    canInclude = false;
                }

                if (buff.IsMachineTypeSpecific() && buff.TargetMachineType != machineType)
                {
                    canInclude = false;
                }

                if (canInclude)
                {
                    validBuffs.Add(buff);
                }
            }

            return validBuffs;
        }

        /// <summary>
        /// Replaces any TempleGates free-spin multiplier with a newly rolled 2x, 3x or 4x one, and
        /// returns the chosen label and the two other labels through the out parameters.
        /// </summary>
        public void BuildBuffForTempleGatesFreespin(out string pickedValue, out List<string> nonPickedValues)
        {
            // Events are raised in their own pass because removing inside this foreach would break
            // the enumerator; RemoveAll below does the removal.
            foreach (Buff buff in ActiveBuffs)
            {
                if (buff is MultiplierBuff && (buff as MultiplierBuff).TargetMachine == "TempleGates" && (buff as MultiplierBuff).TargetMachineType == "FreeSpin")
                {
                    if (OnBuffRemoved != null)
                        OnBuffRemoved(buff);
                }
            }

            ActiveBuffs.RemoveAll(b => b is MultiplierBuff && (b as MultiplierBuff).TargetMachine == "TempleGates" && (b as MultiplierBuff).TargetMachineType == "FreeSpin");

            Random r = new Random();
            // Next(100) yields 0 to 99, so 0-44 gives 2x (45 in 100), 45-84 gives 3x (40 in 100)
            // and 85-99 gives 4x (15 in 100); a roll of 60 fails the first test, passes the second
            // and gives 3x.
            int randomValue = r.Next(100);

            // Every branch below overwrites this ResourceMultiplier.
            MultiplierBuff buffToAdd = new MultiplierBuff()
            {
                Active = true,
                ResourceMultiplier = 2.0,
                TargetMachine = "TempleGates",
                TargetMachineType = "FreeSpin",
                TargetResource = "Credits"
            };

            if (randomValue < 45)
            { 
                buffToAdd.ResourceMultiplier = 2.0;
                pickedValue = "2x";
                nonPickedValues = new List<string> { "3x", "4x" };
            }
            else if (randomValue < 85)
            {
                buffToAdd.ResourceMultiplier = 3.0;
                pickedValue = "3x";
                nonPickedValues = new List<string> { "2x", "4x" };
            }
            else
            {
                buffToAdd.ResourceMultiplier = 4.0;
                pickedValue = "4x";
                nonPickedValues = new List<string> { "3x", "2x" };
            }

            ActiveBuffs.Add(buffToAdd);

            if (OnBuffAdded != null)
                OnBuffAdded(buffToAdd);
        }

        /// <summary>
        /// Gives each SyncHidden cell its own buff, but all of them carry one symbol drawn by
        /// weight from allSymbols. Returns only the buffs added in this call, and with no
        /// SyncHidden cells returns an empty list without drawing a random number.
        /// </summary>
        public List<Buff> TryAddSyncHidden(MachineSymbols symbols, List<Symbol> allSymbols, string targetMachine, string targetMachineType)
        {
            List<Buff> buffsAdded = new List<Buff>();

            List<Coordinates> coordinates = new List<Coordinates>();
            // The outer index becomes X and the inner index becomes Y of each recorded cell.
            for (int i = 0; i < symbols.Count; i++)
            {
                for (int j = 0; j < symbols[i].Count; j++)
                {
                    if (symbols[i][j].Type == "SyncHidden")
                        coordinates.Add(new Coordinates { X = i, Y = j });
                }
            }

            if (coordinates.Count > 0)
            {
                // Only symbols with a positive SyncHiddenWeight can be drawn.
                List<Symbol> possibleWeightSymbols = new List<Symbol>();
                foreach (Symbol symbol in allSymbols)
                {
                    if (symbol.SyncHiddenWeight > 0)
                        possibleWeightSymbols.Add(symbol);
                }

                double totalWeight = 0;
                foreach (Symbol symb in possibleWeightSymbols)
                    totalWeight += symb.SyncHiddenWeight;

                // Cumulative-weight pick: with weights 1, 3 and 6 (total 10), a draw of 2.5 is not
                // below 1, drops to 1.5, is below 3 and selects the second symbol, so each
                // symbol's chance is its weight over the total.
                double randomPick = Rand.NextDouble() * totalWeight;
                int pickedIndex = 0;
                for (int i = 0; i < possibleWeightSymbols.Count; i++)
                {
                    if (randomPick < possibleWeightSymbols[i].SyncHiddenWeight)
                    {
                        // pickedIndex stays 0 if floating-point rounding lets the loop finish
                        // without a hit, so the first symbol is the fallback.
                        pickedIndex = i;
                        break;
                    }
                    randomPick -= possibleWeightSymbols[i].SyncHiddenWeight;
                }

                Symbol replaceWithSymbol = possibleWeightSymbols[pickedIndex];

                // Every SyncHidden cell gets the same symbol, so they all show a matching result.
                foreach (Coordinates coord in coordinates)
                {
                    SyncHiddenSymbolBuff syncBuff = new SyncHiddenSymbolBuff
                    {
                        Active = true,
                        TargetMachine = targetMachine,
                        TargetMachineType = targetMachineType,
                        X = coord.X,
                        Y = coord.Y,
                        StuckSymbol = replaceWithSymbol
                    };

                    buffsAdded.Add(syncBuff);
                    ActiveBuffs.Add(syncBuff);

                    if (OnBuffAdded != null)
                        OnBuffAdded(syncBuff);
                }
            }
            return buffsAdded;
        }

        /// <summary>
        /// The loop reassigns y, so a wild fills all of column x with one melting buff per row from
        /// 0 to rows-1. Rows already holding any StickySymbolBuff are skipped, each new buff starts
        /// with TurnsRemaining and TotalTurns both set to spins, and a non-wild symbol adds
        /// nothing.
        /// </summary>
        public List<Buff> TryAddMeltingStickyWild(int x, int y, Symbol symbol, int spins, string targetMachine, string targetMachineType, int rows)
        {
            List<Buff> buffsAdded = new List<Buff>();

            if (symbol.IsWild())
            {
                for (int i = 0; i < rows; i++)
                {
                    y = i;
                    // The match uses position only and ignores machine and type targets, so a
                    // sticky buff of any subtype at this cell, for any machine, blocks a new one.
                    if (ActiveBuffs.Find(b => b is StickySymbolBuff && (b as StickySymbolBuff).X == x && (b as StickySymbolBuff).Y == y) == null)
                    {
                        MeltingStickySymbolBuff stickyBuff = new MeltingStickySymbolBuff
                        {
                            Active = true,
                            TargetMachine = targetMachine,
                            TargetMachineType = targetMachineType,
                            X = x,
                            Y = y,
                            StuckSymbol = symbol,
                            TurnsRemaining = spins,
                            TotalTurns = spins
                        };

                        buffsAdded.Add(stickyBuff);
                        ActiveBuffs.Add(stickyBuff);

                        if (OnBuffAdded != null)
                            OnBuffAdded(stickyBuff);
                    }
                }
            }

            return buffsAdded;
        }


        /// <summary>
        /// Adds at most one plain sticky buff at (x, y), only when the symbol is wild and no
        /// StickySymbolBuff of any kind holds that cell. The returned list holds that buff, or is
        /// empty otherwise.
        /// </summary>
        public List<Buff> TryAddStickyWild(int x, int y, Symbol symbol, string targetMachine, string targetMachineType)
        {
            List<Buff> buffsAdded = new List<Buff>();

            if (symbol.IsWild())
            {
                if (ActiveBuffs.Find(b => b is StickySymbolBuff && (b as StickySymbolBuff).X == x && (b as StickySymbolBuff).Y == y) == null)
                {
                    StickySymbolBuff stickyBuff = new StickySymbolBuff
                    {
                        Active = true,
                        TargetMachine = targetMachine,
                        TargetMachineType = targetMachineType,
                        X = x,
                        Y = y,
                        StuckSymbol = symbol
                    };

                    buffsAdded.Add(stickyBuff);
                    ActiveBuffs.Add(stickyBuff);

                    if (OnBuffAdded != null)
                        OnBuffAdded(stickyBuff);
                }
            }

            return buffsAdded;
        }

        /// <summary>
        /// Adds a DoubleExpBuff only when none is present, leaves Active false and the targets
        /// null, and raises no event. Because both targets are null, GetValidActiveBuffs returns it
        /// for any machine, so ClearBuffs also removes it.
        /// </summary>
        public void ApplyDoubleExpBuff()
        {
            Buff doubleExpBuff = ActiveBuffs.Find(b => b is DoubleExpBuff);
            if (doubleExpBuff == null)
            {
                ActiveBuffs.Add(new DoubleExpBuff());
            }
        }

        /// <summary>
        /// Removes every DoubleExpBuff without raising OnBuffRemoved.
        /// </summary>
        public void ClearDoubleExpBuff()
        {
            ActiveBuffs.RemoveAll(b => b is DoubleExpBuff);            
        }
    }

    /// <summary>
    /// A null or empty TargetMachine or TargetMachineType means the buff is not limited on that
    /// axis.
    /// </summary>
    public class Buff
    {
        public bool Active { get; set; }
        public string TargetMachine { get; set; }
        public string TargetMachineType { get; set; }
        public bool IsMachineSpecific()
        {
            return !string.IsNullOrEmpty(TargetMachine);
        }
        public bool IsMachineTypeSpecific()
        {
            return !string.IsNullOrEmpty(TargetMachineType);
        }
        public bool DestroyWhenInactive { get; set; }
        public bool Animated { get; set; }
        public Buff()
        {
            Animated = false;
        }
    }

    public class ResourceInflowBuff : Buff
    {
        public string TargetResource { get; set; }
    }

    public class MultiplierBuff : ResourceInflowBuff
    {
        public double ResourceMultiplier { get; set; }
    }

    public class ResultLayoutAdjustmentBuff : Buff
    {

    }

    /// <summary>
    /// Holds a symbol at cell (X, Y), where X is the outer and Y the inner index of the symbol grid
    /// as TryAddSyncHidden reads it.
    /// </summary>
    public class StickySymbolBuff : ResultLayoutAdjustmentBuff
    {
        public Symbol StuckSymbol { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// Sticky buffs created from SyncHidden cells; the type adds no members.
    /// </summary>
    public class SyncHiddenSymbolBuff : StickySymbolBuff
    {

    }

    public class Coordinates
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// TryAddMeltingStickyWild sets both counters to the same spin count.
    /// </summary>
    public class MeltingStickySymbolBuff : StickySymbolBuff
    {
        public int TotalTurns { get; set; }
        public int TurnsRemaining { get; set; }
    }

    public class DoubleExpBuff : Buff
    {
        public DoubleExpBuff()
        {

        }
    }
}
