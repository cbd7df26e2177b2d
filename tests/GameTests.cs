/*
 * Plays the example game end to end through typed host commands and checks what each step leaves
 * behind: the active scene, which named objects are active, UI text and saved player prefs. The
 * constructor resets the console capture, saved prefs, time scale and audio pause, then starts the
 * host, so each test begins at the main menu. The helpers chain commands, walk the usual menu path
 * into a race, and read timers, lock icons and counted console lines.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example from its main menu with nothing saved, through the host's typed
// commands and the example's scenes.
public class GameTests
{
    // What the scripts print: ads, analytics and logs.
    private readonly StringWriter _printed = new StringWriter();

    public GameTests()
    {
        // Captures console output per test so that Printed counts only lines this test caused.
        Console.SetOut(_printed);
        // Every test starts with nothing saved, so money, unlocks and the chosen car take their
        // defaults unless a test sets them first.
        PlayerPrefs.DeleteAll();
        // A previous test may end paused or on the slowed end screen, so time scale and audio
        // pause are restored before the host starts.
        Time.timeScale = 1f;
        AudioListener.pause = false;
        Host.Start();
    }

    /// <summary>
    /// Returns only the screen printed after the last command, or null when given no commands.
    /// </summary>
    private static string Run(params string[] commands)
    {
        string screen = null;
        foreach (string command in commands)
        {
            screen = Host.Execute(command);
        }
        return screen;
    }

    /// <summary>
    /// Each "wait 2" covers a scene load started by the click before it.
    /// </summary>
    private static void GotoLevelSelection() => Run("click Play", "wait 2", "click Select", "wait 2");

    private static void StartRace()
    {
        GotoLevelSelection();
        Run("click DESERT", "click Level1", "wait 2");
    }

    /// <summary>
    /// Splitting on the line gives one piece more than its count, e.g. one occurrence gives 2
    /// pieces, so 1.
    /// </summary>
    private int Printed(string line) => _printed.ToString().Split(line).Length - 1;

    private static string Scene => SceneManager.GetActiveScene().name;

    // The active object of that name, or null.
    private static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    private static string TextOf(string name) => Find(name).GetComponent<Text>().text;

    /// <summary>
    /// The first child of a button is its lock overlay, so a locked button is one whose first child
    /// is active.
    /// </summary>
    private static bool Locked(string button) => Find(button).transform.GetChild(0).gameObject.activeSelf;

    /// <summary>
    /// Reads the "mm:ss" timer back as seconds, e.g. "01:05" gives 65.
    /// </summary>
    private static int TimerSeconds()
    {
        string[] parts = TextOf("Timer").Split(':');
        return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
    }

    [Fact]
    public void MainMenuShowsSettingsAndPlayReachesTheGarageThroughTheLoadingScreen()
    {
        Assert.Contains("SettingsPanel", Run("click Settings"));
        // A name with no active button is reported as an error screen, not thrown.
        Assert.Contains("There is no button Buy", Run("click Buy"));
        Assert.Contains("Loading", Run("click Play"));
        Assert.Equal("MainMenu", Scene);
        // The loading screen holds the main menu until time passes, then the garage loads.
        Assert.StartsWith("== Garage ==", Run("wait 2"));
    }

    [Fact]
    public void GarageTurntableTurns()
    {
        Run("click Play", "wait 2");
        float before = Find("Turntable").transform.rotation.eulerAngles.y;
        Run("wait 1");
        // One second of turning adds 30 degrees, compared to one decimal place.
        Assert.Equal(before + 30f, Find("Turntable").transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void GarageShowsSavedMoneyAndLocksWrapsBuysOnlyWithEnoughMoneyAndSelects()
    {
        PlayerPrefs.SetInt("MONEY", 1000);
        Run("click Play", "wait 2");
        Assert.Equal("1000", TextOf("Money"));
        Assert.Equal("HATCHBACK", TextOf("VehicleName"));
        Assert.Null(Find("Lock"));

        // Previous wraps from the first car to the last one, and a locked car that costs more than
        // the saved 1000 leaves money and its lock unchanged.
        Run("click Previous", "click Buy");
        Assert.Equal("BUGGY", TextOf("VehicleName"));
        Assert.NotNull(Find("Lock"));
        Assert.Equal("1000", TextOf("Money"));
        Assert.Equal(1, PlayerPrefs.GetInt("VEHICLE_LOCKED_PREF:BUGGY"));

        Run("click Next", "click Next", "click Buy");
        Assert.Equal("PICKUP", TextOf("VehicleName"));
        // Buying PICKUP takes 500 of the 1000 and clears its lock pref.
        Assert.Equal("500", TextOf("Money"));
        Assert.Equal(0, PlayerPrefs.GetInt("VEHICLE_LOCKED_PREF:PICKUP"));
        Assert.Null(Find("Buy"));

        Run("click Select", "wait 2");
        // The saved index is the car's place in the garage list: HATCHBACK 0, PICKUP 1, BUGGY 2.
        Assert.Equal(1, PlayerPrefs.GetInt("SELECTED_VEHICLE"));
        Assert.Equal("LevelSelection", Scene);

        // Back in the garage, the saved choice and unlock stand.
        Run("click DESERT", "click Back", "wait 2");
        Assert.Equal("PICKUP", TextOf("VehicleName"));
        Assert.NotNull(Find("Select"));
    }

    [Fact]
    public void LevelButtonsFollowTheUnlockCountAndAClickStartsThatLevelWithTheSavedCar()
    {
        // Index 2 is BUGGY, unlocked here by hand, so the race spawns its clone.
        PlayerPrefs.SetInt("SELECTED_VEHICLE", 2);
        PlayerPrefs.SetInt("VEHICLE_LOCKED_PREF:BUGGY", 0);
        GotoLevelSelection();
        Run("click DESERT");
        // Opening an environment with no saved count writes a count of 1, so only its first level
        // is open.
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKED_LEVELS:Desert"));
        Assert.False(Locked("Level1"));
        Assert.True(Locked("Level2"));

        Run("click Level1", "wait 2");
        Assert.Equal("Desert", Scene);
        Assert.Equal(0, PlayerPrefs.GetInt("SELECTED_LEVEL"));
        Assert.NotNull(Find("Buggy(Clone)"));
        Assert.NotNull(Find("Level1"));
        Assert.Null(Find("Level2"));
    }

    [Fact]
    public void PlayerTakingEveryCheckpointWinsAndTheUnlockCountStopsAtTheLevelCount()
    {
        StartRace();
        Assert.Equal("0 / 3", TextOf("Checkpoints"));
        Run("enter Hatchback", "enter Hatchback");
        Assert.Equal("2 / 3", TextOf("Checkpoints"));
        Assert.Null(Find("Checkpoint1"));
        Assert.NotNull(Find("Checkpoint3"));
        // The finish screen comes after a delay of between 1 and 2.5 seconds past the last
        // checkpoint.
        Run("enter Hatchback", "wait 1");
        Assert.Null(Find("CompleteScreen"));
        Run("wait 1.5");
        Assert.NotNull(Find("CompleteScreen"));
        Assert.Equal(2, PlayerPrefs.GetInt("UNLOCKED_LEVELS:Desert"));
        // Past the level's time, under the slowed end screen, the win is not run again.
        Run("wait 60000");
        Assert.Equal(1, Printed("[analytics] Level_Complated"));

        Run("click Replay");
        Assert.Equal("0 / 3", TextOf("Checkpoints"));
        Assert.Null(Find("CompleteScreen"));
        Run("enter Hatchback", "enter Hatchback", "enter Hatchback", "wait 3");
        Assert.NotNull(Find("CompleteScreen"));
        // Winning Level1 again keeps the count at 2 instead of raising it.
        Assert.Equal(2, PlayerPrefs.GetInt("UNLOCKED_LEVELS:Desert"));
    }

    [Fact]
    public void RivalTakingACheckpointFailsTheRace()
    {
        StartRace();
        // Any checkpoint taken by the rival fails the race, even when the player takes the rest.
        Run("enter Rival", "enter Hatchback", "enter Hatchback", "wait 3");
        Assert.NotNull(Find("FailScreen"));
        Assert.Null(Find("CompleteScreen"));
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKED_LEVELS:Desert"));
        // Neither the fail check nor the level's timeout fails it again.
        Run("wait 60000");
        Assert.Equal(1, Printed("[analytics] Level_Failed"));
    }

    [Fact]
    public void RunningOutOfTimeFailsTheRace()
    {
        StartRace();
        // The level's time runs out between 58 and 60 seconds into the race.
        Run("enter Hatchback", "wait 58");
        Assert.Null(Find("FailScreen"));
        Run("wait 2");
        Assert.NotNull(Find("FailScreen"));
    }

    [Fact]
    public void LevelTimerShowsMinutesAndRoundedSeconds()
    {
        StartRace();
        // Seconds are rounded before splitting: 119.6 gives 120, which shows as 02:00, and 59.4
        // gives 59, which shows as 00:59.
        GameplayUIManager.Instance.UpdateLevelTimer(119.6f);
        Assert.Equal("02:00", TextOf("Timer"));
        GameplayUIManager.Instance.UpdateLevelTimer(59.4f);
        Assert.Equal("00:59", TextOf("Timer"));
    }

    [Fact]
    public void PauseAllButStopsTheClockResumeRestartsItAndHomeReturnsToTheGarage()
    {
        StartRace();
        Run("click Pause");
        int paused = TimerSeconds();
        Assert.True(AudioListener.pause);
        // Waiting past the level's whole time while paused shows that both the timer and the
        // timeout have stopped.
        Run("wait 70");
        Assert.Equal(paused, TimerSeconds());
        Assert.Null(Find("FailScreen"));

        Run("click Resume", "wait 10");
        // One second either way allows for rounding in the shown seconds.
        Assert.InRange(TimerSeconds(), paused - 11, paused - 9);
        Assert.False(AudioListener.pause);

        Run("click Pause", "click Home");
        Assert.Equal("Garage", Scene);
        // Leaving from the pause menu restores normal time scale.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void NextStartsTheFollowingLevelAndTheLastDesertLevelUnlocksOffroad()
    {
        StartRace();
        Run("enter Hatchback", "enter Hatchback", "enter Hatchback", "wait 3", "click Next");
        Assert.Equal(1, PlayerPrefs.GetInt("SELECTED_LEVEL"));
        Assert.NotNull(Find("Level2"));
        Assert.Null(Find("Level1"));
        // Level2 holds two rivals.
        Assert.Equal(2, Engine.Objects.Count(o => o.name == "Rival(Clone)"));

        // Winning the last desert level sends Next to level selection and unlocks OFFROAD, so no
        // third desert level follows.
        Run("enter Hatchback", "enter Hatchback", "enter Hatchback", "wait 3", "click Next");
        Assert.Equal("LevelSelection", Scene);
        Assert.Equal(0, PlayerPrefs.GetInt("ENVIROMENT_LOCKED_PREF:OFFROAD"));
        Assert.False(Locked("OFFROAD"));
        Assert.True(Locked("CITY"));
        Run("click DESERT");
        Assert.False(Locked("Level2"));
        Run("click OFFROAD");
        Assert.NotNull(Find("OffroadLevels"));
        Assert.Null(Find("DesertLevels"));
    }

    [Fact]
    public void LockedEnviromentIsBoughtOnlyWithEnoughMoneyAndAnUnlockedOneOpensItsLevels()
    {
        PlayerPrefs.SetInt("MONEY", 1200);
        GotoLevelSelection();
        Run("click CITY");
        // CITY stays locked with 1200 saved, and money is untouched.
        Assert.True(Locked("CITY"));
        Assert.Null(Find("CityLevels"));
        Assert.Equal(1200, PlayerPrefs.GetInt("MONEY"));

        Run("click OFFROAD");
        Assert.False(Locked("OFFROAD"));
        // OFFROAD costs 1000, leaving 200 of 1200.
        Assert.Equal(200, PlayerPrefs.GetInt("MONEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("ENVIROMENT_LOCKED_PREF:OFFROAD"));

        Run("click DESERT");
        Assert.NotNull(Find("DesertLevels"));
    }
}
