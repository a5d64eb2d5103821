// Test harness: the replacement server on a free loopback port (in this process), and the app
// started from its build output as its own process, the player fed commands on its input.
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

public sealed class TestServer : IDisposable
{
    readonly WebApplication app;
    public readonly string Url;
    public readonly string DataDir;

    // dataDir: a data folder prepared beforehand (the seed fills in only the files it lacks).
    public TestServer(string dataDir = null)
    {
        DataDir = dataDir ?? Temp.Dir("server");
        app = StandInServer.ServerMain.Build(new[] { "--urls", "http://127.0.0.1:0", "--data-dir", DataDir });
        app.Start();
        Url = app.Urls.First();
    }

    public void Dispose()
    {
        app.StopAsync().Wait();
    }
}

public static class Temp
{
    public static string Dir(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "mixgo-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(dir);
        return dir;
    }
}

// The app against the server with its persistent data in dataDir; commands go to the player as
// they are sent, and what it prints can be waited for.
public sealed class AppSession : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    readonly StringBuilder errors = new StringBuilder();
    int seen;

    // toHome: as a user does at start, past the advert (Skip) and, on a first launch, the intro (Skip);
    // args: more options for the app's start.
    public AppSession(TestServer server, string dataDir, bool toHome = true, params string[] args)
    {
        string cfg = Path.Combine(dataDir, "gxg", "ui", "user.cfg");
        bool first = !File.Exists(cfg) || SharpConfig.Configuration.LoadFromBinaryFile(cfg)["General"]["FirstLaunch"].IntValue == 1;
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = AppContext.BaseDirectory };
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "App.dll"), "--home-url", server.Url, "--model-url", server.Url + "/model", "--data-dir", dataDir }.Concat(args))
            info.ArgumentList.Add(arg);
        if (AppRun.Locale != null) info.Environment["LC_ALL"] = AppRun.Locale;
        process = Process.Start(info);
        process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        if (toHome) Send(first ? new[] { "tap Skip", "tap Skip" } : new[] { "tap Skip" });
    }

    public void Send(params string[] commands)
    {
        foreach (string command in commands)
            process.StandardInput.WriteLine(command);
    }

    // Waits until the output shows the pattern (after what earlier waits matched); returns its first group.
    public string WaitFor(string pattern)
    {
        for (Stopwatch watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 60; Thread.Sleep(50))
            lock (output)
            {
                Match m = new Regex(pattern).Match(output.ToString(), seen);
                if (m.Success) { seen = m.Index + m.Length; return m.Groups[1].Value; }
            }
        throw new TimeoutException(pattern + " not printed:\n" + output);
    }

    // Quits the player and returns everything it printed.
    public string End()
    {
        process.StandardInput.WriteLine("quit");
        process.StandardInput.Close();
        if (!process.WaitForExit(120000))
            process.Kill(true);
        process.WaitForExit();
        lock (errors) AppRun.LastErrors = errors.ToString();
        lock (output) return output.ToString();
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill(true);
        process.Dispose();
    }
}

public static class AppRun
{
    // Starts the app, feeds the player the commands (then quit) and returns what it printed; the
    // app's log (standard error) is left in LastErrors.
    public static string Run(TestServer server, string dataDir, params string[] commands)
    {
        using AppSession app = new AppSession(server, dataDir);
        app.Send(commands);
        return app.End();
    }

    // Per test: classes run in parallel.
    static readonly AsyncLocal<string> s_Errors = new AsyncLocal<string>();
    public static string LastErrors { get => s_Errors.Value ?? ""; set => s_Errors.Value = value; }

    // The phone's locale for the apps this test starts (e.g. "de_DE.UTF-8", a comma decimal separator).
    static readonly AsyncLocal<string> s_Locale = new AsyncLocal<string>();
    public static string Locale { get => s_Locale.Value; set => s_Locale.Value = value; }
}
