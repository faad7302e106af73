// Stand-in for Unity's MonoBehaviour: scripts whose Awake, OnEnable, Start, Update, OnDisable,
// OnDestroy and OnApplicationQuit the stand-in's loop (EngineHost) calls, and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        /// <summary>
        /// Runs the first step at once; refused (null) while the object is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineHost.coroutines.ForEach(c => c.done |= c.owner == this);
        }

        /// <summary>
        /// Awake on the first activation, then OnEnable or OnDisable as the active and enabled state
        /// changes; deactivation (or dying) also stops the coroutines.
        /// </summary>
        internal void Refresh(bool dying = false)
        {
            bool on = !dying && gameObject.activeInHierarchy;
            if (on && !awoken)
            {
                awoken = true;
                EngineHost.Send(this, "Awake");
                on = gameObject.activeInHierarchy;
            }
            bool want = on && enabled;
            if (want != live)
            {
                live = want;
                EngineHost.Send(this, want ? "OnEnable" : "OnDisable");
            }
            if (!on)
            {
                StopAllCoroutines();
            }
        }
    }
}
