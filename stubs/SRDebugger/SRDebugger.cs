// Stand-in for the SRDebugger in-game debug panel: there is no panel here. It is off by default.
using UnityEngine;

public static class SRDebug
{
    public static void Init()
    {
        Debug.Log("SRDebugger: initialised");
    }
}

namespace SRDebugger
{
    public class Settings
    {
        public static Settings Instance { get; } = new Settings();

        public bool IsEnabled { get; set; }
        public bool AutoLoad { get; set; }
    }
}
