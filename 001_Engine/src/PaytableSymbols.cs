/*
 * Defines list-based container types: symbols per reel, positioned symbols along a payline, a
 * machine's reels, and per-reel and per-machine boolean masks.
 */
using System.Collections.Generic;

namespace Engine
{
    public class ReelSymbols : List<Symbol>
    {
    }

    public class PaylineSymbols : List<SymbolWithPosition>
    {
        public Payline Payline { get; set; }
    }

    public class MachineSymbols : List<ReelSymbols>
    {

    }

    public class ReelMask : List<bool>
    {
    }

    public class MachineMask : List<ReelMask>
    {

    }
}
