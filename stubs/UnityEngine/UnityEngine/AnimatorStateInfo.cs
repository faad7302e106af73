// Stand-in for Unity's AnimatorStateInfo: the playing state's speed.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float speed)
        {
            this.speed = speed;
        }

        public float speed { get; }
    }
}
