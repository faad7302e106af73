/*
 * Runs the app headless: it picks a scene from the first argument, then drives the player loop
 * while a reader thread feeds standard-input lines into a shared queue. Each pass of the loop
 * advances one 1/60 step, plays at most one queued command through Execute and prints its answer.
 * End of input queues "quit", which leaves the loop, shuts the engine down and exits the process.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Does Unity's part for the app: builds the chosen scene, runs the player loop in real time and
/// plays the commands typed on standard input, one a line; end of input quits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "main";
        GameObject root = scene == "testbed" ? Scenes.TestBed() : scene == "samples" ? Scenes.Samples() : Scenes.Main();
        root.SetActive(true);

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.Add("quit");
        });
        // Background, so a thread blocked in ReadLine does not hold the process open.
        reader.IsBackground = true;
        reader.Start();

        while (true)
        {
            EngineHost.Run(1.0 / 60);
            // TryTake never blocks, so frames keep running while no input waits.
            if (lines.TryTake(out string line))
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                Console.WriteLine(Execute(line.Trim()));
            }
        }
        EngineHost.Quit();
        Console.WriteLine("bye");
        Environment.Exit(0);
    }

    /// <summary>
    /// Plays one command and returns its answer.
    /// </summary>
    static string Execute(string line)
    {
        // At most three words, so typed text keeps its spaces: "type name hello world" gives
        // words[2] = "hello world".
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        if (verb == "wait" && words.Length > 1)
        {
            // Invariant culture, so "0.5" parses the same under any locale.
            EngineHost.Run(double.Parse(words[1], CultureInfo.InvariantCulture));
            return "waited " + words[1];
        }
        if (verb == "key" && words.Length > 1)
        {
            // Case-insensitive, so "space" finds KeyCode.Space.
            EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
            return "key " + words[1];
        }
        if (verb == "show")
        {
            GameObject shown = words.Length > 1 ? EngineHost.Find(words[1]) : null;
            // With no name given, Show gets null.
            return words.Length > 1 && shown == null ? "not found: " + words[1] : EngineHost.Show(shown).TrimEnd();
        }
        if (words.Length < 2 || verb != "click" && verb != "rightclick" && verb != "type" && verb != "choose")
        {
            return "unknown command: " + line;
        }
        GameObject go = EngineHost.Find(words[1]);
        if (go == null)
        {
            return "not found: " + words[1];
        }
        // A choose with no index picks 0.
        bool done = verb == "type" ? EngineHost.Type(go, words.Length > 2 ? words[2] : "")
            : verb == "choose" ? EngineHost.Choose(go, int.Parse(words.Length > 2 ? words[2] : "0"))
            : EngineHost.Click(go, verb == "rightclick");
        return (done ? "ok " : "refused ") + line;
    }
}
