/*
 * Runs the mod from the assembly named "Park_dingdong" through the same host the example uses,
 * drives it with typed commands, and checks what it prints to the console and writes under
 * UserData. Each test gets a fresh temporary working directory, and Console output is redirected
 * into a buffer before the mod loads. Run clears that buffer, so each call returns only what its
 * own commands printed. Parallel runs are turned off because the host, PlayerManager.instance,
 * UI.instance, Console and the working directory are all process-wide state.
 */
using System;
using System.IO;
using System.Reflection;
using MelonLoader;
using Park_dingdong;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test runs in a folder of its own, with the mod loaded by the host as the example loads it.</summary>
public class ModTests : IDisposable
{
    /// <summary>
    /// Every test reads the spawn log at this path, relative to the temporary working directory.
    /// </summary>
    const string SpawnLog = "UserData\\QOL\\spawn_dist.txt";
    readonly string home = Environment.CurrentDirectory;
    readonly TextWriter console = Console.Out;
    StringWriter output = new StringWriter();

    public ModTests()
    {
        // A new empty directory keeps saved settings and spawn logs from earlier tests out of this
        // one, because the settings file and the logs are relative paths under UserData.
        Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
        // Redirecting before Load lets the settings page printed during loading land in output,
        // where the first test reads it.
        Console.SetOut(output);
        Load();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Environment.CurrentDirectory = home;
    }

    /// <summary>
    /// Each load makes a new PlayerManager and UI and clears the scene. Harmony patches are applied
    /// only on the first load in the process, because HasAnyPatches finds the earlier patches under
    /// the same id.
    /// </summary>
    void Load() => MelonHost.Load(Assembly.Load("Park_dingdong"));

    /// <summary>Carries out the host's commands and returns only what they printed.</summary>
    string Run(params string[] lines)
    {
        // Command catches every exception and prints it as an [ERROR] line, so a failing command
        // shows up in the returned text instead of failing the test.
        output.GetStringBuilder().Clear();
        foreach (string line in lines)
            MelonHost.Command(line);
        return output.ToString();
    }

    [Fact]
    public void SettingsPageShowsTheModAndSavedValuesWinOverDefaults()
    {
        // Still holds what the constructor's Load printed, since Run has not cleared it yet.
        string page = output.ToString();
        Assert.Contains("QOL_improvements 1.0.14", page);
        Assert.Contains("Quality of life improvements", page);
        foreach (string setting in new[] { "Sound = True", "Name Tag = True", "Name tag Setting = 3", "Debug test = True" })
            Assert.Contains(setting, page);
        Assert.Contains("Added Mod", page);

        Assert.Contains("Succesfully Saved", Run("set Name tag Setting=0", "save"));
        output.GetStringBuilder().Clear();
        // The reload makes a fresh UI whose default for this setting is 3. Seeing 0 means the
        // value saved to the file replaced the default.
        Load();
        Assert.Contains("Name tag Setting = 0", output.ToString());
    }

    [Fact]
    public void ParkRingsOnJoinAndPlaysEndOnLeave()
    {
        // The stub API treats the first player in the list as the local player and the rest as
        // enemies, so Me is local and Bob is the enemy.
        Run("player Me 0 0 0", "scene Park", "tick");
        Assert.Contains("QOL/bell.mp3", Run("player Bob 5 0 0", "tick"));
        Assert.Contains("QOL/end.mp3", Run("leave Bob", "tick"));
        // Bob joins in the Park, then leaves while the scene is Gym. The test expects no end sound
        // on the next Park tick for that earlier leave.
        Run("player Bob 5 0 0", "tick", "scene Gym", "leave Bob", "scene Park");
        Assert.DoesNotContain("end.mp3", Run("tick"));
    }

    [Fact]
    public void SoundOffPlaysNothing()
    {
        Run("set Sound=false", "save", "player Me 0 0 0", "scene Park", "tick");
        Assert.DoesNotContain(".mp3", Run("player Bob 5 0 0", "tick", "leave Bob", "tick"));
    }

    [Fact]
    public void MissingPlayerManagerCountsAsNoPlayers()
    {
        Run("player Me 0 0 0", "player Bob 5 0 0", "scene Park", "tick");
        // With no manager, GetEnemyPlayers returns an empty list, so Bob looks gone and the end
        // sound is expected.
        Il2CppRUMBLE.Managers.PlayerManager.instance = null;
        Assert.Contains("QOL/end.mp3", Run("tick"));
    }

