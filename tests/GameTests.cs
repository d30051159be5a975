/*
 * Checks the example program end to end by running it as a separate dotnet process, feeding it a
 * script of commands on standard input and asserting on the text it prints. Run returns the whole
 * output. Screens cuts the output at each "[level " marker, so index 0 is the screen after the
 * start and index k the screen after the k-th command. Tests that need saved progress share one
 * directory across several runs, because the program reads and writes PlayerPrefs.txt in its
 * working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Each test starts the example program in a directory of its own, types commands and reads
/// what it shows: the screen after the start, then one after each command.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The commands that clear level 1; tests prepend them to reach the win and level 2.
    /// </summary>
    static readonly string[] WinLevelOne = { "tap", "wait 1", "drag 5", "wait 1" };

    /// <summary>
    /// The argument goes after the program path on the command line; the tests pass "" for the
    /// default start or a level number such as "2".
    /// </summary>
    static string Run(string directory, string argument, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", $"\"{AppContext.BaseDirectory}Example.dll\" {argument}")
        {
            WorkingDirectory = directory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var process = Process.Start(start);
        // All commands are written at once, each ending in a newline, and the input is then
        // closed, so the program sees end of input after the last command instead of waiting for
        // more.
        process.StandardInput.Write(string.Join("\n", commands) + "\n");
        process.StandardInput.Close();
        // Reading to the end before WaitForExit keeps a full output pipe from blocking the child
        // while the test waits.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    static string NewDirectory() => Directory.CreateTempSubdirectory().FullName;

    static string[] Screens(string argument, params string[] commands)
    {
        // Whatever precedes the first "[level " is dropped by Skip(1); each remaining piece is one
        // screen.
        return Run(NewDirectory(), argument, commands).Split("[level ").Skip(1).ToArray();
    }

    [Fact]
    public void StartsTheSavedLevelAndKeepsProgressAcrossARestart()
    {
        var directory = NewDirectory();
        // Index 1 of the raw split is the first screen, because index 0 holds the text before it.
        // The second run in the same directory must open on level 2, read from the saved progress.
        Assert.StartsWith("1] Level 1(Clone)", Run(directory, "", WinLevelOne).Split("[level ")[1]);
        Assert.StartsWith("2] Level 2(Clone)", Run(directory, "").Split("[level ")[1]);
    }

    [Fact]
    public void TipShowsOnItsLevelUntilTheFirstDrag()
    {
        // screens[1] is the screen after "drag 18".
        var screens = Screens("", "drag 18");
        Assert.Contains("tip: Drag to turn, tap to shoot", screens[0]);
        Assert.DoesNotContain("tip:", screens[1]);
        // With the argument "2" the game starts on level 2, where no tip is shown.
        Assert.DoesNotContain("tip:", Screens("2")[0]);
    }

    [Fact]
    public void DragTurnsTheHumansAndTheAimLineBouncesStopsOrEnds()
    {
        var screens = Screens("", "drag 18", "drag -36", "drag 15");
        Assert.Contains("player standing 90°, enemy A standing 90°", screens[1]);
        Assert.Contains("aim: (0.0, 1.0, 0.0) > (4.0, 1.0, 0.0) > (0.5, 1.0, 0.0) on player, target colours", screens[1]);
        Assert.Contains("aim: (0.0, 1.0, 0.0) > (-50.0, 1.0, 0.0) on nothing, ricochet colours", screens[2]);
        // A drag of tapLimit pixels turns but does not shoot.
        Assert.Contains("player standing 345°", screens[3]);
        Assert.DoesNotContain("bullets:", screens[3]);
    }

    [Fact]
    public void TapFiresOneBulletAtATimeAlongTheAimLine()
    {
        // screens[2] is the screen after the second tap: a single bullet has moved further along
        // instead of a second appearing.
        var screens = Screens("", "tap", "tap", "wait 1");
        Assert.Contains("bullets: (0.0, 1.0, 0.3)", screens[1]);
        Assert.Contains("muzzle flash", screens[1]);
        Assert.Contains("bullets: (0.0, 1.0, 1.0)", screens[2]);
        Assert.Contains("enemy A down", screens[3]);
        Assert.DoesNotContain("bullets:", screens[3]);
    }

    [Fact]
    public void ALineThatHitsNothingFiresABulletThatHarmsNobody()
    {
        var screens = Screens("", "drag -10", "wait 3");
        Assert.Contains("bullets:", screens[1]);
        Assert.DoesNotContain("down", screens[2]);
        Assert.DoesNotContain("bullets:", screens[2]);
    }

    [Fact]
    public void AShotHumanGoesDownAndStopsTurning()
    {
        var screens = Screens("", "tap", "wait 1", "drag 5", "wait 3");
        // screens[3] follows "drag 5", and screens[4] follows "wait 3".
        Assert.Contains("player standing 25°, enemy A down 0°, enemy B standing 25°", screens[3]);
        Assert.Contains("enemy A frozen 0°", screens[4]);
    }

    [Fact]
    public void ABarrelExplodesKillingOnlyWhatIsInItsRadius()
    {
        // Index 2 is the screen after "wait 1", once the bullet has reached the barrel.
        var screen = Screens("2", "tap", "wait 1")[2];
        Assert.Contains("enemy C down 0°, enemy D standing", screen);
        Assert.Contains("effects: explosion", screen);
        Assert.Contains("props: hydrant", screen);
    }

    [Fact]
    public void AHydrantSpraysForItsLifetimeAndIgnoresShotsWhenSpent()
    {
        // Screens by index: 1 after the drag, 2 after the first wait, 3 after "wait 5", 4 after
        // the tap, 5 after the last wait.
        var screens = Screens("2", "drag -6", "wait 1", "wait 5", "tap", "wait 1");
        Assert.Contains("enemy C standing 330°, enemy D down", screens[2]);
        Assert.Contains("effects: water", screens[2]);
        Assert.Contains("hydrant spent", screens[3]);
        Assert.Contains("bullets:", screens[4]);
        Assert.DoesNotContain("water", screens[5]);
    }

    [Fact]
    public void FallingObjectsKillWhatTheyFallOn()
    {
        // Level 3 with five commands; screens[2] follows the first "wait 1", and screens[4] and
        // [5] the last two waits.
        var screens = Screens("3", "tap", "wait 1", "drag -5", "wait 1", "wait 3");
        Assert.Contains("enemy E down 0°, enemy F down 0°, enemy G standing 0°", screens[2]);
        Assert.Contains("crate falling", screens[2]);
        Assert.Contains("enemy G down", screens[4]);
        Assert.Contains("lamp falling spent", screens[4]);
        // The shot lamp left the aim layer.
        Assert.Contains("on nothing", screens[4]);
        Assert.Contains("props: lamp spent, crate", screens[5]);
    }

    [Fact]
    public void TheLastEnemyDownWinsSavesAndShowsTheMenuAfterTheDelay()
    {
        var directory = NewDirectory();
        // Screens by index: 1 to 4 for the win, 5 for the drag that the win disables, 6 after
        // "wait 2", 7 after "continue", 8 for a drag on level 2.
        var output = Run(directory, "", WinLevelOne.Concat(new[] { "drag 18", "wait 2", "continue", "drag 18" }).ToArray());
        var screens = output.Split("[level ").Skip(1).ToArray();
        Assert.Contains("Level passed", output);
        // Winning level 1 stores the next level, 2, under the key Level.
        Assert.Equal("Level=2", File.ReadAllText(directory + "/PlayerPrefs.txt").Trim());
        // Right after the winning wait, the menu is not yet shown; it appears only after "wait 2",
        // in screens[6].
        Assert.DoesNotContain("menu:", screens[4]);
        // Input is off after the win.
        Assert.Contains("player standing 25°", screens[5]);
        Assert.Contains("menu: LEVEL COMPLETED! [Continue]", screens[6]);
        Assert.StartsWith("2] Level 2(Clone)", screens[7]);
        Assert.DoesNotContain("menu:", screens[7]);
        Assert.Contains("player standing 90°", screens[8]);
    }

    [Fact]
    public void APlayerDownLosesAtOnceAndDropsTheWeapon()
    {
        var output = Run(NewDirectory(), "", "drag 36", "tap", "wait 1");
        // The raw split keeps the preamble at index 0, so index 4 is the screen after the third
        // command, "wait 1".
        var screen = output.Split("[level ")[4];
        Assert.Contains("Game over", output);
        Assert.Contains("player down", screen);
        Assert.Contains("menu: TRY AGAIN! [Retry]", screen);
        Assert.DoesNotContain("aim:", screen);
    }

    [Fact]
    public void RetryAndRStartAFreshCopyOfTheLevel()
    {
        // Screens by index: 3 after the losing shot, 4 after "retry", 6 after the second shot
        // lands, 7 after "key R".
        var screens = Screens("", "drag 36", "tap", "wait 1", "retry", "tap", "wait 1", "key R");
        Assert.Contains("player standing 0°, enemy A standing 0°", screens[4]);
        Assert.DoesNotContain("menu:", screens[4]);
        Assert.Contains("enemy A down", screens[6]);
        Assert.Contains("enemy A standing", screens[7]);
    }

    [Fact]
    public void ASavedLevelPastTheChaptersEndStartsOneOfItsLevels()
    {
        var directory = NewDirectory();
        // A saved level of 7 lies past the three levels the regex below allows; the screen header
        // keeps 7 but the level shown is one of Level 1 to 3.
        File.WriteAllText(directory + "/PlayerPrefs.txt", "Level=7\n");
        Assert.Matches(@"^7\] Level [123]\(Clone\)", Run(directory, "").Split("[level ")[1]);
    }

    [Fact]
    public void DebugLevelKeepsProgressInMemoryAndSCopiesTheLayoutToItsPrefab()
    {
        var directory = NewDirectory();
        // Started on level 2 by argument; after the win and "continue", the last screen is level
        // 3, yet no PlayerPrefs.txt is written.
        var screens = Run(directory, "2", "tap", "wait 1", "drag -6", "wait 2", "continue").Split("[level ");
        Assert.StartsWith("3] Level 3(Clone)", screens.Last());
        Assert.False(File.Exists(directory + "/PlayerPrefs.txt"));

        // After a drag of 18, "key S" and then "key R" restart level 1 with the turned pose, so
        // screens[3] shows 90°, as after the drag.
        Assert.Contains("player standing 90°, enemy A standing 90°", Screens("", "drag 18", "key S", "key R")[3]);
        // Pressing S on level 3 must not throw.
        Assert.DoesNotContain("Exception", Run(NewDirectory(), "3", "key S"));
        // After a win, S still writes into the prefab of the level on screen, not the next one.
        Assert.Contains("player standing 0°", Screens("", WinLevelOne.Concat(new[] { "key S", "wait 2", "continue" }).ToArray()).Last());
    }

    [Fact]
    public void AnUnknownOrMalformedCommandChangesNothing()
    {
        var output = Run(NewDirectory(), "", "jump", "drag", "drag left", "key Q", "continue");
        // Each of the five commands prints the rejection once. Splitting on the message gives one
        // piece more than the number of times it occurs.
        Assert.Equal(5, output.Split("not a command here").Length - 1);
        // The rejected commands print no screen, so only the start screen remains.
        Assert.Single(output.Split("[level ").Skip(1));
    }
}
