/*
 * Sends every logging call to each registered analytics module, in the order the modules were
 * added. AnalyticsParameter stores a name, a boxed value and a tag naming the value's type, so
 * modules can cast the value back.
 */
using UnityEngine;
using System;

namespace Belravio {
	public class AnalyticsParameter {
		public string Name;
		public object Value;
		public ValueType Type;
		
		/// <summary>
		/// The overload is chosen at compile time from the argument type. ("score", 10) gives Int
		/// and 10L gives Long. A float has no exact match and converts to double, so it gives
		/// Double.
		/// </summary>
		public AnalyticsParameter(string name, int value) {
			this.Name = name;
			this.Value = value;
			Type = ValueType.Int;
		}
		
		public AnalyticsParameter(string name, long value) {
			this.Name = name;
			this.Value = value;
			Type = ValueType.Long;
		}
		
		public AnalyticsParameter(string name, double value) {
			this.Name = name;
			this.Value = value;
			Type = ValueType.Double;
		}
		
		public AnalyticsParameter(string name, string value) {
			this.Name = name;
			this.Value = value;
			Type = ValueType.String;
		}
		
		public enum ValueType {
			Int,
			Long,
			Double,
			String
		}
	}
	
	public class AnalyticsManager : MultiModuleManagerBase<AnalyticsManager, AnalyticsModule> {
		// Log event
		public void LogEvent(string name) {
			Modules.ForEach(m => m.LogEvent(name));
		}
		
		public void LogEvent(string name, params AnalyticsParameter[] parameters) {
			Modules.ForEach(m => m.LogEvent(name, parameters));
		}
		
		// Log Scrren
		public void LogScreen(string screen) {
			Modules.ForEach(m => m.LogScreen(screen));
		}
		
		// Log error
		public void LogError(string name, string error) {
			Modules.ForEach(m => m.LogError(name, error));
		}
		
		public void LogError(string name, Exception exception) {
			Modules.ForEach(m => m.LogError(name, exception));
		}
		
		// User properties
		public void SetUserProperty(string name, string property) {
			Modules.ForEach(m => m.SetUserProperty(name, property));
		}
		
		// User id
		public void SetUserId(string userId) {
			Modules.ForEach(m => m.SetUserId(userId));
		}
	}
}
