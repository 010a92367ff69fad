/*
 * Exercises the promotion ad, the local notifications and the analytics hook by starting the whole
 * scene. Each test begins with Launch.Fresh, which deletes the saved preferences and fetches ads
 * from the loopback ad server unless another address is passed. Launch.Output captures what the
 * game writes to the console, which is where opening a link and each notification plugin call show
 * up. The tests run one at a time because the game keeps singletons.
 */
using System;
using System.IO;
using Stubs;
using UnityEngine;
using Xunit;

public class AdsAndNotificationTests
{
    const string AdUrl = "OpenURL: https://games.example/tile-rush";

    [Fact]
    public void TheAdOpensFittedAndItsBannerIconAndCloseButtonWork()
    {
        GameScene scene = Launch.Fresh();
        Assert.True(scene.ads.parent.activeSelf);
        // The 640x200 picture keeps its aspect inside the 600x300 banner.
        Vector2 size = scene.ads.image.GetComponent<RectTransform>().sizeDelta;
        // The fit uses the smaller of the two scales, min(600/640, 300/200) = 0.9375, so 640x200
        // becomes 600x187.5.
        Assert.Equal(600f, size.x, 3);
        Assert.Equal(187.5f, size.y, 3);
        Assert.Equal("Play Tile Rush", Launch.Text("MiniIconText").text);

        // Shown once more, one click still opens the link once.
        scene.ads.ShowAd();
        // Equal on the trimmed output, rather than Contains, is what would catch a second OpenURL
        // line if showing the ad again added the listener twice.
        Assert.Equal(AdUrl, Launch.Output(() => Assert.True(scene.Click("AdBanner"))).Trim());
        Assert.False(scene.ads.parent.activeSelf);
        // The mini icon still opens the same link after the banner has closed.
        Assert.Contains(AdUrl, Launch.Output(() => Assert.True(scene.Click("MiniIcon"))));

        // A new install shows the banner again, so the close button can be tried on a visible ad.
        scene = Launch.Fresh();
        Assert.DoesNotContain("OpenURL", Launch.Output(() => Assert.True(scene.Click("CloseAd"))));
        Assert.False(scene.ads.parent.activeSelf);
    }

    [Fact]
    public void NoAdShowsWhenItIsSwitchedOffOrTheServerIsUnreachable()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ad-off-" + Guid.NewGuid());
        Directory.CreateDirectory(folder);
        // This copies the served ad.json with every quoted "true" turned into "false", which is
        // what the test treats as switching the ad off.
        File.WriteAllText(Path.Combine(folder, "ad.json"), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adserver", "ad.json")).Replace("\"true\"", "\"false\""));

        // A server that answers with the ad switched off and an address where nothing listens must
        // leave the scene in the same state.
        using (AdServer off = new AdServer(folder))
            foreach (string server in new[] { off.Url, Launch.ClosedPort() })
            {
                GameScene scene = Launch.Fresh(server);
                // isShown is set even though nothing appears, and no error may be logged when the
                // server cannot be reached.
                Assert.True(scene.ads.isShown);
                Assert.False(scene.ads.parent.activeSelf);
                Assert.False(scene.ads.miniIcon.transform.parent.gameObject.activeSelf);
                Assert.Empty(Engine.errors);
            }
        Directory.Delete(folder, true);
    }

    [Fact]
    public void NotificationsAreScheduledOnPauseAndQuitAndCancelledOnResumeAndStart()
    {
        const string plugin = "com.lanbenex.localnotifications.LocalNotificationManager.";
        string start = Launch.Output(() => Launch.Fresh());
        // Starting the game requests an id from the notification plugin and, when not opened from
        // a notification, sends no OpenWithNotification event.
        Assert.Contains(plugin + "requestNotificationId()", start);
        Assert.DoesNotContain("OpenWithNotification", start);

        string paused = Launch.Output(() => Engine.Pause(true));
        // Pausing schedules two notifications, 86400 s (one day) ahead with id 1 and 259200 s
        // (three days) ahead with id 2, and saves their ids joined by a dash.
        Assert.Contains(plugin + "ScheduleLocalNotification(hexide.io, hex.io, 86400, 1,", paused);
        Assert.Contains(plugin + "ScheduleLocalNotification(hexide.io, hex.io, 259200, 2,", paused);
        Assert.Equal("1-2", PlayerPrefs.GetString("NotifIDs"));

        string resumed = Launch.Output(() => Engine.Pause(false));
        Assert.Contains(plugin + "cancelLocalNotification(1)", resumed);
        Assert.Contains(plugin + "cancelLocalNotification(2)", resumed);
        // Resuming cancels each saved id and deletes the key, so a second resume has nothing left
        // to cancel.
        Assert.False(PlayerPrefs.HasKey("NotifIDs"));

        // Quitting schedules like pausing does, and the ids go on from 3 and 4 instead of
        // restarting at 1.
        Engine.Quit();
        Assert.Equal("3-4", PlayerPrefs.GetString("NotifIDs"));
        // Again keeps the saved preferences, so the next start finds ids 3 and 4, cancels them and
        // clears the key.
        string again = Launch.Output(() => Launch.Again());
        Assert.Contains(plugin + "cancelLocalNotification(4)", again);
        Assert.False(PlayerPrefs.HasKey("NotifIDs"));
    }

    [Fact]
    public void OpeningFromANotificationSendsTheAnalyticsEvent()
    {
        Launch.Fresh();
        // The message reaches the object by method name through SendMessage, and the test expects
        // the design event with the value 1.
        string opened = Launch.Output(() =>
            GameObject.Find("AndroidNotificationManager").SendMessage("OnNotificationIdLoadedEvent", "3"));
        Assert.Contains("GameAnalytics design event: OpenWithNotification 1", opened);
    }
}
