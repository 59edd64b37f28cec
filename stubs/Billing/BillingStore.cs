// Stands in for the app store's payment answer to in-app purchases.
namespace Billing
{
    /// <summary>
    /// The store's answer: always unpaid.
    /// </summary>
    public static class BillingStore
    {
        public static bool IsPaid => false;
    }
}
