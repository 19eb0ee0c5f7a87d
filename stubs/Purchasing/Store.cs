// Stand-in for Unity IAP's store: initialises with the configured products; every purchase fails (declined) unless a test allows the next one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored here, while in Unity IAP they choose the store that the
            // builder configures.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Calls listener.OnInitialized with the builder's products on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.definitions)
            {
                products.Add(new Product(definition, new ProductMetadata(string.Empty)));
            }
            StandInStore store = new StandInStore(listener, new ProductCollection(products));
            StandInStore.NextFrame(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>
    /// The store behind UnityPurchasing. A purchase answers on the next frame: OnPurchaseFailed
    /// with PaymentDeclined, or, once after SucceedNextPurchase, ProcessPurchase with a receipt.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        static bool succeedNext;

        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        /// <summary>Lets the next purchase (only that one) succeed. For tests.</summary>
        public static void SucceedNextPurchase()
        {
            succeedNext = true;
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId));
        }

        public void InitiatePurchase(Product product)
        {
            bool paid = succeedNext;
            succeedNext = false;
            if (product == null)
            {
                NextFrame(() => listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (paid)
            {
                string transactionId = Guid.NewGuid().ToString("N");
                NextFrame(() =>
                {
                    product.transactionID = transactionId;
                    product.receipt = MiniJSON.Json.Serialize(new Dictionary<string, object>
                    {
                        { "Store", "StandInStore" },
                        { "TransactionID", transactionId },
                        { "Payload", string.Empty }
                    });
                    // The PurchaseProcessingResult is dropped, so a Pending answer is handled like
                    // Complete. Unity IAP instead keeps a pending purchase and delivers it again
                    // until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
                return;
            }
            NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        /// <summary>Runs the action at the end of the frame after the current one.</summary>
        internal static void NextFrame(Action action)
        {
            int frameEnds = 0;
            Action handler = null;
            handler = () =>
            {
                frameEnds++;
                if (frameEnds == 2)
                {
                    EngineLoop.FrameEnd -= handler;
                    action();
                }
            };
            EngineLoop.FrameEnd += handler;
        }
    }
}
