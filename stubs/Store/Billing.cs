// Stand-in for the app stores' billing: it answers unpaid (purchases fail, nothing owned, no prices) unless a test says otherwise.
using System.Collections.Generic;
using UnityEngine;

namespace Store
{
    public static class Billing
    {
        private static readonly HashSet<string> approved = new HashSet<string>();
        private static readonly HashSet<string> owned = new HashSet<string>();

        public static bool Purchase(string productId)
        {
            bool success = approved.Remove(productId);
            if (success)
            {
                owned.Add(productId);
            }
            Debug.Log("Billing.Purchase " + productId + (success ? ": purchased" : ": failed (no store here)"));
            return success;
        }

        public static bool IsOwned(string productId)
        {
            return owned.Contains(productId);
        }

        public static string GetPrice(string productId)
        {
            return string.Empty;
        }

        public static void ApproveNextPurchase(string productId)
        {
            approved.Add(productId);
        }

        public static void SetOwned(string productId, bool isOwned = true)
        {
            if (isOwned)
            {
                owned.Add(productId);
            }
            else
            {
                owned.Remove(productId);
            }
        }

        public static void Reset()
        {
            approved.Clear();
            owned.Clear();
        }
    }
}
