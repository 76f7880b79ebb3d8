// Stand-in for the SRDebugger in-game debug panel: Init makes the panel, through which the host's
// option command sets SROptions. It is off by default.
using UnityEngine;

public static class SRDebug
{
    public static bool IsInitialized { get; private set; }

    public static void Init()
    {
        IsInitialized = true;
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
