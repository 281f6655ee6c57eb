// Stand-in for Unity IAP (UnityEngine.Purchasing): a store Product with the metadata that the store
// (here the host) gives it.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata(string title, string description, string priceString)
        {
            localizedTitle = title;
            localizedDescription = description;
            localizedPriceString = priceString;
        }

        public string localizedTitle { get; }

        public string localizedDescription { get; }

        public string localizedPriceString { get; }
    }

    public class Product
    {
        public Product(ProductMetadata metadata)
        {
            this.metadata = metadata;
        }

        public ProductMetadata metadata { get; }
    }
}
