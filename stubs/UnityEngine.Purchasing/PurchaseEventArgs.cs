// Stand-in for UnityEngine.Purchasing.PurchaseEventArgs, PurchaseProcessingResult and PurchaseFailureReason (Unity IAP):
// what the store says about a purchase.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }
}
