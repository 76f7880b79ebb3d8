/*
 * Initialize creates a new singleton, runs OnInitialize, then registers it with ManagersBehaviour
 * for pause, resume and quit callbacks. Calling Initialize again replaces Instance.
 */
using Belravio;

namespace Belravio {
	public abstract class ManagerBase<T> : CallbackObject where T : ManagerBase<T>, new() {
		public static T Instance;
		
		public static T Initialize() {
			Instance = new T();
			Instance.init();
			return Instance;
		}
		
		protected virtual void init() {
			OnInitialize();
			ManagersBehaviour.RegisterCallbackObject(this);
		}
		
		public virtual void OnInitialize() {
		}
		
		public virtual void OnPause() {
		}
		
		public virtual void OnResume() {
		}
		
		public virtual void OnQuit() {
		}
	}
}
