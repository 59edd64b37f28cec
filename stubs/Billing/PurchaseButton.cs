// Stands in for the store's in-app purchase button (Unity IAP's IAPButton): the store always answers
// unpaid, so a purchase fails.
using UnityEngine;
using UnityEngine.Events;

namespace Billing
{
    /// <summary>
    /// Buys productId when Purchase is called and reports the store's answer through the events.
    /// </summary>
    public class PurchaseButton : MonoBehaviour
    {
        public string productId;

        public UnityEvent onPurchaseComplete = new UnityEvent();

        public UnityEvent onPurchaseFailed = new UnityEvent();

        /// <summary>
        /// What the buy button calls. Fails, as the store answers unpaid.
        /// </summary>
        public void Purchase()
        {
            if (BillingStore.IsPaid)
            {
                Debug.Log("[Billing] purchase complete: " + productId);
                onPurchaseComplete.Invoke();
            }
            else
            {
                Debug.Log("[Billing] purchase failed (unpaid): " + productId);
                onPurchaseFailed.Invoke();
            }
        }
    }
}
