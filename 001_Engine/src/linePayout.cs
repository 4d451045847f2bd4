/*
 * Matches a payline against this payout exactly Count symbols long, treating wild symbols as
 * matches.
 */
namespace Engine {
	public class LinePayout : Payout {
		public bool LineMatches(PaylineSymbols candidate) {
			for (int n = 0; n < Count; n++) {
				if (!SymbolMatch(candidate[n].Symbol, n)) {
					return false;
				}
			}
			// With Count 3 on a five-symbol line, position 3 must not match, or this payout is
			// rejected.
			if (Count < candidate.Count) {
				if (SymbolMatch(candidate[Count].Symbol, Count)) {
					return false;
				}
			}
			return true;
		}

		public bool SymbolMatch(Symbol candidate, int reel) {
			return candidate.Name == Symbol.Name || candidate.IsWild();
		}
	}
}
