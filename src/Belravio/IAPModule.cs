using System;
using UnityEngine.Purchasing;

namespace Belravio {
	/// <summary>
	/// None stands for a store product id that maps to no product.
	/// </summary>
	public enum IAPProduct {
		None,
		remove_ads,
	}

	public enum IAPProductType {
		Consumable,
		NonConsumable,
	}

	public enum IAPResult {
		Success,
		Failed,
		Canceled,
	}

	/// <summary>
	/// A store back end for IAPManager.
	/// </summary>
	public interface IAPModule : ManagerModule {
		void Purchase(IAPProduct product, Action<IAPProduct, IAPResult> callback = null);
		void Restore(Action<bool> callback = null);
		void Debug_ConsumeAllProducts();
		IAPMetadata GetMetadata(IAPProduct product);
		IAPListener GetListener();
	}

	/// <summary>
	/// Grants a validated purchase. UnityIAPModule creates it from AppConfig's CallbackClassName;
	/// returning false leaves the transaction pending.
	/// </summary>
	public interface UnityIAPCallback {
		bool OnPurchasedProcess(IAPProduct product, PurchaseEventArgs e);
	}
}
