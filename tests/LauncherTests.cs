using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

// One class: the launcher runs once at a time, so its tests must not run in parallel.
public class LauncherTests
{
    private readonly string _temp = Directory.CreateTempSubdirectory().FullName;

    private string SupportDir => Path.Combine(_temp, "ZallanexITSupport");

    private Process Launch(bool withPath = true)
    {
        // The test host runs under dotnet, which starts the launcher as well.
        var psi = new ProcessStartInfo(Environment.ProcessPath!, "ZallanexITRemoteSupport.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        psi.Environment["TMPDIR"] = _temp;
        if (!withPath)
            psi.Environment.Remove("PATH");
        return Process.Start(psi)!;
    }

    [Fact]
    public void StartsClientUnderSettingsNameAndRemovesFolderAfterSession()
    {
        using var launcher = Launch();
        string line = launcher.StandardOutput.ReadLine()!;
        Assert.Contains("rustdesk-host=remote.zallanex-it-services.example,key=", line);
        Assert.Contains(SupportDir + "/", line);

        launcher.StandardInput.WriteLine();
        launcher.WaitForExit();
        Assert.Equal(0, launcher.ExitCode);
        Assert.Empty(Directory.GetFileSystemEntries(SupportDir));
    }

    [Fact]
    public void SecondLaunchOnlySaysItRunsAlready()
    {
        using var first = Launch();
        first.StandardOutput.ReadLine();

        using var second = Launch();
        second.StandardInput.Close();
        string error = second.StandardError.ReadToEnd();
        second.WaitForExit();
        Assert.Contains("Zallanex IT Remote Support läuft bereits.", error);
        Assert.Single(Directory.GetDirectories(SupportDir));

        first.StandardInput.WriteLine();
        first.WaitForExit();
    }

    [Fact]
    public void FailedStartShowsErrorAndRemovesFolder()
    {
        using var launcher = Launch(withPath: false);
        string error = launcher.StandardError.ReadToEnd();
        launcher.WaitForExit();
        Assert.Contains("Remote Support konnte nicht gestartet werden.", error);
        Assert.Empty(Directory.GetFileSystemEntries(SupportDir));
    }

    [Fact]
    public void IntegrityCheckAcceptsEmbeddedClientOnlyUnchanged()
    {
        Assembly launcher = Assembly.Load("ZallanexITRemoteSupport");
        MethodInfo verify = launcher.GetType("Program")!
            .GetMethod("VerifySha256", BindingFlags.NonPublic | BindingFlags.Static)!;
        string file = Path.Combine(_temp, "client");
        using (var output = File.Create(file))
            launcher.GetManifestResourceStream("ZallanexIT.RustDesk.exe")!.CopyTo(output);
        Assert.True((bool)verify.Invoke(null, new object[] { file })!);

        File.AppendAllText(file, "x");
        Assert.False((bool)verify.Invoke(null, new object[] { file })!);
    }
}
