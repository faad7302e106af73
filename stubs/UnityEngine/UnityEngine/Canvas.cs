// Stand-in for Unity's Canvas: nothing is drawn, so forcing a layout update does nothing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
