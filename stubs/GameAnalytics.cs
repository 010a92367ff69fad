// Stand-in for the GameAnalytics SDK (analytics service): prints each design event it is given.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName, float eventValue)
        {
            UnityEngine.Debug.Log("GameAnalytics design event: " + eventName + " " + eventValue);
        }
    }
}
