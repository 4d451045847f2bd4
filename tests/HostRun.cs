using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

/// <summary>
/// Runs the host (Host.dll, built beside the tests) as its own process, so the game's static
/// singletons start clean: a fresh save folder (removed after) unless one is given, the shipped
/// resources, the given settings (SLOTS_* variables) and the script as stdin. Out is what `show` printed, Log the game's
/// log, SavedUser the user as last saved (the newest of the rotating save files).
/// </summary>
sealed class HostRun
{
    public string Out, Log;
    public JsonElement SavedUser;

    Process host;
    System.Threading.Tasks.Task<string> log, output;
    string save, shown = "";

    public static HostRun Run(string script, params (string Name, string Value)[] settings)
    {
        HostRun run = Start(settings);
        run.output = run.host.StandardOutput.ReadToEndAsync();
        run.host.StandardInput.Write(script);
        return run.Stop();
    }

    /// <summary>The host started and left waiting for commands: Screen runs some, Stop ends it.</summary>
    public static HostRun Start(params (string Name, string Value)[] settings)
    {
        var run = new HostRun();
        // a save folder given in the settings is kept for a later run; otherwise a fresh one is made and removed
        run.save = settings.FirstOrDefault(s => s.Name == "SLOTS_SAVE").Value ?? Folder();
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetTempPath(),
        };
        foreach (string name in start.Environment.Keys.Where(k => k.StartsWith("SLOTS_")).ToList())
            start.Environment.Remove(name);
        start.Environment["SLOTS_RESOURCES"] = Path.Combine(Workbooks.Root, "002_Engine", "Resources");
        start.Environment["SLOTS_SAVE"] = run.save;
        foreach (var s in settings)
            start.Environment[s.Name] = s.Value;
        run.host = Process.Start(start);
        run.log = run.host.StandardError.ReadToEndAsync();
        return run;
    }

    /// <summary>Runs the commands, then `show`, and gives back what it printed (up to the usage line
    /// that the unknown command after it prints), so the next commands can follow the screen.</summary>
    public string Screen(string commands)
    {
        host.StandardInput.Write(commands + "show\nend\n");
        host.StandardInput.Flush();
        string screen = "", line;
        while (!(line = host.StandardOutput.ReadLine()).StartsWith("commands:"))
            screen += line + "\n";
        shown += screen;
        return screen;
    }

    public HostRun Stop()
    {
        host.StandardInput.Close();
        Out = shown + (output ?? host.StandardOutput.ReadToEndAsync()).Result;
        host.WaitForExit();
        host.Dispose();
        Log = log.Result;
        if (Directory.Exists(save))
            SavedUser = Directory.GetFiles(save, "User*.dat").Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement)
                .OrderBy(d => d.GetProperty("Saved").GetDateTime()).Last().GetProperty("Data").Clone();
        foreach (string dir in made.Where(Directory.Exists))
            Directory.Delete(dir, true);
        made.Clear();
        return this;
    }

    static readonly System.Collections.Generic.List<string> made = new System.Collections.Generic.List<string>();

    static string Folder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "hostrun-" + Guid.NewGuid().ToString("N"));
        made.Add(dir);
        return dir;
    }

    /// <summary>
    /// A resources folder for the next run (SLOTS_RESOURCES): the shipped workbooks, with some
    /// replaced by the tests' own, e.g. ("SlotMachineConfigs/Jungle", "JungleBonus") puts
    /// tests/Data/JungleBonus.bytes in place of the shipped Jungle machine.
    /// </summary>
    public static string Resources(params (string Path, string Test)[] replaced)
    {
        string dir = Folder(), shipped = Path.Combine(Workbooks.Root, "002_Engine", "Resources");
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        foreach (var r in replaced)
            File.Copy(Path.Combine(Workbooks.Root, "tests", "Data", r.Test + ".bytes"), Path.Combine(dir, r.Path + ".bytes"), true);
        return dir;
    }

    /// <summary>
    /// A content-server folder for the next run (SLOTS_CONTENT) serving these addresses.
    /// </summary>
    public static string Content(params (string Url, byte[] Data)[] files)
    {
        string dir = Folder();
        foreach (var f in files)
        {
            var url = new Uri(f.Url);
            string to = Path.Combine(dir, url.Host + Uri.UnescapeDataString(url.AbsolutePath));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.WriteAllBytes(to, f.Data);
        }
        return dir;
    }

    /// <summary>The screens `show` printed, in order.</summary>
    public string[] Screens => ("\n" + Out).Split("\n== ").Skip(1).ToArray();

    /// <summary>What a screen shows at a path (a text's text or a sprite's name), or null.</summary>
    public static string Shown(string screen, string path) =>
        screen.Split('\n').Where(l => l.StartsWith(path + " = ") && !l.EndsWith("<button>")).Select(l => l.Substring(path.Length + 3).Trim('"', '[', ']')).FirstOrDefault();
}
