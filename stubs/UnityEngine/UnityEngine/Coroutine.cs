// Stand-in for Unity's Coroutine: one running IEnumerator of a MonoBehaviour, stepped by EngineHost.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float wakeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool WaitsForEndOfFrame => routine.Current is WaitForEndOfFrame;

        /// <summary>
        /// Ready in the frame after its last step (or at that frame's end for WaitForEndOfFrame), and
        /// not before its WaitForSeconds is over.
        /// </summary>
        internal bool Ready(bool endOfFrame) => !done && WaitsForEndOfFrame == endOfFrame
            && (endOfFrame || frame < Time.frameCount) && Time.time >= wakeTime;

        /// <summary>
        /// An exception ends the coroutine and is logged.
        /// </summary>
        internal void Step()
        {
            frame = Time.frameCount;
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
            }
            wakeTime = !done && routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }
}
