using System;
using System.IO;

namespace LibCommon;

public static class Logger
{
    /// <summary>
    /// Calls come from timer and watcher threads too, so each line is written under this lock.
    /// </summary>
    private static readonly object WriteLock = new();
    private static string? _logFile;

    /// <summary>
    /// Logs go to &lt;LocalApplicationData&gt;/Toolbox/Logs/&lt;appName&gt;.log. Until this is called,
    /// nothing is written.
    /// </summary>
    public static void InitializeLogger(string appName)
    {
        var folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Toolbox", "Logs");
        Directory.CreateDirectory(folder);
        _logFile = Path.Combine(folder, appName + ".log");
    }

    public static void LogDebug(string message) => Write("DEBUG", message);

    public static void LogInfo(string message) => Write("INFO", message);

    public static void LogWarning(string message) => Write("WARNING", message);

    public static void LogError(string message, Exception exception) => Write("ERROR", $"{message}: {exception}");

    private static void Write(string level, string message)
    {
        lock (WriteLock)
        {
            if (_logFile == null) return;
            File.AppendAllText(_logFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
        }
    }
}
