/*
 * Checks which mission is offered, how finishing one is shown, and the one-day wait before the
 * next, reading the labels by object name. The game takes the current time from the server at
 * MissionManager.timeServerUrl, which Launch points at the loopback time server. Completed writes
 * the saved mission state directly, so Launch.Again starts as though a mission had been finished a
 * given number of hours earlier.
 */
using System;
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// The button reads "Mission" while a mission is open, a countdown while the next one waits,
    /// and "NO INTERNET" when the time cannot be fetched.
    /// </summary>
    static string ButtonText => Launch.Text("MissionButtonText").text;

    [Fact]
    public void TheFirstRunOffersTheFirstMission()
    {
        GameScene scene = Launch.Fresh();
        Assert.Equal("Cut 1 player's trail", Launch.Text("MissionText").text);
        Assert.Equal("Mission", ButtonText);
        Assert.Equal("Come on!", Launch.Text("MissionPopUpTimer").text);
        Assert.True(scene.Click("Mission"));
        Assert.True(scene.ui.missionNewPopUp.activeSelf);
        Assert.True(scene.Click("CloseMission"));
        Assert.False(scene.ui.missionNewPopUp.activeSelf);
    }

    [Fact]
    public void ARoundThatMeetsTheTargetCompletesTheMissionAndTheNextComesADayLater()
    {
        GameScene scene = Launch.Fresh();
        scene.Click("Play");
        // Cutting one trail meets the first target, but the popup waits for the round to end.
        Launch.CutAnAiTrail(scene);
        Assert.False(scene.ui.missionCompletePopUp.activeSelf);
        // killPlayer(0, 99) ends the user's round; the popup appears within the next frames.
        scene.game.killPlayer(0, 99);
        scene.Run(0.1f);

        Assert.True(scene.ui.missionCompletePopUp.activeSelf);
        Assert.Equal("Cut 1 player's trail", Launch.Text("MissionCompleteText").text);
        Assert.Equal("Own 100 cells", Launch.Text("MissionText").text);
        // The wait for the next mission starts at 24 hours, so only a few seconds are gone.
        Assert.Matches("^23h:59m:5[0-9]s$", ButtonText);
        Assert.True(scene.Click("CloseMissionComplete"));

        scene.Click("Play");
        // The second round ends with no popup because the next mission is still counting down.
        scene.game.killPlayer(0, 99);
        Assert.False(scene.ui.missionCompletePopUp.activeSelf);
    }

    static void Completed(int index, double hoursAgo)
    {
        PlayerPrefs.SetInt("lastMissionIndex", index);
        PlayerPrefs.SetInt("currentMissionCompleted", 1);
        // The completion time is saved as the local time's DateTime.ToBinary value, written as a
        // string.
        PlayerPrefs.SetString("lastMissionCompletedTime", DateTime.Now.AddHours(-hoursAgo).ToBinary().ToString());
        PlayerPrefs.Save();
    }

    [Fact]
    public void TheNextMissionIsOfferedOnlyWhenADayHasPassedSinceTheLast()
    {
        Launch.Fresh();
        Completed(0, 23);
        Launch.Again();
        // Finished 23 hours ago leaves just under one hour, shown as 00h:59m:xx.
        Assert.Matches("^00h:59m:[0-9]{2}s$", ButtonText);

        Completed(0, 25);
        Launch.Again();
        Assert.Equal("Own 100 cells", Launch.Text("MissionText").text);
        Assert.Equal("Mission", ButtonText);

        // The countdown runs out during play: the next mission opens then.
        Completed(1, 24 - 3 / 3600.0);
        GameScene scene = Launch.Again();
        // Finished 3 seconds less than a day ago leaves 0 to 3 seconds, so running 3.5 s passes
        // the end of the countdown.
        Assert.Matches("^00h:00m:0[0-3]s$", ButtonText);
        scene.Run(3.5f, true);
        Assert.Equal("Mission", ButtonText);
        Assert.Equal("Stay 20 seconds out of your base", Launch.Text("MissionText").text);

        Completed(3, 25);
        // With mission index 3 finished a day ago, the test expects the mission button to be
        // hidden.
        Assert.False(Launch.Again().ui.missionBtn.activeSelf);
    }

    [Fact]
    public void WithoutTheTimeServerTheButtonSaysNoInternetUntilAResumeFindsItAgain()
    {
        GameScene scene = Launch.Fresh();
        // The new address takes effect on the resume below, which fetches the time again.
        MissionManager.timeServerUrl = Launch.ClosedPort();
        scene.Run(1 / 60f);
        Engine.Pause(true);
        Engine.Pause(false);
        scene.Run(1 / 60f);
        Assert.Equal("NO INTERNET", ButtonText);
        // Clicking fails while the time is unknown.
        Assert.False(scene.Click("Mission"));
        Assert.Empty(Engine.errors);

        // Putting back the working address and pausing and resuming again brings the mission back.
        MissionManager.timeServerUrl = Launch.timeServerUrl;
        Engine.Pause(true);
        Engine.Pause(false);
        scene.Run(1 / 60f);
        Assert.Equal("Mission", ButtonText);
        Assert.True(scene.Click("Mission"));
    }
}
