// Stands in for Unity IAP (UnityEngine.Purchasing) and the app stores: products initialise, every purchase fails as unpaid.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined,
		ProductUnavailable
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RegisterPurchaseDeferredListener(System.Action<Product> callback);
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	// Store-specific ids of one product, by store name.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

		public void Add(string id, string store)
		{
			idsByStore[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return idsByStore.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	// With no store there are no store prices: the price string is empty and the price 0.
	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }

		public ProductMetadata(string localizedPriceString, string isoCurrencyCode, decimal localizedPrice)
		{
			this.localizedPriceString = localizedPriceString;
			this.isoCurrencyCode = isoCurrencyCode;
			this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string receipt { get; private set; }
		public string transactionID { get; private set; }

		public Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null, string transactionID = null)
		{
			this.definition = definition;
			this.metadata = metadata;
			this.receipt = receipt;
			this.transactionID = transactionID;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> products;

		internal ProductCollection(List<Product> products)
		{
			this.products = products;
		}

		public Product WithID(string id)
		{
			return products.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public static class UnityPurchasing
	{
		// The configured products are available at once; the listener hears of it before this returns.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = builder.definitions.ConvertAll(d => new Product(d, new ProductMetadata(string.Empty, string.Empty, 0m)));
			Store store = new Store(listener, new ProductCollection(products));
			listener.OnInitialized(store, store);
		}

		// The store: no payment is ever made, so each purchase ends in OnPurchaseFailed.
		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;

			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				if (product == null)
				{
					listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata(string.Empty, string.Empty, 0m)), PurchaseFailureReason.ProductUnavailable);
					return;
				}
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>()
			{
				return this is T extension ? extension : default(T);
			}

			// No purchase is ever deferred, so the listener is never called.
			public void RegisterPurchaseDeferredListener(System.Action<Product> callback)
			{
			}
		}
	}
}
