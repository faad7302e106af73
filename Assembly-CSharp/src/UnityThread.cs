using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, in the next Update.
/// </summary>
public class UnityThread : MonoBehaviour
{
    static UnityThread instance;
    static readonly List<Action> actions = new List<Action>();

    /// <summary>
    /// Makes the one object that carries this script; later calls do nothing. visible tells
    /// whether the object is meant to show in the scene's hierarchy.
    /// </summary>
    public static void initUnityThread(bool visible)
    {
        if (instance == null)
        {
            instance = new GameObject("UnityThread").AddComponent<UnityThread>();
        }
    }

    public static void executeInUpdate(Action action)
    {
        lock (actions)
        {
            actions.Add(action);
        }
    }

    /// <summary>
    /// Takes the queue under the lock and runs it outside, so an action may queue another one for
    /// the next frame.
    /// </summary>
    void Update()
    {
        Action[] pending;
        lock (actions)
        {
            pending = actions.ToArray();
            actions.Clear();
        }
        foreach (var action in pending)
        {
            action();
        }
    }
}
