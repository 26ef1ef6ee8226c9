/*
 * Runs the DongleInfo program as a child process and checks what it prints. DONGLE_DEVICES is set
 * for that process, and the DongleDriver splits it on ';', so two dongles are reported in this
 * order. The default output is expected to be indented JSON with camelCase keys. With --raw it is
 * expected to be compact JSON.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace Tests;

public class DongleInfoTests
{
    private static string RunDongleInfo(params string[] args)
    {
        // dotnet runs DongleInfo.dll from the test output directory, so that assembly must be
        // copied there.
        var startInfo = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true
        };
        startInfo.ArgumentList.Add("DongleInfo.dll");
        foreach (var arg in args) startInfo.ArgumentList.Add(arg);
        startInfo.Environment["DONGLE_DEVICES"] = "3-1234567;3-7654321";

        using var process = Process.Start(startInfo)!;
        // Reading all of stdout before WaitForExit keeps the child from blocking on a full pipe.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output;
    }

    [Fact]
    public void PrintsPluggedDonglesAsIndentedJson()
    {
        var expected = """
            [
              {
                "serialNumber": "3-1234567"
              },
              {
                "serialNumber": "3-7654321"
              }
            ]
            """;
        // ReplaceLineEndings turns the raw literal's line breaks into the platform's, and exactly
        // one trailing newline is expected.
        Assert.Equal(expected.ReplaceLineEndings() + Environment.NewLine, RunDongleInfo());
    }

    [Fact]
    public void RawPrintsCompactJsonWithoutTrailingNewline()
    {
        Assert.Equal("""[{"serialNumber":"3-1234567"},{"serialNumber":"3-7654321"}]""", RunDongleInfo("--raw"));
    }
}
