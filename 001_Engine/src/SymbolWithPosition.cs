/*
 * Pairs a Symbol with integer x and y coordinates; SlotMachine reads its Symbol when taking a
 * payline's largest multiplier.
 */
using System;
using UnityEngine;

namespace Engine {
    public class SymbolWithPosition {
        private Symbol _Symbol;
        private Int32 _x;
        private Int32 _y;

        public Symbol Symbol { get => _Symbol; set => _Symbol = value; }
        public Int32 x { get => _x; set => _x = value; }
        public Int32 y { get => _y; set => _y = value; }

    }
}
