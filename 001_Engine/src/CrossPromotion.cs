/*
 * Plain data record for one cross-promotion entry: identifiers, image and link URLs, and integer
 * click, priority and time limits.
 */
using UnityEngine;

namespace Engine {
    public class CrossPromotion {
        public string ID { get; set; }
        public string Placement { get; set; }
        public string ImageURL { get; set; }
        public string LinkURL { get; set; }
        public int ClickLimit { get; set; }
        public int Priority { get; set; }
        public int TimeLimit { get; set; }
    }
}
