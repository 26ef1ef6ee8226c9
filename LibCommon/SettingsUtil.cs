using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LibCommon;

/// <summary>
/// Reads and watches the settings file &lt;LocalApplicationData&gt;/Toolbox/&lt;name&gt;.json.
/// </summary>
public class SettingsUtil<T> where T : class, new()
{
    private static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };
    private readonly string _folder;
    private readonly string _filePath;
    private readonly object _debounceLock = new();
    private CancellationTokenSource? _debounce;
    private FileSystemWatcher? _watcher;

    public SettingsUtil(string settingsName)
    {
        _folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Toolbox");
        _filePath = Path.Combine(_folder, settingsName + ".json");
    }

    /// <summary>
    /// No file gives T's defaults; a file that can't be read or parsed gives null.
    /// </summary>
    public async Task<T?> ReadSettingsAsync()
    {
        if (!File.Exists(_filePath)) return new T();

        try
        {
            await using var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return await JsonSerializer.DeserializeAsync<T>(stream, Options);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
        {
            Logger.LogWarning($"Could not read settings file {_filePath}: {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// Whenever the file is created, changed or replaced, waits until it has been quiet for delay
    /// milliseconds, reads it again and awaits onChanged with the result.
    /// </summary>
    public void Watch(Func<T?, Task> onChanged, int delay)
    {
        Directory.CreateDirectory(_folder);
        _watcher = new FileSystemWatcher(_folder, Path.GetFileName(_filePath));
        _watcher.Created += OnFileEvent;
        _watcher.Changed += OnFileEvent;
        _watcher.Renamed += OnFileEvent;
        _watcher.EnableRaisingEvents = true;

        async void OnFileEvent(object sender, FileSystemEventArgs e)
        {
            CancellationTokenSource debounce;
            lock (_debounceLock)
            {
                _debounce?.Cancel();
                debounce = _debounce = new CancellationTokenSource();
            }

            try
            {
                await Task.Delay(delay, debounce.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            await onChanged(await ReadSettingsAsync());
        }
    }
}
