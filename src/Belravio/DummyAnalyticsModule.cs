/*
 * An AnalyticsModule that ignores every logging, user property, user id and lifecycle call, so
 * AnalyticsManager can run with no real backend.
 */
using UnityEngine;
using System;
using Belravio;

namespace Belravio {
	public class DummyAnalyticsModule : AnalyticsModule {
		public void LogEvent(string name) {
		}
		
		public void LogEvent(string name, params AnalyticsParameter[] parameters) {
		}
		
		public void LogScreen(string screen) {
		}
		
		public void LogError(string name, string error) {
		}
		
		public void LogError(string name, Exception exception) {
		}
		
		public void SetUserProperty(string name, string property) {
		}
		
		public void SetUserId(string userId) {
		}

		// Interface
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
