// The start: registers the game's scenes and prefabs, loads the first scene and runs the game on the
// virtual clock from typed commands, one a line (README). Log lines go to stderr, `show` to stdout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StandIns;
using UnityEngine;

/// <summary>
/// Reads option pairs, points the resources folder at a real folder, registers the scenes and
/// machine prefabs and loads PreLobby. It then runs one typed command per line until end of input,
/// "quit" or a quit request from the game, and finally calls ApplicationQuit. Run picks a command
/// by its word and word count. A malformed command prints the command list, and any other exception
/// is logged so the loop goes on.
/// </summary>
static class Program
{
    const string Commands = "commands: press NAME [SECONDS] | drag X0 Y0 X1 Y1 SECONDS | key NAME | wait SECONDS | link URL | show | quit";

    static readonly Dictionary<string, Action<string>> Options = new Dictionary<string, Action<string>>
    {
        { "--resources", v => Settings.ResourcesFolder = v },
        { "--content", v => Settings.ContentFolder = v },
        { "--save", v => Settings.SaveFolder = v },
        { "--facebook", v => Settings.FacebookFile = v },
        { "--tango", v => Settings.TangoFile = v },
        { "--ads", v => Settings.AdsFile = v },
        { "--seed", v => Player.SeedRandom(int.Parse(v)) },
    };

    static int Main(string[] args)
    {
        // Options come in name and value pairs; a trailing name with no value is never read, and
        // an unknown name prints the options and exits with 2.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (!Options.ContainsKey(args[i]))
            {
                Console.WriteLine("options: " + string.Join(" VALUE | ", Options.Keys) + " VALUE");
                return 2;
            }
            Options[args[i]](args[i + 1]);
        }
        // Resolved after parsing, so a folder given with --resources is searched for as well as
        // the default.
        Settings.ResourcesFolder = FindFolder(Settings.ResourcesFolder);

        Scenes.Register();
        Machines.Register();
        Player.LoadScene("PreLobby");

        string line;
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Run(words);
            }
            catch (UsageException)
            {
                Console.WriteLine(Commands);
            }
            catch (Exception e)
            {
                // as Unity does: the exception goes to the log and the game goes on
                Debug.LogError("Exception: " + e);
            }
        }
        Player.ApplicationQuit();
        return 0;
    }

    sealed class UsageException : Exception
    {
    }

    static float Number(string word)
    {
        float value;
        // Parsed with the invariant culture, so "0.5" reads the same in every locale; an
        // unparsable number prints the command list.
        if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) throw new UsageException();
        return value;
    }

    static void Run(string[] w)
    {
        // Dispatches on word and count: "press Spin 0.5" becomes "press/3", which holds the item
        // for 0.5 seconds of virtual time before releasing it. A name that finds no button still
        // advances one frame.
        switch (w[0] + "/" + w.Length)
        {
            case "press/2":
            case "press/3":
                tk2dUIItem item = Shown.Button(w[1]);
                if (item != null && w.Length == 2)
                {
                    Tk2d.Click(item);
                }
                else if (item != null)
                {
                    Tk2d.Hold(item);
                    Player.Run(Number(w[2]));
                    Tk2d.Release(item);
                }
                Player.Frame();
                break;
            case "drag/6":
                Player.Drag(Number(w[1]), Number(w[2]), Number(w[3]), Number(w[4]), Number(w[5]));
                break;
            case "key/2":
                KeyCode key;
                if (!Enum.TryParse(w[1], true, out key)) throw new UsageException();
                Player.PressKey(key);
                Player.Frame();
                break;
            case "wait/2":
                Player.Run(Number(w[1]));
                break;
            case "link/2":
                // The link is delivered, the app is resumed, and then one frame runs.
                DeepLink.Deliver(w[1]);
                Player.ApplicationPause(false);
                Player.Frame();
                break;
            case "show/1":
                Shown.Show();
                break;
            default:
                throw new UsageException();
        }
    }

    /// <summary>A relative folder that is not under the working folder is looked for above the program's own.</summary>
    static string FindFolder(string folder)
    {
        // Starts at the program's folder and climbs toward the root; a folder that exists where
        // given, or a rooted path, skips the loop and comes back unchanged. With base /a/b/bin/
        // and "Res", /a/b/bin/Res is tried first, then /a/b/Res.
        for (string dir = AppContext.BaseDirectory; !Directory.Exists(folder) && !Path.IsPathRooted(folder) && dir != null; dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\')))
        {
            if (Directory.Exists(Path.Combine(dir, folder)))
            {
                return Path.Combine(dir, folder);
            }
        }
        return folder;
    }
}
