/*
 * Keeps one instance per concrete module type for the whole program. The first request creates it,
 * runs OnInitialize and registers it for lifecycle callbacks, and managers that ask for the same
 * type share that instance.
 */
using System;
using System.Collections.Generic;
using Belravio;

namespace Belravio {
	public class ManagerModuleCache {
		private static Dictionary<Type, ManagerModule> moduleCache = new Dictionary<Type, ManagerModule>();
		
		public static T GetModule<T>() where T : ManagerModule, new() {
			var type = typeof(T);
			if (!moduleCache.ContainsKey(type)) {
				moduleCache[type] = new T();
				moduleCache[type].OnInitialize();

				ManagersBehaviour.RegisterCallbackObject(moduleCache[type]);
			}
			return (T)moduleCache[type];
		}
	}
}
