using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LibCommon;

/// <summary>
/// Ties this process's lifetime to the process that started it. Windows only.
/// </summary>
public static class ParentAttacher
{
    private const int ProcessBasicInformationClass = 0;

    /// <summary>
    /// Ends this process when its parent exits, or at once if the parent is already gone.
    /// </summary>
    public static void CloseWithParent()
    {
        var info = new ProcessBasicInformation();
        using (var current = Process.GetCurrentProcess())
        {
            NtQueryInformationProcess(current.Handle, ProcessBasicInformationClass, ref info, Marshal.SizeOf(info), out _);
        }

        Process parent;
        try
        {
            parent = Process.GetProcessById(info.InheritedFromUniqueProcessId.ToInt32());
        }
        catch (ArgumentException)
        {
            // No process with that id is running any more.
            Environment.Exit(0);
            return;
        }

        parent.EnableRaisingEvents = true;
        parent.Exited += (_, _) => Environment.Exit(0);
        // The parent may have exited before the handler was attached.
        if (parent.HasExited) Environment.Exit(0);
    }

    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
        ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

    /// <summary>
    /// The PROCESS_BASIC_INFORMATION layout; only InheritedFromUniqueProcessId is read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessBasicInformation
    {
        public IntPtr ExitStatus;
        public IntPtr PebBaseAddress;
        public IntPtr AffinityMask;
        public IntPtr BasePriority;
        public IntPtr UniqueProcessId;
        public IntPtr InheritedFromUniqueProcessId;
    }
}
