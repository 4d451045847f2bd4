namespace Engine {
	public class Payline {
		public MachineMask Mask { get; set; }
		/// <summary>
		/// Builds an all-false mask, one column per reel, each column holding rows entries.
		/// </summary>
		public Payline(int columns, int rows) {
			Mask = new MachineMask();
			for (int x = 0; x < columns; x++) {
				ReelMask column = new ReelMask();
				for (int y = 0; y < rows; y++) {
					column.Add(false);
				}
				Mask.Add(column);
			}
		}
		// Takes the mask and returns a set of symbols off these coords in the symbol grid.
		public PaylineSymbols GetMaskedLine(MachineSymbols layout) {
			PaylineSymbols newSymbols = new PaylineSymbols { Payline = this };
			for (int x = 0; x < Mask.Count; x++) {
				for (int y = 0; y < Mask[x].Count; y++) {
					if (Mask[x][y]) {
						newSymbols.Add(new SymbolWithPosition() { Symbol = layout[x][y], x = x, y = y });
						// Only the first set row in a column is taken; later set rows are ignored.
						break;
					}
				}
			}
			return newSymbols;
		}
	}
}
