// Stands in for the app store's payment answer to in-app purchases.
namespace Billing
{
    /// <summary>
    /// The store's answer: unpaid, unless a test says otherwise.
    /// </summary>
    public static class BillingStore
    {
        public static bool IsPaid { get; private set; }

        /// <summary>
        /// For tests only: nothing in the start or the game calls it.
        /// </summary>
        public static void SetPaidForTest(bool paid)
        {
            IsPaid = paid;
        }
    }
}
