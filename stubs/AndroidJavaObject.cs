// Stand-in for the device's local-notification plugin, reached through Unity's AndroidJavaObject
// (namespace UnityEngine). There is no device here: each call is printed, and the one call that
// answers, requestNotificationId, answers as the plugin does when the app was not opened from a
// notification, by sending "-1" to OnNotificationIdLoadedEvent of AndroidNotificationManager.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log(className + "." + methodName + "(" + string.Join(", ", args) + ")");
            if (methodName == "requestNotificationId")
                GameObject.Find("AndroidNotificationManager")?.SendMessage("OnNotificationIdLoadedEvent", "-1");
        }
    }
}
