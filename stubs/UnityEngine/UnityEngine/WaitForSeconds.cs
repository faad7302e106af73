// Stand-in for Unity's WaitForSeconds: resumes a coroutine once Time.time has advanced that far.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
