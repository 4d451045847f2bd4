/*
 * Holds one ad placement's settings as plain settable properties with no logic of its own;
 * Networks stays null until something assigns it.
 */
using System.Collections.Generic;

namespace Engine {
    public class AdPlacement {
        public string Name { get; set; }
        public bool ShowToPayers { get; set; }
        public bool UseNetworkThrottle { get; set; }
        public bool IsActive { get; set; }
        public bool IsSale { get; set; }
        public string SaleCheck { get; set; }
        public List<string> Networks { get; set; }
        public string Group { get; set; }
    }
}
