/*
 * Initialize creates the manager with its first module, and AddModule appends more to the current
 * Instance. AddModule therefore needs Initialize to have run first, or it throws
 * NullReferenceException. Adding a type twice adds the same cached instance twice, so that module
 * gets every call twice.
 */
using System.Collections.Generic;
using Belravio;

namespace Belravio {
	public class MultiModuleManagerBase<T, MT1> : ManagerBase<T> where T : MultiModuleManagerBase<T, MT1>, new() where MT1 : ManagerModule {
		public List<MT1> Modules = new List<MT1>();
		
		public static T Initialize<MT2>() where MT2 : MT1, new() {
			Instance = new T();
			Instance.init();
			
			var module = ManagerModuleCache.GetModule<MT2>();
			Instance.Modules.Add(module);
			return Instance;
		}

		public static void AddModule<MT2>() where MT2 : MT1, new() {
			var module = ManagerModuleCache.GetModule<MT2>();
			Instance.Modules.Add(module);
		}
		
		public MT2 GetModule<MT2>() where MT2 : MT1 {
			// Matches only the exact runtime type and returns null when no module has it.
			return (MT2)Modules.Find(m => m.GetType() == typeof(MT2));
		}
	}
}
