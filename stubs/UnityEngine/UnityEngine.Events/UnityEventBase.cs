// Stand-in for Unity's UnityEventBase: persistent listeners (the inspector's wiring, which
// Instantiate copies) called before runtime listeners (AddListener, never copied).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> persistent = new List<Delegate>();
        internal readonly List<Delegate> runtime = new List<Delegate>();

        /// <summary>
        /// Stand-in only: wiring as the inspector makes it. A listener whose target is a
        /// UnityEngine.Object inside an instantiated hierarchy is moved onto the copy; one whose
        /// target is destroyed is not called.
        /// </summary>
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);

        internal Delegate[] Calls() => persistent.Where(d => !(d.Target is Object o) || o).Concat(runtime).ToArray();
    }
}
