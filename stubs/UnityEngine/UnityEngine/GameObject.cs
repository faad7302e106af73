// Stand-in for Unity's GameObject: components, activation and the lifecycle that follows it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        Transform tr;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform { go = this };
            this.components.Add(tr);
            EngineHost.objects.Add(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => tr;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (tr.parentTr == null || tr.parentTr.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Refresh();
            }
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);

        /// <summary>
        /// Searches inactive objects too in this stub, unlike Unity, whose GetComponentInParent
        /// without includeInactive skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentTr)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds the required components first; a RectTransform replaces the Transform. On an object
        /// active in the hierarchy a MonoBehaviour gets Awake and OnEnable at once.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.required) == null)
                {
                    AddComponent(r.required);
                }
            }
            var c = Add(type);
            (c as MonoBehaviour)?.Refresh();
            return c;
        }

        internal Component Add(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(tr is RectTransform))
                {
                    var rt = new RectTransform { go = this };
                    rt.TakeOver(tr);
                    components[0] = rt;
                    tr.destroyed = true;
                    tr = rt;
                }
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            Cloner.FillDefaults(c);
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                EngineHost.behaviours.Add(b);
            }
            return c;
        }

        /// <summary>
        /// Brings every behaviour of this object and its children in line with activeInHierarchy.
        /// </summary>
        internal void Refresh()
        {
            foreach (var c in components.ToArray())
            {
                (c as MonoBehaviour)?.Refresh();
            }
            foreach (var child in tr.children.ToArray())
            {
                child.gameObject.Refresh();
            }
        }
    }
}
