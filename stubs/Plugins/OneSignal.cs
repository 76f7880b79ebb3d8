// Stand-in for the OneSignal push notification SDK: the notification service is not reached; it
// logs that it starts.
using UnityEngine;

public static class OneSignal
{
    public class Builder
    {
        readonly string appId;

        internal Builder(string appId)
        {
            this.appId = appId;
        }

        public void EndInit()
        {
            Debug.Log("OneSignal: started for " + appId);
        }
    }

    public static Builder StartInit(string appId, string googleProjectNumber)
    {
        return new Builder(appId);
    }
}
