using System.Diagnostics;
using System.Text;

namespace Game.Tests;

/// <summary>Runs the game as a user does: the host example (stubs/UnityHost) in its own process, fed typed commands.</summary>
public sealed class HostRun : IDisposable
{
    readonly GameServerRun m_Server;

    /// <summary>server: the stand-in whose web part the code's HTTP addresses are sent to (UNITY_WWW_REDIRECT).</summary>
    public HostRun(GameServerRun server = null) => m_Server = server;

    public string DataPath { get; } = Directory.CreateTempSubdirectory("game-data-").FullName;

    /// <summary>The login form's sign-in, typed as a user does.</summary>
    public static string[] SignIn(string name, string password = "secret") => new[]
    {
        "wait 1",
        "type Login(Clone)/InputUserName.InputFieldItem " + name,
        "type Login(Clone)/InputPassword.InputFieldItem " + password,
        "call LoginScene.OnLoginClicked",
        "wait 2",
    };

    /// <summary>Starts the host, types the commands, then quit; gives everything it printed.</summary>
    public string Run(params string[] commands)
    {
        var host = Path.Combine(AppContext.BaseDirectory, "UnityHost.dll");
        var info = new ProcessStartInfo("dotnet", $"\"{host}\" --data \"{DataPath}\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
            WorkingDirectory = DataPath,
        };
        if (m_Server != null) info.Environment["UNITY_WWW_REDIRECT"] = m_Server.WwwRedirect;
        using var process = Process.Start(info)!;
        var output = new StringBuilder();
        process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        foreach (var command in commands) process.StandardInput.WriteLine(command);
        process.StandardInput.WriteLine("quit");
        process.StandardInput.Close();
        if (!process.WaitForExit(120_000)) process.Kill(true);
        process.WaitForExit();
        lock (output) return output.ToString();
    }

    public void Dispose()
    {
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
