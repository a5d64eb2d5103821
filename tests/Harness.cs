// Test harness: the replacement server on a free loopback port (in this process), and the app
// started from its build output as its own process, the player fed from a script.
using System.Diagnostics;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

public sealed class TestServer : IDisposable
{
    readonly WebApplication app;
    public readonly string Url;
    public readonly string DataDir = Temp.Dir("server");

    public TestServer()
    {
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

public static class AppRun
{
    // Starts the app against the server with its persistent data in dataDir, feeds the player the
    // commands (then quit) and returns everything it printed.
    public static string Run(TestServer server, string dataDir, params string[] commands)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "App.dll"), "--home-url", server.Url, "--model-url", server.Url + "/model", "--data-dir", dataDir })
            info.ArgumentList.Add(arg);
        using Process process = Process.Start(info);
        Task<string> output = process.StandardOutput.ReadToEndAsync();
        Task<string> errors = process.StandardError.ReadToEndAsync();
        foreach (string command in commands)
            process.StandardInput.WriteLine(command);
        process.StandardInput.WriteLine("quit");
        process.StandardInput.Close();
        if (!process.WaitForExit(120000))
        {
            process.Kill(true);
            throw new TimeoutException("the app did not end:\n" + output.Result);
        }
        LastErrors = errors.Result;
        return output.Result;
    }

    public static string LastErrors = "";
}
