/*
 * Runs a single-instance overlay that shows host information. OnStartup claims a named mutex and
 * exits if another instance already holds it. Application_Startup then loads OverlaySettings,
 * registers a change watcher and starts a timer. Both the watcher and the timer call
 * UpdateOverlay, which builds the entries on the calling thread and passes every window change to
 * the UI thread through Dispatcher. The _settings field is shared: the watcher replaces it and
 * each timer tick reads it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LibCommon;
using System;
using Timer = System.Timers.Timer;

namespace Overlay;

public sealed partial class App : IDisposable
{
    /// <summary>
    /// One window instance for the app's lifetime; UpdateOverlay shows, hides and refills it
    /// instead of creating new windows.
    /// </summary>
    private static readonly OverlayWindow OverlayWindow = new();
    private bool _disposed;
    /// <summary>
    /// Held from startup until exit, so later launches see createdNew as false.
    /// </summary>
    private Mutex? _instanceMutex;
    private OverlaySettings? _settings;
    private SettingsUtil<OverlaySettings>? _settingsUtil;
    private Timer? _timer;


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    ///     Ensures singleton behaviour by exiting when another instance is already running.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        Logger.InitializeLogger("Overlay");
        // The Local\ prefix scopes the mutex to the current session. initiallyOwned true makes
        // this process its owner when the mutex is created here.
        _instanceMutex = new Mutex(true, @"Local\Pixera_Toolbox_Overlay_InstanceMutex", out var createdNew);

        if (!createdNew)
        {
            Logger.LogWarning("Another instance of the Overlay is already running. Exiting.");
            Environment.Exit(0);
            return;
        }

        ParentAttacher.CloseWithParent();

        // Log unhandled exceptions
        AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
        {
            var exception = (Exception)args.ExceptionObject;
            Logger.LogError("Unhandled exception", exception);
        };

        base.OnStartup(e);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _instanceMutex?.ReleaseMutex();
        _instanceMutex?.Dispose();
        _timer?.Stop();

        base.OnExit(e);
    }

    private void Dispose(bool disposing)
    {
        if (_disposed) return;

        if (disposing)
        {
            // Dispose managed resources here
            _instanceMutex?.ReleaseMutex();
            _instanceMutex?.Dispose();
            _timer?.Stop();
        }

        // Mark the object as disposed
        _disposed = true;
    }

    /// <summary>
    /// Yields entries lazily in a fixed order: hostname, network, displays, Pixera, OS version,
    /// with the same empty newline instance between sections as a spacer. For example, Components
    /// ["network"] gives the hostname, a spacer, one line per NIC address, then a final spacer,
    /// because the spacer before the Pixera section is yielded whatever is selected.
    /// </summary>
    private static IEnumerable<OverlayEntry> GenerateEntries(OverlaySettings overlayConfig)
    {
        // "all" turns on every optional section; the hostname is added in every case.
        var showAll = overlayConfig.Components.Contains("all");
        OverlayEntry newline = new();

        #region Hostname

        var hostname = Dns.GetHostName();
        yield return new OverlayEntry { Text = hostname };
        Logger.LogDebug("Hostname: " + hostname);

        #endregion

        #region Nics

        if (showAll || overlayConfig.Components.Contains("network"))
        {
            yield return newline;
            foreach (var nic in Nic.GetNics())
            {
                var nicLine = nic.Name + ": " + nic.Ipv4;
                yield return new OverlayEntry { Text = nicLine };
                Logger.LogDebug(nicLine);
            }
        }

        #endregion

        #region Displays

        if (showAll || overlayConfig.Components.Contains("display"))
        {
            yield return newline;
            foreach (var display in Display.GetDisplays())
            {
                var displayLine = $"{display.Name}: {display.Width} x {display.Height}";
                yield return new OverlayEntry { Text = displayLine };
                Logger.LogDebug(displayLine);
            }
        }

        #endregion

        #region Pixera

        yield return newline;
        if (showAll || overlayConfig.Components.Contains("pixera"))
        {
            var pixeraVersion = Pixera.GetDefaultVersion();
            if (pixeraVersion != null)
            {
                string pixeraLine = "Pixera: " + pixeraVersion;
                yield return new OverlayEntry { Text = pixeraLine };
                Logger.LogDebug(pixeraLine);
            }
        }

        #endregion

        #region OS

        if (showAll || overlayConfig.Components.Contains("os-version"))
        {
            var osVersion = Pixera.GetOsVersion();
            if (osVersion != null)
            {
                string osLine = "OS Version: " + osVersion;
                yield return new OverlayEntry { Text = osLine };
                Logger.LogDebug(osLine);
            }
        }
        #endregion
    }

    private void UpdateOverlay(OverlaySettings config)
    {
        // Hiding returns before any entries are built, so a hidden overlay does no lookups.
        if (config.IsHidden)
        {
            Dispatcher.Invoke(() =>
            {
                if (!OverlayWindow.IsVisible) return;
                Logger.LogInfo("Hiding overlay window");
                OverlayWindow.Hide();
            });
            return;
        }

        try
        {
            // ToList runs the lazy generator before dispatching. The lookups happen on the calling
            // thread, which is the timer's thread after startup, and the dispatcher receives only
            // a finished list.
            var entries = GenerateEntries(config).ToList();
            Dispatcher.Invoke(() =>
            {
                OverlayWindow.UpdateEntries(entries);
            });
        }
        catch (Exception e)
        {
            // A failure leaves the previous entries in place, and the window is still shown below.
            Logger.LogError("Error generating entries", e);
        }

        Dispatcher.Invoke(() =>
        {
            if (OverlayWindow.IsVisible) return;
            Logger.LogInfo("Showing overlay window");
            OverlayWindow.Show();
        });
    }

    private async void Application_Startup(object sender, StartupEventArgs e)
    {
        _settingsUtil = new SettingsUtil<OverlaySettings>("Overlay");
        _settings = await _settingsUtil.ReadSettingsAsync();

        _settingsUtil.Watch(settings =>
        {
            // A null result from the watcher keeps the previous settings.
            if (settings == null) return Task.CompletedTask;

            _settings = settings;
            UpdateOverlay(_settings);
            return Task.CompletedTask;
        }, 300);

        // Without initial settings, nothing is shown and no timer starts; only a later watcher
        // callback can show the overlay.
        if (_settings == null) return;
        UpdateOverlay(_settings);

        // System.Timers.Timer takes milliseconds, so the default UpdateInterval of 3000 refreshes
        // every three seconds.
        _timer = new Timer(_settings.UpdateInterval);
        _timer.Elapsed += (o, x) =>
        {
            UpdateOverlay(_settings);
            // Re-reading the interval after each update lets a changed UpdateInterval apply from
            // the next tick.
            _timer.Interval = _settings.UpdateInterval;
        };
        _timer.Start();
    }
}
