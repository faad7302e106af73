// Stand-in for Unity's PlayerPrefs: kept in memory for the process.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (ints)
            {
                return ints.TryGetValue(key, out int v) ? v : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (ints)
            {
                ints[key] = value;
            }
        }
    }
}
