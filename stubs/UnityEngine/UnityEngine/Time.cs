// Stand-in for Unity's Time: real seconds at the start of the frame, advanced by EngineHost.Frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
