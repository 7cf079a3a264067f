using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

/// <summary>
/// Lightweight Windows launcher that extracts the embedded RustDesk client to a
/// unique temp directory, starts it with Windows-native shell execution, waits
/// for the user session to end, and removes the temp files on exit.
/// </summary>
static class Program
{
    private const string RustDeskFileName =
        "rustdesk-host=remote.zallanex-it-services.example,key=YOUR_SERVER_PUBLIC_KEY,.exe";

    private const string ResourceName = "ZallanexIT.RustDesk.exe";
    private const string ExpectedSha256 =
        "e1d11fdcd4413d53fc87dcc91a64fb899bce50475b0ab7a3671fdaac8124f61f";

    private const string MutexName = "ZallanexITRemoteSupport";

    [DllImport("user32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
    private static extern int MessageBoxW(
        IntPtr hWnd, string text, string caption, uint type);

    static void Main()
    {
        using var singleInstance = new Mutex(true, MutexName, out bool createdNew);
        if (!createdNew)
        {
            ShowInfo("Zallanex IT Remote Support läuft bereits.");
            return;
        }

        string tempDir = Path.Combine(
            Path.GetTempPath(),
            "ZallanexITSupport",
            Guid.NewGuid().ToString("N"));

        string tempFile = Path.Combine(tempDir, RustDeskFileName);

        try
        {
            Directory.CreateDirectory(tempDir);
            ExtractRustDesk(tempFile);

            if (!VerifySha256(tempFile))
                throw new InvalidOperationException(
                    "Die Integritätsprüfung der Support-Anwendung ist fehlgeschlagen.");

            var psi = new ProcessStartInfo
            {
                FileName = tempFile,
                UseShellExecute = true,
                WorkingDirectory = tempDir
            };

            using Process? proc = Process.Start(psi);
            if (proc is null)
                throw new InvalidOperationException(
                    "Die Support-Anwendung konnte nicht gestartet werden.");

            proc.WaitForExit();
        }
        catch (Exception ex)
        {
            ShowError(
                "Remote Support konnte nicht gestartet werden.\n\n"
                + ex.Message);
        }
        finally
        {
            Cleanup(tempDir);
        }
    }

    /// <summary>
    /// Reads the embedded RustDesk binary from the launcher's own manifest stream
    /// and writes it to <paramref name="destination"/>.
    /// </summary>
    private static void ExtractRustDesk(string destination)
    {
        var assembly = Assembly.GetExecutingAssembly();

        using Stream stream = assembly.GetManifestResourceStream(ResourceName)
            ?? throw new InvalidOperationException(
                "Die eingebettete Support-Anwendung wurde nicht gefunden.");

        using var output = new FileStream(
            destination, FileMode.CreateNew, FileAccess.Write, FileShare.None);

        stream.CopyTo(output);
    }

    private static bool VerifySha256(string filePath)
    {
        using var stream = File.OpenRead(filePath);
        byte[] hash = SHA256.HashData(stream);
        string actual = Convert.ToHexString(hash);
        return actual.Equals(ExpectedSha256, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Removes the temporary directory with a few retries.  RustDesk may take a
    /// moment to release file handles after process exit.
    /// </summary>
    private static void Cleanup(string tempDir)
    {
        if (!Directory.Exists(tempDir))
            return;

        for (int i = 0; i < 5; i++)
        {
            try { Directory.Delete(tempDir, true); break; }
            catch { Thread.Sleep(500); }
        }
    }

    private static void ShowInfo(string message)
        => MessageBoxW(IntPtr.Zero, message, "Zallanex IT Services", 0x40u);

    private static void ShowError(string message)
        => MessageBoxW(IntPtr.Zero, message, "Zallanex IT Services", 0x10u);
}
