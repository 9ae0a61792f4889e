using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Runs the start in a process of its own, as a player would: commands in, the screen's text out.
/// Each save folder is a fresh player unless a test reuses it.
/// </summary>
public static class Play
{
    public static string NewSave()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A port of this machine that nothing listens on: the game's time sync at the start finds no
    /// server there.
    /// </summary>
    public static readonly string NoTimeServer = "http://127.0.0.1:" + ServicesTests.FreePort() + "/time";

    public static string Run(string save, string commands, string language = null, string timeServer = null, string network = null)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = save,
        };
        start.Environment["GAME_SAVE_DIR"] = save;
        start.Environment["GAME_LANGUAGE"] = language ?? "English";
        start.Environment["GAME_TIME_SERVER"] = timeServer ?? NoTimeServer;
        start.Environment["GAME_NETWORK"] = network;
        using (var process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands.Split('\n').Select(l => l.Trim())) + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output + error.Result;
        }
    }

    /// <summary>
    /// The text after the last `show` command, the screen as it was then.
    /// </summary>
    public static string Screen(string output)
    {
        var i = output.LastIndexOf("> show\n", StringComparison.Ordinal);
        return i < 0 ? output : output.Substring(i);
    }

    /// <summary>
    /// The screen of each `show`, in order.
    /// </summary>
    public static string[] Screens(string output)
    {
        return output.Split("> show\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
    }

    /// <summary>
    /// The line that starts with this path on the screen, or null.
    /// </summary>
    public static string Line(string screen, string path)
    {
        return screen.Split('\n').FirstOrDefault(l => l == path || l.StartsWith(path + " "));
    }

    /// <summary>
    /// Changes the saved player with a plain text edit, as an earlier play would have left it.
    /// </summary>
    public static void EditSave(string save, Func<string, string> edit)
    {
        var file = Path.Combine(save, "userdata.bin");
        File.WriteAllText(file, edit(File.ReadAllText(file)));
    }
}
