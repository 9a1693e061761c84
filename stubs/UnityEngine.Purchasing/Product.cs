// Stand-in for UnityEngine.Purchasing.Product (Unity IAP): a product the store lists. The stand-in store has no price
// list, so its metadata is blank (price 0, no currency code, no description).
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }

        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata();
            availableToPurchase = true;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public string localizedDescription { get; private set; }

        internal ProductMetadata()
        {
            localizedPrice = 0m;
            isoCurrencyCode = string.Empty;
            localizedDescription = string.Empty;
        }
    }
}
