using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs game code in a fresh AppDomain, as a new start of the game: the singletons start afresh, and
// persistentDataPath is a folder of the run's own (or the one given, to see progress survive a restart).
public class GameRun : MarshalByRefObject
{
    public static string NewDataDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Runs body in a fresh domain and gives back all it printed.
    public static string Play(Action body, string dataDir = null, string script = null)
    {
        var dir = dataDir ?? NewDataDir();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
        var domain = AppDomain.CreateDomain("game", null, setup);
        domain.SetData("script", script);
        try
        {
            var run = (GameRun)domain.CreateInstanceAndUnwrap(typeof(GameRun).Assembly.FullName, typeof(GameRun).FullName);
            return run.Run(body);
        }
        finally
        {
            AppDomain.Unload(domain);
            if (dataDir == null) Directory.Delete(dir, true);
        }
    }

    // Starts the game through the host and types the script's lines, then quits.
    public static string Play(string script, string dataDir = null)
    {
        return Play(PlayScript, dataDir, script);
    }

    static void PlayScript() { Host.Program.Start(); Type((string)AppDomain.CurrentDomain.GetData("script")); Host.Program.Stop(); }

    public static void Type(string lines)
    {
        foreach (var line in lines.Split('\n'))
            if (!Host.Program.Execute(line)) break;
    }

    // No exception, no refused host command, no error but the ones the game logs as written.
    public static string AssertClean(string log, params string[] allowedErrors)
    {
        Assert.DoesNotContain("[Exception]", log);
        Assert.DoesNotContain("[Host]", log.Replace("[Host] the game quit", ""));
        var rest = log;
        foreach (var e in allowedErrors) rest = rest.Replace("[Error] " + e, "");
        Assert.DoesNotContain("[Error]", rest);
        return log;
    }

    string Run(Action body)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        try { body(); }
        catch (Exception e) { output.WriteLine("[Exception] " + e); }
        return output.ToString();
    }
}
