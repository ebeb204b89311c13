// Stand-ins for the outside services that cannot be had here: the ad service has no ad, and the
// store answers unpaid. Only a test's own call may make an ad ready or approve a purchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool ready;
		static ShowResult result = ShowResult.Failed;

		public static bool IsReady() { return ready; }

		public static void Show(string placementId, ShowOptions options) {
			ShowResult shown = ready ? result : ShowResult.Failed;
			options.resultCallback?.Invoke(shown);
		}

		// For tests only.
		public static void SetTestAd(bool isReady, ShowResult outcome) {
			ready = isReady;
			result = outcome;
		}
	}
}

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IExtensionProvider { }

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ProductDefinition {
		public string id { get; internal set; }
	}

	public class Product {
		public ProductDefinition definition { get; internal set; }
	}

	public class ProductCollection {
		internal readonly List<Product> all = new List<Product>();

		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder {
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			products.all.Add(new Product { definition = new ProductDefinition { id = id } });
			return this;
		}
	}

	public static class UnityPurchasing {
		static bool approves;

		/// <summary>
		/// Unity IAP initializes asynchronously and passes a real extension provider; this stub
		/// calls OnInitialized at once, with null for the extensions.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			listener.OnInitialized(new Store(listener, builder.products), null);
		}

		// For tests only: the billing service is not here, so nothing else is paid.
		public static void ApprovePurchasesForTest(bool approve) { approves = approve; }

		class Store : IStoreController, IExtensionProvider {
			readonly IStoreListener listener;

			public Store(IStoreListener listener, ProductCollection products) {
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; }

			/// <summary>
			/// The value that ProcessPurchase returns is ignored here, so a Pending answer is
			/// dropped, whereas Unity IAP keeps such a purchase open until it is confirmed.
			/// </summary>
			public void InitiatePurchase(Product product) {
				if (approves)
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				else
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}
