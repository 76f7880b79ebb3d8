/*
 * Connects the app's purchase interface to Unity IAP. OnInitialize reads the product IDs and an
 * optional callback class name from AppConfig and starts the store. OnInitialized then stores the
 * controller and extensions that Purchase, Restore and GetMetadata need. The store answers each
 * purchase through ProcessPurchase or OnPurchaseFailed, and both go through
 * invokePurchasedListener, which tells the one-shot caller callback and then the shared listener.
 * A receipt must pass validation before the configured callback grants the item, and the
 * callback's answer decides whether the transaction is completed or left pending.
 */
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Belravio
{
    public class UnityIAPModule : IAPModule, IStoreListener
    {
        /// <summary>
        /// Created by reflection from the configured class name. It stays null if no name is set or
        /// if the created object is not a UnityIAPCallback, and then every validated purchase is
        /// treated as failed.
        /// </summary>
        UnityIAPCallback callback;
        IStoreController controller;
        IExtensionProvider extensions;

        /// <summary>
        /// Holds only the latest caller's callback. A second Purchase replaces it, and it is
        /// cleared after one call.
        /// </summary>
        System.Action<IAPProduct, IAPResult> onPurchasedCallback;

        IAPListener Listener = new IAPListener();

        public UnityIAPModule()
        {
        }

        public void Purchase(IAPProduct product, System.Action<IAPProduct, IAPResult> callback = null)
        {
            // The controller stays null until OnInitialized runs, so the caller gets Failed at
            // once instead of waiting for the store.
            if ((controller == null)) {
                callback?.Invoke(product, IAPResult.Failed);
                return;
            }

            onPurchasedCallback = callback;

            // ProcessPurchase and OnPurchaseFailed turn store IDs back into products with the same
            // converter.
            string productId = IAPProductIdConverter.ToProductIdString(product);
            controller.InitiatePurchase(productId);
        }

        public void Restore(System.Action<bool> callback = null)
        {
            // The boolean from the Apple restore call is passed to the caller unchanged.
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool res) => {
                callback?.Invoke(res);
            });
        }

        public IAPMetadata GetMetadata(IAPProduct product)
        {
            // Returns null until the store is initialized, so callers must handle a missing price.
            if ((controller == null))
            {
                return null;
            }

            string productId = IAPProductIdConverter.ToProductIdString(product);
            ProductMetadata orgMetadata = controller.products.WithID(productId).metadata;

            IAPMetadata res = new IAPMetadata()
            {
                LocalizedPrice = orgMetadata.localizedPrice,
                LocalizedPriceString = orgMetadata.localizedPriceString,
                LocalizedTitle = orgMetadata.localizedTitle,
                LocalizedDescription = orgMetadata.localizedDescription,
                CurrencyCode = orgMetadata.isoCurrencyCode,
            };

            return res;
        }

        public IAPListener GetListener()
        {
            return this.Listener;
        }

        // Manager
        public void OnInitialize()
        {
            // The name is resolved with Type.GetType. A type that resolves but is not a
            // UnityIAPCallback is ignored.
            if (!string.IsNullOrEmpty(AppConfig.Instance.UnityIAP.CallbackClassName)) {
                var obj = System.Activator.CreateInstance(System.Type.GetType(AppConfig.Instance.UnityIAP.CallbackClassName));
                if (obj is UnityIAPCallback) {
                    callback = (UnityIAPCallback)obj;
                }
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Each product is registered with its mapped type. A type missing from productTypeDict
            // throws here, before the store is started.
            foreach (var product in AppConfig.Instance.UnityIAP.Products) {
                var productType = toUnityIapProductType(product.ProductType);
                builder.AddProduct(product.ProductId, productType);
            }
            // Initialization finishes later, when the store calls OnInitialized or
            // OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        public void OnQuit()
        {
        }

        // IStoreListener
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
            // After this, Purchase and GetMetadata use the store instead of failing or returning
            // null.
            this.controller = controller;
            this.extensions = extensions;
            this.Listener.InvokeInitialized();
        }
        public void OnInitializeFailed(InitializationFailureReason error) {
            this.Listener.InvokeFailedToInitialize(error.ToString());
        }

        /// <summary>
        /// The store calls this for each purchase it wants finished. Complete closes the
        /// transaction, and Pending makes the store keep it.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
            var product = IAPProductIdConverter.ToIAPProduct(e.purchasedProduct.definition.id);

            // レシート検証
            if (!validationReceipt(e)) {
                // A receipt that fails validation is still completed, so the store does not keep
                // it, and the buyer hears Failed.
                invokePurchasedListener(product, IAPResult.Failed);
                return PurchaseProcessingResult.Complete;
            }

            // 購入処理
            bool result = false;
            if (callback != null) {
                result = callback.OnPurchasedProcess(product, e);
            }

            // 消費処理終了
            var iapResult = result ? IAPResult.Success : IAPResult.Failed;
            invokePurchasedListener(product, iapResult);

            // Example: the receipt is valid but the callback returns false. The buyer is told
            // Failed, and the transaction stays Pending with the store.
            return result ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.Log("IAP Purchase failed : " + p);
            Debug.Log("Transaction ID : " + i.transactionID);

            var product = IAPProductIdConverter.ToIAPProduct(i.definition.id);
            // Only a user cancellation becomes Canceled; every other reason is reported as Failed.
            var result = (p == PurchaseFailureReason.UserCancelled) ? IAPResult.Canceled : IAPResult.Failed;
            invokePurchasedListener(product, result);
        }

        /// <summary>
        /// The per-call callback fires once and is cleared. Later store events reach only the
        /// shared listener until Purchase sets a new one.
        /// </summary>
        void invokePurchasedListener(IAPProduct product, IAPResult result)
        {
            if (onPurchasedCallback != null)
            {
                onPurchasedCallback(product, result);
                onPurchasedCallback = null;
            }
            Listener.InvokePurchased(product, result);
        }

        bool validationReceipt(PurchaseEventArgs e)
        {
            // レシートの検証結果
            // テストで検証に失敗したときでも、とりあえず必要なときは結果を上書きするなどしても良い。
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            try {
                // Only an IAPSecurityException marks the receipt invalid. Any other exception
                // propagates out of ProcessPurchase.
                IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);

                return true;
            } catch (IAPSecurityException) {
            }

            return false;
        }

        /// <summary>
        /// Only consumable and non-consumable types have an entry.
        /// </summary>
        static Dictionary<IAPProductType, ProductType> productTypeDict = new Dictionary<IAPProductType, ProductType>()
        {
            {IAPProductType.Consumable, ProductType.Consumable},
            {IAPProductType.NonConsumable, ProductType.NonConsumable},
        };
        static ProductType toUnityIapProductType(IAPProductType productType)
        {
            return productTypeDict[productType];
        }

        // DEBUG_ONLY
        // Androidでのコンシューマーアイテムの消費状態テスト用
        // Google Play上で消費アイテムが所持割れしている場合において有効です。 
        public void Debug_ConsumeAllProducts()
        {
            // Configuration Builderの作成
            // このオブジェクトには2つの要素が存在します。
            // - IPurchasingModule
            // - Products
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Starts the store again with no products and a separate listener. Its results never
            // reach Listener or the purchase callbacks.
            UnityPurchasing.Initialize(new DebugStoreListener(), builder);
        }

        // 購入処理のリスナー。ストアの初期化用なので、処理は空のまま放置します。
        private class DebugStoreListener : IStoreListener
        {
            public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
            {
            }

            public void OnInitializeFailed(InitializationFailureReason error)
            {
            }

            public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
            {
            }

            /// <summary>
            /// Completes any transaction the store hands to this listener.
            /// </summary>
            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
            {
                return PurchaseProcessingResult.Complete;
            }
        }
    }
}
