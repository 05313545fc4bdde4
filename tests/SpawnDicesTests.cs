/*
 * Checks SpawnDices from end to end by building a Scene for each test and sending it the console's
 * commands. Each test then asserts on labels, toggles, panels, engine settings, the dice on the
 * table, their summed forces and the recorded sound plays. Before each test the constructor points
 * PlayerPrefs at a new empty temporary file. Saves therefore never pass between tests, while a
 * second Scene in the same test reads what the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives SpawnDices through the start's own scene and commands. Each test saves to its own empty
/// PlayerPrefs file.
/// </summary>
public class SpawnDicesTests
{
    /// <summary>
    /// Names 0 to 6 in table order; FindGameObjectsWithTag lists dice in the order they were
    /// instantiated.
    /// </summary>
    const string DnD = "d4 d6 d8 d10 d12 d20 d100";

    public SpawnDicesTests() => Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.GetTempFileName());

    /// <summary>
    /// Tests that must change toggles before Awake build their Scene by hand instead.
    /// </summary>
    static Scene Start()
    {
        var scene = new Scene();
        scene.Start();
        return scene;
    }

    /// <summary>
    /// Do returns a message for a command it rejects, so the assertion fails the test at that
    /// command.
    /// </summary>
    static void Do(Scene scene, params string[] commands)
    {
        foreach (var command in commands)
            Assert.Null(scene.Do(command));
    }

    /// <summary>
    /// Names of the active dice, joined by spaces; an empty table gives "".
    /// </summary>
    static string Table() => string.Join(" ", GameObject.FindGameObjectsWithTag("Dice").Select(die => die.name));

    static Vector3[] Forces() => GameObject.FindGameObjectsWithTag("Dice").Select(die => die.GetComponent<Rigidbody>().force).ToArray();

    [Fact]
    public void StartUpCapsTheFrameRateNeverSleepsAndRollsOneOfEachDnDDie()
    {
        var scene = Start();
        Assert.Equal((0, 30), (QualitySettings.vSyncCount, Application.targetFrameRate));
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Do(scene, "roll");
        Assert.Equal(DnD, Table());
    }

    /// <summary>
    /// The count goes from 1 to 2, then ten more pluses stop it at 10, and eleven minuses take it
    /// to 0. That is 1+10+11 = 22 taps and 22 clicks, so taps at either limit still click.
    /// </summary>
    [Fact]
    public void PlusAndMinusSetTheCountAndLabelFromZeroToTenAndAlwaysClick()
    {
        var scene = Start();
        Do(scene, "plus 2");
        Assert.Equal("2", scene.Labels[2].text);
        for (var i = 0; i < 10; i++)
            Do(scene, "plus 2");
        Assert.Equal("10", scene.Labels[2].text);
        Do(scene, "roll");
        Assert.Equal(10, Table().Split(' ').Count(name => name == "d8"));
        for (var i = 0; i < 11; i++)
            Do(scene, "minus 2");
        Assert.Equal("0", scene.Labels[2].text);
        Assert.Equal(22, scene.Sounds[1].plays.Count);
        Do(scene, "roll");
        Assert.Equal("d4 d6 d10 d12 d20 d100", Table());
    }

    /// <summary>
    /// The roll plays on Sounds[0], so the one click comes from the toggle alone.
    /// </summary>
    [Fact]
    public void AToggleTurnedOffLeavesItsDiceOutAndClicks()
    {
        var scene = Start();
        Do(scene, "toggle d6", "roll");
        Assert.Single(scene.Sounds[1].plays);
        Assert.Equal("d4 d8 d10 d12 d20 d100", Table());
    }

    /// <summary>
    /// With both panels closed, a roll throws nothing yet still plays its sound, which makes three
    /// roll plays.
    /// </summary>
    [Fact]
    public void ARollThrowsOnlyTheActiveSetAndNothingWithNeitherPanel()
    {
        var scene = Start();
        Do(scene, "descent", "roll");
        Assert.Equal("attack defblack defgray defbrown powred powyellow powgreen", Table());
        Do(scene, "dnd", "roll");
        Assert.Equal(DnD, Table());
        scene.Spawner.PanelDnD.SetActive(false);
        Do(scene, "roll");
        Assert.Equal("", Table());
        Assert.Equal(3, scene.Sounds[0].plays.Count);
    }

    /// <summary>
    /// A second roll still leaves seven dice, so the first roll's dice are gone. Each force is 250,
    /// not 500, because the new copies start from zero.
    /// </summary>
    [Fact]
    public void ARollReplacesTheDiceThrowsEachAlongTheRightAxisAndSoundsAfterAFifthOfASecond()
    {
        var scene = Start();
        Do(scene, "roll", "roll");
        Assert.Equal(DnD, Table());
        Assert.All(Forces(), force => Assert.Equal((250f, 0f, 0f), (force.x, force.y, force.z)));
        Assert.Equal(new[] { 0.2f, 0.2f }, scene.Sounds[0].plays);
    }

    /// <summary>
    /// The first kick comes at 0.02 s. The second, at 0.04 s, changes nothing. After 15 frames the
    /// third comes at 0.34 s, 0.32 s after the first, and adds again. With settings open, timeScale
    /// is 0, so wait 1 moves no time and that kick adds nothing.
    /// </summary>
    [Fact]
    public void AKickPushesTheDiceUpOncePerThreeTenthsOfScaledTime()
    {
        var scene = Start();
        Do(scene, "roll", "kick");
        Assert.All(Forces(), force => Assert.InRange(force.y, 110, 190));
        var kicked = Forces();
        Do(scene, "kick");
        Assert.Equal(kicked, Forces());
        Do(scene, "wait 0.3", "kick");
        Assert.All(Forces(), force => Assert.InRange(force.y, 220, 380));
        kicked = Forces();
        Do(scene, "settings", "wait 1", "kick");
        Assert.Equal(kicked, Forces());
        Assert.Equal(2, scene.Sounds[2].plays.Count);
    }

    [Fact]
    public void AboutOpensAndClosesItsPanel()
    {
        var scene = Start();
        Do(scene, "about");
        Assert.True(scene.Spawner.PanelAbout.activeSelf);
        Do(scene, "about");
        Assert.False(scene.Spawner.PanelAbout.activeSelf);
        Assert.Equal(2, scene.Sounds[1].plays.Count);
    }

    /// <summary>
    /// The empty result shows that opening settings saves nothing; only closing them writes Mode.
    /// </summary>
    [Fact]
    public void SettingsClosesAboutAndPausesAndSavesOnClosing()
    {
        var scene = Start();
        Do(scene, "about", "settings");
        Assert.Equal((true, false, 0f), (scene.Spawner.Settings.activeSelf, scene.Spawner.PanelAbout.activeSelf, Time.timeScale));
        Assert.Equal("", PlayerPrefs.GetString("Mode"));
        Do(scene, "settings");
        Assert.Equal((false, 1f), (scene.Spawner.Settings.activeSelf, Time.timeScale));
        Assert.Equal("False True", PlayerPrefs.GetString("Mode"));
    }

    /// <summary>
    /// The first scene leaves d4 at 2, defblack at 0, d6 and powred off and Descent open, then
    /// saves by closing settings. The second roll leaves out defblack because its count is 0 and
    /// powred because it is off. The DnD roll has two d4 and no d6.
    /// </summary>
    [Fact]
    public void TheNextStartLoadsCountsTogglesAndTheActiveSet()
    {
        Do(Start(), "plus 0", "minus 8", "toggle d6", "toggle powred", "descent", "settings", "settings");
        var scene = Start();
        Assert.Equal(("2", "0"), (scene.Labels[0].text, scene.Labels[8].text));
        Assert.Equal((false, false), (scene.Toggles[1].isOn, scene.Toggles[11].isOn));
        Do(scene, "roll");
        Assert.Equal("attack defgray defbrown powyellow powgreen", Table());
        Do(scene, "dnd", "roll");
        Assert.Equal("d4 d4 d8 d10 d12 d20 d100", Table());
    }

    /// <summary>
    /// The toggles are changed after construction but before Awake. The save's two counts fill the
    /// first two labels and the rest stay at 1. With the single word "True" for Mode, the panels
    /// stay as the scene built them.
    /// </summary>
    [Fact]
    public void AnOlderSavePadsCountsWithOneKeepsTheScenesD4AndAShortModeChangesNoPanel()
    {
        PlayerPrefs.SetString("DiceCounter", "3 0");
        PlayerPrefs.SetString("Mode", "True");
        var scene = new Scene();
        scene.Toggles[0].isOn = false;
        scene.Toggles[1].isOn = false;
        scene.Start();
        Assert.Equal("3 0 1 1 1 1 1 1 1 1 1 1 1 1", string.Join(" ", scene.Labels.Select(label => label.text)));
        Assert.Equal((false, true), (scene.Toggles[0].isOn, scene.Toggles[1].isOn));
        Assert.Equal((true, false), (scene.Spawner.PanelDnD.activeSelf, scene.Spawner.PanelDescent.activeSelf));
    }

    /// <summary>
    /// Right turns the screen; portrait and flat leave it as it was; left turns it back.
    /// </summary>
    [Fact]
    public void TheScreenFollowsTheLandscapeSideAndKeepsItOnPortraitOrFlat()
    {
        var scene = Start();
        Do(scene, "tilt right");
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
        Do(scene, "tilt portrait", "tilt flat");
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
        Do(scene, "tilt left");
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    }
}
