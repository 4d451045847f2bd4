/*
 * Names an ad throttle and builds its storage key by prefixing "AdThrottle_" to Name.
 */
namespace Engine {
    public class AdThrottle {
        public string Name { get; set; }
        public int ThrottleTime { get; set; }

        public string GetThrottleDateKey() {
            return "AdThrottle_" + Name;
        }
    }
}
