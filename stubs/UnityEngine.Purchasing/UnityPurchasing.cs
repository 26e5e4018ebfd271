// Stand-in for Unity IAP's entry points (UnityPurchasing, ConfigurationBuilder,
// StandardPurchasingModule) and its store. The store is unpaid: it owns nothing unless a test
// calls UnityPurchasing.GrantForTest, and every purchase fails (PaymentDeclined). Answers come on
// the next frame, as the store answers after the call returns.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(definitions); } }

		/// <summary>Adds a product; adding an id again replaces it.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}

		internal ProductDefinition[] definitionsArray { get { return definitions.ToArray(); } }
	}

	public static class UnityPurchasing
	{
		static readonly HashSet<string> owned = new HashSet<string>();

		/// <summary>On the next frame: OnInitialized with a store of the builder's products, or
		/// OnInitializeFailed(NoProductsAvailable) when it has none.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			ProductDefinition[] definitions = builder.definitionsArray;
			ServiceFrames.Later(1, () =>
			{
				if (definitions.Length == 0)
				{
					Debug.Log("UnityPurchasing: no products available");
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				Store store = new Store(listener, definitions);
				Debug.Log("UnityPurchasing: initialized with " + string.Join(", ", definitions.Select(d => d.id)));
				listener.OnInitialized(store, store);
			});
		}

		/// <summary>Test hook, never called by the game: the store owns the product from now on
		/// (hasReceipt true; restored by RestoreTransactions).</summary>
		public static void GrantForTest(string productId)
		{
			owned.Add(productId);
		}

		/// <summary>Test hook: the store owns nothing again.</summary>
		public static void RevokeAllForTest()
		{
			owned.Clear();
		}

		internal static bool IsOwned(string productId) { return owned.Contains(productId); }

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;

			internal Store(IStoreListener listener, ProductDefinition[] definitions)
			{
				this.listener = listener;
				products = new ProductCollection(definitions.Select(d => new Product(d, true)).ToArray());
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				InitiatePurchase(product ?? new Product(new ProductDefinition(productId, ProductType.Consumable), false));
			}

			/// <summary>Always fails on the next frame: the store is unpaid.</summary>
			public void InitiatePurchase(Product product)
			{
				if (product == null)
					return;
				PurchaseFailureReason reason = product.availableToPurchase ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable;
				Debug.Log("UnityPurchasing: purchase of " + product.definition.id + " failed: " + reason);
				ServiceFrames.Later(1, () => listener.OnPurchaseFailed(product, reason));
			}

			public void ConfirmPendingPurchase(Product product) { }

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T extension ? extension : default(T);
			}

			/// <summary>On the next frame: ProcessPurchase for each owned non-consumable or
			/// subscription (consumables are not restored), then callback(true).</summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				ServiceFrames.Later(1, () =>
				{
					foreach (Product product in products.all)
						if (product.hasReceipt && product.definition.type != ProductType.Consumable)
						{
							Debug.Log("UnityPurchasing: restoring " + product.definition.id);
							listener.ProcessPurchase(new PurchaseEventArgs(product));
						}
					if (callback != null)
						callback(true);
				});
			}
		}
	}
}
