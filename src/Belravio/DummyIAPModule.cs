/*
 * An IAPModule whose purchase, restore and debug calls do nothing and never invoke their
 * callbacks.
 */
using UnityEngine;
using System;
using Belravio;

namespace Belravio {
	public class DummyIAPModule : IAPModule {
		public void Purchase(IAPProduct product, Action<IAPProduct, IAPResult> callback = null) {
		}

		public void Restore(Action<bool> callback = null) {
		}

		public void Debug_ConsumeAllProducts() {
		}
		
		public IAPMetadata GetMetadata(IAPProduct product) {
			return new IAPMetadata();
		}

		/// <summary>
		/// Returns a new listener on every call, so handlers added through one IAPManager.Listener
		/// access are not on the next one.
		/// </summary>
		public IAPListener GetListener() {
			return new IAPListener();
		}
		
		// Interfaces
		public void OnInitialize() {
			// none
		}
		
		public void OnPause() {
			// none
		}
		
		public void OnResume() {
			// none
		}
		
		public void OnQuit() {
			// none
		}
	}
}
