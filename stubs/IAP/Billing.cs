// Test-facing part of the billing stand-in (IAP). TESTS ONLY: nothing in the game, the host or the settings may call
// ApproveNextPurchase; without it the stand-in answers unpaid.
using System.Collections.Generic;

namespace StandIns
{
    public static class Billing
    {
        private static bool approveNext;

        /// <summary>Products bought and not yet consumed.</summary>
        internal static readonly List<string> Owned = new List<string>();

        /// <summary>TESTS ONLY: the next IAP.purchaseProduct call succeeds (once).</summary>
        public static void ApproveNextPurchase()
        {
            approveNext = true;
        }

        internal static bool TakeApproval()
        {
            bool approved = approveNext;
            approveNext = false;
            return approved;
        }
    }
}
