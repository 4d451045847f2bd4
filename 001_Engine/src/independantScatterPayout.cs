/*
 * Reports whether a symbol's name equals this payout's own symbol name.
 */
namespace Engine {
	public class IndependantScatterPayout : Payout {
		public bool ScatterMatch (Symbol symbol) {
			if(symbol.Name == Symbol.Name){
				return true;
			}
			else
				return false;
		}
	}
}
