// Stand-in for Unity IAP's products (UnityEngine.Purchasing): Product, ProductDefinition,
// ProductCollection, PurchaseEventArgs. A product has a receipt only once the store owns it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	/// <summary>
	/// This stub's Product holds only its definition and availability; Unity's Product also carries
	/// metadata, a receipt string and a transaction id.
	/// </summary>
	public class Product
	{
		internal Product(ProductDefinition definition, bool availableToPurchase)
		{
			this.definition = definition;
			this.availableToPurchase = availableToPurchase;
		}

		public ProductDefinition definition { get; private set; }
		public bool availableToPurchase { get; private set; }

		/// <summary>True once the store owns the product (only a test's UnityPurchasing.GrantForTest does that).</summary>
		public bool hasReceipt { get { return UnityPurchasing.IsOwned(definition.id); } }
	}

	public class ProductCollection
	{
		readonly Product[] products;

		internal ProductCollection(Product[] products) { this.products = products; }

		public Product[] all { get { return products; } }
		public HashSet<Product> set { get { return new HashSet<Product>(products); } }

		public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; private set; }
	}
}
