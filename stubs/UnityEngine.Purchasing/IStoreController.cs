// Stand-in for UnityEngine.Purchasing.IStoreController (Unity IAP): the store's product list and its purchase call.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
}
