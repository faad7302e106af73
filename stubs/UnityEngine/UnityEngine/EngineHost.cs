// Stand-in only, no Unity counterpart: the stand-in's host loop. It runs the frames of the player
// loop (Start, Update, coroutines, end of frame, Destroy) and plays the user's input for a host
// program and tests: clicks, typing, choices, keys, lookup by path and a listing of the scene.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static GameObject hovered;

        /// <summary>
        /// One frame: time from the real clock, pending Starts, Updates, coroutines, end-of-frame
        /// coroutines, then Destroy; the one-frame input is cleared at the end.
        /// </summary>
        public static void Frame()
        {
            Time.time = (float)clock.Elapsed.TotalSeconds;
            Time.frameCount++;
            foreach (var b in behaviours.ToArray())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b.live && b.started)
                {
                    Send(b, "Update");
                }
            }
            Resume(false);
            Resume(true);
            Flush();
            Input.Clear();
        }

        /// <summary>
        /// Frames at about 60 a second for that many seconds of real time (at least one frame).
        /// </summary>
        public static void Run(double seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                double next = clock.Elapsed.TotalSeconds + 1.0 / 60;
                Frame();
                double sleep = Math.Min(next, end) - clock.Elapsed.TotalSeconds;
                if (sleep > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(sleep));
                }
            }
            while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>
        /// OnApplicationQuit on the behaviours of active objects, then every object is destroyed
        /// (OnDisable, OnDestroy).
        /// </summary>
        public static void Quit()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
            Roots().ForEach(t => Object.Destroy(t.gameObject));
            Flush();
            hovered = null;
        }

        /// <summary>
        /// An object by a path of names from a root, inactive ones included; a segment "Name[N]"
        /// takes the Nth (from 0) of that name. Null when there is none.
        /// </summary>
        public static GameObject Find(string path) => Walk(Roots(), path)?.gameObject;

        /// <summary>
        /// The pointer moves onto the object (exit and enter handlers on the way), presses there
        /// (selection, mouse button down for one frame) and clicks: Button, Toggle and other pointer
        /// click handlers, then one more frame. False, after the move, when the object is inactive or
        /// not interactable.
        /// </summary>
        public static bool Click(GameObject go, bool right)
        {
            var over = go;
            while (over != null && !over.activeInHierarchy)
            {
                over = over.transform.parent?.gameObject;
            }
            Hover(over);
            var selectable = go.GetComponent<Selectable>();
            if (!go.activeInHierarchy || selectable != null && !selectable.IsInteractable())
            {
                return false;
            }
            EventSystem.current?.SetSelectedGameObject(go);
            Input.mouseDown[right ? 1 : 0] = true;
            Input.mousePosition = go.transform.position;
            Frame();
            var data = new PointerEventData(EventSystem.current)
            {
                button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
                position = Input.mousePosition,
            };
            for (var t = go.transform; t != null && go.activeInHierarchy; t = t.parent)
            {
                if (Execute<IPointerClickHandler>(t.gameObject, h => h.OnPointerClick(data)))
                {
                    break;
                }
            }
            Frame();
            return true;
        }

        /// <summary>
        /// Into a TMP_InputField: clears it, types each character (through its inputValidator when
        /// set), ends the edit, then one frame. False when it is inactive, disabled or not
        /// interactable.
        /// </summary>
        public static bool Type(GameObject go, string text)
        {
            var field = go.GetComponent<TMP_InputField>();
            if (!Usable(field))
            {
                return false;
            }
            EventSystem.current?.SetSelectedGameObject(go);
            Guard(() => field.text = "");
            foreach (char ch in text)
            {
                Guard(() => field.Append(ch));
            }
            Guard(() => field.onEndEdit.Invoke(field.text));
            Frame();
            return true;
        }

        /// <summary>
        /// Sets a TMP_Dropdown's value, then one frame; false when it cannot be used.
        /// </summary>
        public static bool Choose(GameObject go, int n)
        {
            var dropdown = go.GetComponent<TMP_Dropdown>();
            if (!Usable(dropdown))
            {
                return false;
            }
            Guard(() => dropdown.value = n);
            Frame();
            return true;
        }

        /// <summary>
        /// The key is down during the next frame, which runs.
        /// </summary>
        public static void Key(KeyCode key)
        {
            Input.keysDown.Add(key);
            Frame();
        }

        /// <summary>
        /// One line per active object under root (all active roots when null), indented by depth:
        /// the name, then any text, image colour (#RRGGBBAA), toggle, dropdown value and
        /// interactable state, then the local rotation (euler angles) and scale where not the
        /// identity.
        /// </summary>
        public static string Show(GameObject root)
        {
            var sb = new StringBuilder();
            foreach (var t in root ? new List<Transform> { root.transform } : Roots())
            {
                Describe(t, 0, sb);
            }
            return sb.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(t.name);
            foreach (var c in t.gameObject.components)
            {
                string text = (c as Text)?.text ?? (c as TMP_Text)?.text ?? (c as TMP_InputField)?.text;
                if (text != null)
                {
                    sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                }
                if (c is Image image)
                {
                    var k = image.color;
                    sb.Append(" #").Append(Hex(k.r)).Append(Hex(k.g)).Append(Hex(k.b)).Append(Hex(k.a));
                }
                if (c is Toggle toggle)
                {
                    sb.Append(" isOn=").Append(toggle.isOn);
                }
                if (c is TMP_Dropdown dropdown)
                {
                    sb.Append(" value=").Append(dropdown.value);
                }
                if (c is Selectable s)
                {
                    sb.Append(" interactable=").Append(s.interactable);
                }
            }
            if (Math.Abs(t.localRotation.w) < 1 - 1e-6f)
            {
                sb.Append(" rotation=").Append(Triple(t.localRotation.eulerAngles));
            }
            var scale = t.localScale;
            if (scale.x != 1 || scale.y != 1 || scale.z != 1)
            {
                sb.Append(" scale=").Append(Triple(scale));
            }
            sb.Append('\n');
            foreach (var child in t.children)
            {
                Describe(child, depth + 1, sb);
            }
        }

        static bool Usable(Selectable s) => s != null && s.isActiveAndEnabled && s.IsInteractable();

        static string Triple(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", v.x, v.y, v.z);

        static string Hex(float v) => ((int)Math.Round(Math.Max(0, Math.Min(1, v)) * 255)).ToString("X2");

        static List<Transform> Roots() => objects.Where(g => g.transform.parent == null && !g.destroyed).Select(g => g.transform).ToList();

        internal static Transform Walk(IEnumerable<Transform> level, string path)
        {
            Transform found = null;
            foreach (var part in path.Split('/'))
            {
                string name = part;
                int n = 0, open = part.IndexOf('[');
                if (open > 0 && part.EndsWith("]"))
                {
                    name = part.Substring(0, open);
                    n = int.Parse(part.Substring(open + 1, part.Length - open - 2));
                }
                found = level.Where(t => t.name == name).Skip(n).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.children;
            }
            return found;
        }

        /// <summary>
        /// Exit handlers from the old pointer object up to the common parent, then enter handlers.
        /// </summary>
        static void Hover(GameObject target)
        {
            var old = Chain(hovered);
            var now = Chain(target);
            var data = new PointerEventData(EventSystem.current);
            old.Except(now).ToList().ForEach(g => Execute<IPointerExitHandler>(g, h => h.OnPointerExit(data)));
            now.Except(old).ToList().ForEach(g => Execute<IPointerEnterHandler>(g, h => h.OnPointerEnter(data)));
            hovered = target;
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (var t = go ? go.transform : null; t != null; t = t.parent)
            {
                list.Add(t.gameObject);
            }
            return list;
        }

        /// <summary>
        /// Calls the handlers on the object's active and enabled components, each guarded; true when
        /// there was one.
        /// </summary>
        static bool Execute<T>(GameObject go, Action<T> call)
        {
            var handlers = go.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            handlers.ForEach(h => Guard(() => call(h)));
            return handlers.Count > 0;
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.Ready(endOfFrame))
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Destroys what Destroy queued: OnDisable, then OnDestroy on what was awake, then the
        /// objects count as null and leave their parent.
        /// </summary>
        static void Flush()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch.Where(o => o))
                {
                    if (o is GameObject go)
                    {
                        go.SetActive(false);
                        Kill(go);
                        go.transform.parentTr?.children.Remove(go.transform);
                    }
                    else if (o is Component c && !(c is Transform))
                    {
                        (c as MonoBehaviour)?.Refresh(true);
                        Kill(c);
                        c.gameObject.components.Remove(c);
                    }
                }
            }
        }

        static void Kill(GameObject go)
        {
            go.components.ToList().ForEach(c => Kill(c));
            go.transform.children.ForEach(t => Kill(t.gameObject));
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
                b.StopAllCoroutines();
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Calls the script's parameterless method of that name, if it has one; an exception is
        /// logged.
        /// </summary>
        internal static void Send(object target, string method)
        {
            var type = target.GetType();
            string key = type.AssemblyQualifiedName + ":" + method;
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                }
                methods[key] = m;
            }
            try
            {
                m?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
