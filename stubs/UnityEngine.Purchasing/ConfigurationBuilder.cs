// Stand-in for UnityEngine.Purchasing.ConfigurationBuilder (Unity IAP): gathers the product ids the store is to sell.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        public static ConfigurationBuilder Instance()
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id)
        {
            if (!productIds.Contains(id)) productIds.Add(id);
            return this;
        }
    }
}
