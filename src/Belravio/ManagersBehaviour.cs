/*
 * Keeps one hidden GameObject that survives scene loads and passes Unity's application pause,
 * resume and quit messages to each registered CallbackObject. Registering creates that object on
 * first use; unregistering never does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belravio
{
    public class ManagersBehaviour : MonoBehaviour
    {
        public static ManagersBehaviour Instance;
        /// <summary>
        /// This is static so registrations can exist before the behaviour does, and a HashSet
        /// ignores duplicate registrations.
        /// </summary>
        static HashSet<CallbackObject> callbackObjects = new HashSet<CallbackObject>();

        static void createBehaviorIfNeed()
        {
            // Only one forwarder is created, and later calls reuse Instance.
            if (Instance != null)
                return;

            var gameObject = new GameObject();
            gameObject.name = "~ManagersBehavior";

            DontDestroyOnLoad(gameObject);

            Instance = gameObject.AddComponent<ManagersBehaviour>();
        }

        public static void RegisterCallbackObject(CallbackObject obj)
        {
            ManagersBehaviour.createBehaviorIfNeed();

            callbackObjects.Add(obj);
        }

        public static void UnRegisterCallbackObject(CallbackObject obj)
        {
            callbackObjects.Remove(obj);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Each loop iterates over a ToList copy, so a callback can register or unregister
            // during dispatch without breaking the enumeration.
            callbackObjects.ToList().ForEach((o) =>
            {
                Debug.Log(o);
            });

            // A true pauseStatus means the app is pausing; false means it has resumed.
            if (pauseStatus)
            {
                callbackObjects.ToList().ForEach((o) =>
                {
                    o.OnPause();
                });
            }
            else
            {
                callbackObjects.ToList().ForEach((o) =>
                {
                    o.OnResume();
                });
            }
        }

        void OnApplicationQuit()
        {
            callbackObjects.ToList().ForEach((o) =>
            {
                o.OnQuit();
            });
        }
    }
}