    [Fact]
    public void EnemyNameTagShowsOnHitAndHidesAfterTwoSeconds()
    {
        Run("set Name tag Setting=0", "save", "player Me 0 0 0", "player Bob 6 0 0", "scene Map1", "tick");
        // Health starts at 20, so dropping it to 15 is the hit.
        Assert.Contains("Bob's name tag shown", Run("health Bob 15", "tick"));
        // This sleeps for 2.1 seconds of real time, just past the two-second limit.
        Assert.Contains("Bob's name tag hidden", Run("wait 2.1", "tick"));
    }

    [Theory]
    [InlineData("3", "")]
    [InlineData("1", "Not working for f sake")]
    public void NameTagModesOneAndThreeLeaveTheTagAlone(string mode, string message)
    {
        Run($"set Name tag Setting={mode}", "save", "player Me 0 0 0", "player Bob 6 0 0", "scene Map1");
        string printed = Run("health Bob 15", "tick");
        Assert.DoesNotContain("name tag", printed);
        // For mode 3 the expected message is "", which Contains always finds, so that case only
        // checks that no name tag line was printed.
        Assert.Contains(message, printed);
    }

    [Fact]
    public void SpawnDistanceIsLoggedWhenTheOpponentReachesTheStructure()
    {
        Run("player Me 0 0 0", "player Bob 6 0 0", "scene Map1", "spawn Disc 1 0 0");
        // The 6 matches the distance from Me at 0 to Bob at 6 when the disc appears at 1. Bob then
        // moves to 1.5, which is 0.5 from the disc.
        Assert.Contains("6", Run("player Bob 1.5 0 0", "tick"));
        Assert.Equal("6\n", File.ReadAllText(SpawnLog));
    }

    [Theory]
    [InlineData("spawn Tree 1 0 0")]
    [InlineData("spawn Wall 3 0 0")]
    [InlineData("spawn Ball 1 0 0", "tick 710")]
    [InlineData("set Debug test=false", "save", "spawn Pillar 1 0 0")]
    public void SpawnIsNotLogged(params string[] lines)
    {
        // Each case first runs its own commands: a Tree or Wall at 1 or 3, a Ball followed by 710
        // ticks, or a Pillar with Debug test off. Bob then moves to 1.5.
        Run("player Me 0 0 0", "player Bob 7 0 0", "scene Map0");
        Run(lines);
        Run("player Bob 1.5 0 0", "tick");
        Assert.False(File.Exists(SpawnLog));
    }

    [Fact]
    public void SceneLoadReportsTheAverageAndNearestReferenceValue()
    {
        File.WriteAllText(SpawnLog, "4\n8\n");
        // The log averages (4+8)/2 = 6. Gym has build index 1, Loader has 0, and the test expects
        // no report on Loader.
        Assert.Contains("6 / 6.1 / 2", Run("scene Gym"));
        Assert.DoesNotContain(" / ", Run("scene Loader"));
    }

    [Fact]
    public void LogReadingSkipsBlankLinesAndReadsCommas()
    {
        File.WriteAllText("log.txt", "4\n\n6,1\n  \n8\n");
        // The blank line and the whitespace-only line are skipped, and "6,1" reads as 6.1. The
        // average is 18.1/3 = 6.0333, compared to 4 decimal places.
        Assert.Equal(new[] { 4f, 6.1f, 8f }, QualityOfLifeMod.ReadFile("log.txt"));
        Assert.Equal(6.0333333f, QualityOfLifeMod.ReadAverage("log.txt"), 4);
    }

    [Fact]
    public void OneBadLineEmptiesTheLog()
    {
        File.WriteAllText("log.txt", "4\nfar\n8\n");
        // "far" is not a number, so the whole log reads as empty rather than as 4 and 8.
        Assert.Empty(QualityOfLifeMod.ReadFile("log.txt"));
        Assert.Equal(0, QualityOfLifeMod.ReadAverage("log.txt"));
    }

    [Fact]
    public void MissingLogAveragesZeroAndItsSceneLoadLogsAnError()
    {
        Assert.Equal(0, QualityOfLifeMod.ReadAverage("none.txt"));
        string printed = Run("scene Park");
        Assert.Contains("[ERROR] File not found", printed);
        Assert.Contains("0 / 0 / 0", printed);
    }

    [Fact]
    public void ValidationAcceptsOnlyTheExactLength()
    {
        // The length must equal 3: 2 and 4 are both rejected.
        Assert.True(new Validation(3).DoValidation("abc"));
        Assert.False(new Validation(3).DoValidation("ab"));
        Assert.False(new Validation(3).DoValidation("abcd"));
    }
}
