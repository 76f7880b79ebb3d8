using System;

namespace Belravio {
	/// <summary>
	/// An analytics back end; AnalyticsManager sends every call to each of its modules.
	/// </summary>
	public interface AnalyticsModule : ManagerModule {
		void LogEvent(string name);
		void LogEvent(string name, params AnalyticsParameter[] parameters);
		void LogScreen(string screen);
		void LogError(string name, string error);
		void LogError(string name, Exception exception);
		void SetUserProperty(string name, string property);
		void SetUserId(string userId);
	}
}
