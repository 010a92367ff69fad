/*
 * Chooses when Android notifications are scheduled or cleared over the app's lifecycle, through
 * NotificationController. Start sets the permission flag that the other handlers check first.
 * Pausing the app schedules two reminders, resuming cancels them, and quitting cancels any old
 * ones before scheduling both again.
 */
using System;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    public static NotificationManager instance;
    private const string LastOpenKey = "LastOpen";
    
    void Start()
    {
        instance = this;
        // The later handlers return early unless this flag is set.
        Items.NotificationPermitionAsked = true;
        DateTime lastopen = new DateTime();
        if (DateTime.TryParse(PlayerPrefs.GetString(LastOpenKey, string.Empty), out lastopen))
        {
            TimeSpan span = DateTime.Now - lastopen;
            var total = span.Days;
        }
    }
    
    public void AskNotificationPermition() {
        
    }


    public void SetNotification(string message, int minute)
    {
		// Minutes are converted to seconds. For example, 1440 minutes becomes 86400 seconds.
		NotificationController.instance.SetNotification("hexide.io", message, minute * 60);
    }




    public void CancelAllNotification()
    {
        if (!Items.NotificationPermitionAsked)
        {
            return;
        }

        NotificationController.instance.CancelAllNotifications();
    }
    
    void OnApplicationPause(bool pauseStatus) {
        if (!Items.NotificationPermitionAsked)
        {
            return;
        }
        // The two reminders are one day and three days after the pause.
        if ( pauseStatus) {
			int random = UnityEngine.Random.Range (0, 2);
            SetNotification("hex.io", 1440);
            random = UnityEngine.Random.Range(0, 2);
            SetNotification("hex.io", 4320);        

        }
        else {
            CancelAllNotification();
        }
    }

    void OnApplicationQuit() {
        if (!Items.NotificationPermitionAsked)
        {
            return;
        }
        // Old notifications are cleared first so they don't pile up alongside the new pair.
        CancelAllNotification();
		int random = UnityEngine.Random.Range (0, 2);
        SetNotification("hex.io", 1440);
        random = UnityEngine.Random.Range(0, 2);
        SetNotification("hex.io", 4320);        
    }
}
