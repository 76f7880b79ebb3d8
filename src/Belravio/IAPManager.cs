/*
 * IAPManager passes purchase, restore, metadata and listener requests to its single module.
 * IAPListener holds three events, and its Invoke methods do nothing when no handler is subscribed.
 * IAPMetadata is a plain data holder that the module fills in.
 */
using UnityEngine;
using System;
using Belravio;

namespace Belravio {
	public class IAPMetadata {
		public decimal LocalizedPrice;
		public string LocalizedPriceString;
		public string LocalizedTitle;
		public string LocalizedDescription;
		public string CurrencyCode;
	}
	
	public class IAPListener {
		public event Action OnInitialized;
		public event Action<string> OnFailedToInitialize;
		public event Action<IAPProduct, IAPResult> OnPurchased;

		public void InvokeInitialized() {
			if (OnInitialized == null) {
				return;
			}
			OnInitialized();
		}

		public void InvokeFailedToInitialize(string error) {
			if (OnFailedToInitialize == null) {
				return;
			}
			OnFailedToInitialize(error);
		}

		public void InvokePurchased(IAPProduct product, IAPResult result) {
			if (OnPurchased == null) {
				return;
			}
			OnPurchased(product, result);
		}
	}
	
	public class IAPManager : ModuleManagerBase<IAPManager, IAPModule> {
		public void Purchase(IAPProduct product, Action<IAPProduct, IAPResult> callback = null) {
			Module.Purchase(product, callback);
		}

		public void Restore(Action<bool> callback = null) {
			Module.Restore(callback);
		}
		
		public IAPMetadata GetMetadata(IAPProduct product) {
			return Module.GetMetadata(product);
		}
		
		public void Debug_ConsumeAllProducts() {
			Module.Debug_ConsumeAllProducts();
		}

		/// <summary>
		/// Fetched from the module on each access, so whether repeated accesses share handlers
		/// depends on the module.
		/// </summary>
		public IAPListener Listener {
			get {
				return Module.GetListener();
			}
		}
	}
}
