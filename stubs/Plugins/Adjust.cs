// Stands in for the Adjust analytics SDK (com.adjust.sdk): an event is written out, nothing is sent.
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal readonly string eventToken;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Debug.Log("Adjust: trackEvent " + adjustEvent.eventToken);
        }
    }
}
