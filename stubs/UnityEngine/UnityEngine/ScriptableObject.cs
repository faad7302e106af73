// Stand-in for Unity's ScriptableObject: a data object; CreateInstance runs Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillDefaults(o);
            EngineHost.Send(o, "Awake");
            EngineHost.Send(o, "OnEnable");
            return o;
        }
    }
}
