// Stand-in for Unity's Application: the persistent data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// UNITY_PERSISTENT_DATA_PATH when set, else ~/.config/unity3d/DefaultCompany/Player;
        /// created when missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".config", "unity3d", "DefaultCompany", "Player");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
