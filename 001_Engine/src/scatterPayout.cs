/*
 * Counts reels containing this payout's symbol and matches only when that count equals Count
 * exactly.
 */
namespace Engine {
	public class ScatterPayout : Payout {
		public bool ScatterMatches(MachineSymbols symbols) {
			int Matches = 0;
			foreach (ReelSymbols group in symbols) {
				Symbol foundSymbol = group.Find(s => s.Name == Symbol.Name);
				if (foundSymbol != null) {
					Matches++;
				}
			}
			return Matches == Count;
		}
	}
}
