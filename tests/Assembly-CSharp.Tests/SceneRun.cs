using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using static HelperFixture;

/// <summary>
/// The main scene as Player.exe builds and starts it, with the real helper beside it: two
/// supported sensors (one with a low battery) and one other device; the user config starts with
/// tips on and Angleasy01 paired to the head.
/// </summary>
public class SceneRun : IDisposable
{
    public const string View = "Main/MainView/";
    public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    public readonly StringBuilder HelperOutput = new StringBuilder();
    public GameObject Root;
    Process helper;

    public SceneRun() : this(Scenes.Main)
    {
    }

    internal SceneRun(Func<GameObject> scene)
    {
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Folder);
        File.WriteAllText(Path.Combine(Folder, "userconfig.save"), "{\"showTips\":true,\"deviceSegmentPair\":[{\"deviceName\":\"Angleasy01\",\"bodyIndex\":0}]}");
        Start(scene());
    }

    /// <summary>
    /// Starts the helper, activates the scene's root and runs its first frames.
    /// </summary>
    public void Start(GameObject root)
    {
        helper = StartHelper("Angleasy01:80,Kapture02:15,Other03:40", line => { lock (HelperOutput) HelperOutput.AppendLine(line); });
        Root = root;
        root.SetActive(true);
        Until(() => Printed("Named Pipe Created"));
        EngineHost.Run(0.2);
    }

    public bool Printed(string line)
    {
        lock (HelperOutput)
        {
            return HelperOutput.ToString().Contains(line);
        }
    }

    public static GameObject Find(string path) => EngineHost.Find(View + path);

    public static T Get<T>(string path) => Find(path).GetComponent<T>();

    public static bool Click(string path, bool right = false) => EngineHost.Click(Find(path), right);

    public static bool Type(string path, string text) => EngineHost.Type(Find(path), text);

    public static bool Active(string path) => Find(path).activeInHierarchy;

    public static string Text(string path) => Get<TMPro.TMP_Text>(path)?.text ?? Get<TMPro.TMP_InputField>(path).text;

    public static Color Colour(string path) => Get<UnityEngine.UI.Image>(path).color;

    public static bool Interactable(string path) => Get<UnityEngine.UI.Selectable>(path).interactable;

    /// <summary>
    /// The texts of the "Name" labels of a list's items, in their order.
    /// </summary>
    public static string[] Names(string path) => Find(path).transform.Cast<Transform>().Select(t => t.Find("Name").GetComponent<TMPro.TMP_Text>().text).ToArray();

    /// <summary>
    /// Quits as Unity does, then stops the helper if closing the pipes did not end it.
    /// </summary>
    public void Quit()
    {
        EngineHost.Quit();
        if (!helper.WaitForExit(3000))
        {
            helper.Kill();
        }
    }

    public void Dispose()
    {
        Quit();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        Directory.Delete(Folder, true);
    }
}
