namespace Belravio {
	/// <summary>
	/// Receives the application's lifecycle from ManagersBehaviour once registered there.
	/// </summary>
	public interface CallbackObject {
		void OnInitialize();
		void OnPause();
		void OnResume();
		void OnQuit();
	}

	/// <summary>
	/// A back end that a manager drives; ManagerModuleCache creates one per type.
	/// </summary>
	public interface ManagerModule : CallbackObject {
	}

	public interface TrackingModule : ManagerModule {
	}

	public interface NotificationModule : ManagerModule {
	}
}
