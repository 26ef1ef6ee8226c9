/*
 * Reads host details from the registry: the Pixera version through the .avp file association, and
 * the OEM OS version string.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Overlay;

public static class Pixera
{
    /// <summary>
    /// Returns the product version of the pixera.exe of the DEFAULT/FIRST Pixera File registration, if exists.
    /// </summary>
    public static string? GetDefaultVersion()
    {
        // Looking up the file association registered for Windows Explorer
        using var avpKey = Registry.ClassesRoot.OpenSubKey(".avp", false);
        // The default value of .avp names the file type whose open command launches the program;
        // each missing step returns null.
        var pixeraFileType = avpKey?.GetValue("")?.ToString();
        if (pixeraFileType is null)
            return null;
        var key = pixeraFileType + @"\shell\open\command";
        using var commandKey = Registry.ClassesRoot.OpenSubKey(key, false);

        var command = commandKey?.GetValue("")?.ToString();
        if (command is null)
            return null;

        // Takes the quoted path that ends in pixera.exe; for example, "C:\Apps\pixera.exe" "%1"
        // gives C:\Apps\pixera.exe.
        var match = Regex.Match(command, @"""(?'path'.+pixera\.exe)""");
        if (!match.Success)
            return null;

        var exe = match.Groups["path"].Value;

        return File.Exists(exe) ? FileVersionInfo.GetVersionInfo(exe).ProductVersion : null;
    }

    public static string? GetOsVersion()
    {
        // The 64-bit view is opened explicitly, so a 32-bit process reads the same key as a 64-bit
        // one.
        using var baseKey =
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

        using var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation");
        // Null when the key or the OSVersion value is missing.
        return key?.GetValue("OSVersion")?.ToString();
    }
}
