// Stand-in for UnityEngine.Purchasing.UnityPurchasing (Unity IAP): starts the store (StandInStore) with the products
// of the builder and hands it to the listener.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.productIds);
            Debug.Log("Purchasing: store ready with " + builder.productIds.Count + " products");
            listener.OnInitialized(store);
        }
    }
}
