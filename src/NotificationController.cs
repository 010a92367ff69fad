/*
 * Schedules and cancels Android local notifications by calling static methods of a Java class
 * through AndroidJavaObject. Each scheduled notification gets an increasing id from PlayerPrefs.
 * The ids are kept in a dash-separated PlayerPrefs string, so CancelAllNotifications can cancel
 * each one and clear the list. Start renames the object, asks for the notification id and cancels
 * everything pending.
 */
using UnityEngine;

public class NotificationController : MonoBehaviour
{
    
    private const string gameobjectName = "AndroidNotificationManager";
    private const string CLASS_NAME = "com.lanbenex.localnotifications.LocalNotificationManager";
    private static AndroidJavaObject bridge;
    public static NotificationController instance;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The fixed name lets messages sent by GameObject name, such as the string given to
        // OnNotificationIdLoadedEvent, find this object.
        this.gameObject.name = gameobjectName;
        RequestNotificationId();
        CancelAllNotifications();
    }
    

    public void CancelAllNotifications()
    {
        if (PlayerPrefs.HasKey("NotifIDs"))
        {
            string ids = PlayerPrefs.GetString("NotifIDs", string.Empty);
            // For example, the string "1-2-3" is split into three ids, and each is cancelled
            // separately.
            string[] idArray = ids.Split(new char[] { '-'});
            foreach (string item in idArray)
            {
				CallActivityFunction("cancelLocalNotification", new object[]
                {
					item
                });
            }
            PlayerPrefs.DeleteKey("NotifIDs");
        }

    }

    private void RequestNotificationId () {
		CallActivityFunction("requestNotificationId", new object[]{});
    }
    
    void OnNotificationIdLoadedEvent(string data) {
        // Convert.ToInt32 throws on non-numeric data. -1 means there is no notification id, so no
        // analytics event is sent.
        int notificationId = System.Convert.ToInt32(data);
        if (notificationId != -1) {
            // success
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("OpenWithNotification", 1f);
        }
    }


    private void CallActivityFunction(string methodName, params object[] args)
    { 
		if (bridge == null)
		{
			// The Java object is created on first use and kept in a static field. Every later call
			// reuses it.
			bridge = new AndroidJavaObject(CLASS_NAME);
		}
     	bridge.CallStatic (methodName, args);
    }

    private void ScheduleLocalNotification(AndroidNotificationBuilder builder)
    { 
		// All values are passed as strings in a fixed order, with an empty string in the sixth
		// position.
		CallActivityFunction("ScheduleLocalNotification", new object[] {builder.Title, builder.Message, builder.Time.ToString(), builder.Id.ToString(), builder.Icon, string.Empty, builder.Vibration.ToString(), builder.ShowIfAppForeground.ToString()});
    }

    public void SetNotification(string title, string message, int time)
    {
        int id = GetNextNotificationID();
        AndroidNotificationBuilder builder = new AndroidNotificationBuilder(id, title, message, time);
        ScheduleLocalNotification(builder);

        SaveNotificationID(id);
    }

    private int GetNextNotificationID() 
    {
        // The id is incremented before it is stored and returned. A stored 0 gives 1, and the next
        // call gives 2.
        int id = PlayerPrefs.GetInt("currentNotificationID", 0);
        PlayerPrefs.SetInt("currentNotificationID", ++id);
        return id;
    }

    private int GetCurrentNotificationID()
    {
        return PlayerPrefs.GetInt("currentNotificationID", 0);
    }

    private void SaveNotificationID(int id)
    {
        // The first id is stored on its own. Later ids are appended after a dash, for example "1"
        // and then "1-2".
        if (PlayerPrefs.HasKey("NotifIDs"))
        {
            string ids = PlayerPrefs.GetString("NotifIDs", string.Empty);
            ids += string.Format("-{0}", id);
            PlayerPrefs.SetString("NotifIDs", ids);
        }
        else
        {
            PlayerPrefs.SetString("NotifIDs", string.Format("{0}", id));
        }
    }
}
