/*
 * Initialize runs the manager's init before assigning Module, so Module is still null inside the
 * manager's OnInitialize. GetModule casts and throws InvalidCastException if the module is another
 * type.
 */
using Belravio;

namespace Belravio {
	public class ModuleManagerBase<T, MT1> : ManagerBase<T> where T : ModuleManagerBase<T, MT1>, new() where MT1 : ManagerModule {
		public MT1 Module;
		
		public static T Initialize<MT2>() where MT2 : MT1, new() {
			Instance = new T();
			Instance.init();
			
			Instance.Module = ManagerModuleCache.GetModule<MT2>();
			return Instance;
		}
		
		public MT2 GetModule<MT2>() where MT2 : MT1 {
			return (MT2)Module;
		}
	}
}
