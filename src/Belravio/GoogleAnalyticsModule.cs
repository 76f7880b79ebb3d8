/*
 * Forwards each AnalyticsModule call to one Google Analytics Tracker that OnInitialize builds, so
 * OnInitialize has to run before any logging or user call. The pause, resume and quit hooks do
 * nothing.
 */
using System;
using GoogleAnalytics;

namespace Belravio {
	/// <summary>
	/// Sends analytics to Google Analytics under the Android tracking code. An event's "action",
	/// "label" and "value" parameters become the hit's action, label and value; its name becomes
	/// the category.
	/// </summary>
	public class GoogleAnalyticsModule : AnalyticsModule {
		Tracker tracker;

		public void OnInitialize() {
			tracker = new Tracker(AppConfig.Instance.GoogleAnalytics.Android.TrackingCode);
		}

		public void OnPause() {
		}

		public void OnResume() {
		}

		public void OnQuit() {
		}

		public void LogEvent(string name) {
			tracker.SendEvent(name, string.Empty, string.Empty, 0);
		}

		public void LogEvent(string name, params AnalyticsParameter[] parameters) {
			string action = string.Empty;
			string label = string.Empty;
			long value = 0;
			// Unknown names are ignored, and a repeated name keeps its last value. A "value" of
			// String type is skipped, which leaves value at 0. For example, action "tap" and value
			// 3 send (name, "tap", "", 3).
			foreach (AnalyticsParameter parameter in parameters) {
				if (parameter.Name == "action") {
					action = parameter.Value.ToString();
				} else if (parameter.Name == "label") {
					label = parameter.Value.ToString();
				} else if (parameter.Name == "value" && parameter.Type != AnalyticsParameter.ValueType.String) {
					// Convert.ToInt64 rounds a floating value to the nearest integer and takes the
					// even one on a tie, so 2.5 becomes 2.
					value = Convert.ToInt64(parameter.Value);
				}
			}
			tracker.SendEvent(name, action, label, value);
		}

		public void LogScreen(string screen) {
			tracker.SendScreen(screen);
		}

		public void LogError(string name, string error) {
			tracker.SendException(name + ": " + error);
		}

		public void LogError(string name, Exception exception) {
			tracker.SendException(name + ": " + exception.Message);
		}

		public void SetUserProperty(string name, string property) {
			tracker.SetUserProperty(name, property);
		}

		public void SetUserId(string userId) {
			tracker.SetUserId(userId);
		}
	}
}
