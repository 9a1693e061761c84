// Stand-in for the app store behind Unity IAP (Google Play billing): it lists the products it was started with and
// answers every purchase UNPAID (the purchase fails with PaymentDeclined), so nothing is ever bought for real.
// The answer comes from the static field answerPaid, which defaults to false. It is internal and visible only to the
// test assembly (Game.Tests): no game code, setting, command or start can reach it; only a test sets it, to drive the
// game's crediting of a paid pack.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine.Purchasing
{
    internal class StandInStore : IStoreController
    {
        internal static bool answerPaid = false;

        readonly IStoreListener listener;
        readonly ProductCollection productList;

        internal StandInStore(IStoreListener listener, List<string> productIds)
        {
            this.listener = listener;
            List<Product> all = new List<Product>();
            foreach (string id in productIds) all.Add(new Product(id));
            productList = new ProductCollection(all);
        }

        public ProductCollection products { get { return productList; } }

        public void InitiatePurchase(Product product)
        {
            if (answerPaid)
            {
                Debug.Log("Purchasing: " + product.definition.id + " paid");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                Debug.Log("Purchasing: " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
