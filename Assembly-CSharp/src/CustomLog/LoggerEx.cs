using System;
using UnityEngine;

namespace CustomLog
{
    /// <summary>
    /// The app's log, written to the engine's console.
    /// </summary>
    public static class LoggerEx
    {
        public static void LogInfo(string message)
        {
            Debug.Log(message);
        }

        public static void LogException(Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}
