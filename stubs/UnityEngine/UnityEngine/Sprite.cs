// Stand-in for Unity's Sprite: a blank placeholder image.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
