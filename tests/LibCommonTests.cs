/*
 * Tests SettingsUtil reading and watching and Logger writing, using the real
 * LocalApplicationData/Toolbox folder. Each settings test uses its own file name, and SettingsFile
 * removes that file first, so leftovers from earlier runs can't affect results.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LibCommon;
using Xunit;

namespace Tests;

public class LibCommonTests
{
    public class TestSettings
    {
        public int Interval { get; set; } = 5;
        public string Name { get; set; } = "default";
    }

    /// <summary>
    /// Builds the same path SettingsUtil uses, creating the folder and deleting any existing file.
    /// </summary>
    private static string SettingsFile(string name)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Toolbox");
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, name + ".json");
        File.Delete(path);
        return path;
    }

    [Fact]
    public async Task MissingFileGivesDefaults()
    {
        SettingsFile("Tests.Missing");

        // With no file, ReadSettingsAsync returns new T(), so the property initialisers 5 and
        // "default" come back.
        var settings = await new SettingsUtil<TestSettings>("Tests.Missing").ReadSettingsAsync();

        Assert.Equal(5, settings!.Interval);
        Assert.Equal("default", settings.Name);
    }

    [Fact]
    public async Task FileGivesItsValuesAndDefaultsForWhatItLacks()
    {
        // Lowercase "interval" still binds because the options ignore property-name case; Name
        // keeps its initialiser because it is absent from the JSON.
        File.WriteAllText(SettingsFile("Tests.Values"), """{"interval": 42}""");

        var settings = await new SettingsUtil<TestSettings>("Tests.Values").ReadSettingsAsync();

        Assert.Equal(42, settings!.Interval);
        Assert.Equal("default", settings.Name);
    }

    [Fact]
    public async Task BrokenFileGivesNull()
    {
        // The parse fails with a JsonException, which ReadSettingsAsync catches and turns into
        // null.
        File.WriteAllText(SettingsFile("Tests.Broken"), "{ not json");

        Assert.Null(await new SettingsUtil<TestSettings>("Tests.Broken").ReadSettingsAsync());
    }

    [Fact]
    public async Task WatchCallsBackWithRewrittenValues()
    {
        var path = SettingsFile("Tests.Watch");
        // Written before Watch starts, so only the later rewrite should reach the callback.
        File.WriteAllText(path, """{"Interval": 1}""");
        var changed = new TaskCompletionSource<TestSettings?>();
        new SettingsUtil<TestSettings>("Tests.Watch").Watch(settings =>
        {
            // TrySetResult, because one write can raise several watcher events and the callback
            // may run more than once.
            changed.TrySetResult(settings);
            return Task.CompletedTask;
        }, 50);

        File.WriteAllText(path, """{"Interval": 2, "Name": "rewritten"}""");

        // Waits at most ten seconds for the debounced read (50 ms of quiet) before failing.
        var result = await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(2, result!.Interval);
        Assert.Equal("rewritten", result.Name);
    }

    [Fact]
    public void LogErrorWritesLevelMessageAndException()
    {
        Logger.InitializeLogger("Tests");
        var logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Toolbox", "Logs", "Tests.log");

        // LogError writes "message: exception", and the exception's text includes its own message
        // "disk gone".
        Logger.LogError("Reading failed", new InvalidOperationException("disk gone"));

        // The log is appended across runs, so any matching line passes.
        Assert.Contains(File.ReadAllLines(logFile),
            line => line.Contains("ERROR") && line.Contains("Reading failed") && line.Contains("disk gone"));
    }
}
