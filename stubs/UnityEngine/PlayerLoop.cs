// Stand-in for the Unity engine's player loop: the messages it sends by reflection (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines, fixed steps with
// the physics step, end-of-frame destroys, and Instantiate's cloning of a prefab tree.
// RunFrame and Reset are host-only calls: Unity's own player loop drives a real game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives one frame in this order: Starts, fixed steps each followed by the physics step,
    /// Starts again, Update, coroutines, LateUpdate, OnGUI, then queued destroys. Each message is
    /// called by reflection on every started behaviour that is enabled on an active object. Cloner
    /// builds the copied tree first, then copies serialized fields with references remapped into
    /// that tree, and then wakes the clone.
    /// </summary>
    public static class PlayerLoop
    {
        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<Object> pendingDestroys = new List<Object>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;

        /// <summary>Exceptions thrown by the game's messages and coroutines (Unity logs and goes on).</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>Runs one frame of the given real seconds.</summary>
        public static void RunFrame(float realSeconds)
        {
            Time.BeginFrame(realSeconds);
            RunStarts();
            fixedAccumulator += realSeconds * Time.timeScale;
            // Caps catch-up at 20 fixed steps a frame, where Unity limits catch-up by
            // Time.maximumDeltaTime instead.
            for (int steps = 0; fixedAccumulator >= Time.fixedDeltaTime - 1e-7f && steps < 20; steps++)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.EndFixedSteps();
            RunStarts();
            Send("Update");
            StepCoroutines();
            Send("LateUpdate");
            // Runs once per frame here; Unity can call OnGUI several times a frame, once per GUI
            // event.
            Send("OnGUI");
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Unloads every object and puts the engine's static state back to a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            exceptions.Clear();
            fixedAccumulator = 0f;
            Time.Reset();
            Input.EndFrame();
            Input.SetMouseButton(false);
            Screen.width = 1280;
            Screen.height = 720;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            PlayerPrefs.UseFile(null);
            Resources.Clear();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return gameObjects.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>().ToArray());
        }

        static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.awoken && !mb.started && Running(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Running(mb)) Call(mb, message);
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo method;
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, message), out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                // An IEnumerator returned by a message such as Start is discarded, so its body
                // never runs; Unity runs a Start that returns IEnumerator as a coroutine.
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            exceptions.Add(e);
            Console.WriteLine("exception: " + e);
        }

        /// <summary>Awake (once) and OnEnable for a behaviour whose object is active in the hierarchy.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>()) Wake(mb);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Disable(mb);
                StopCoroutines(mb);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else Disable(mb);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Transform t) o = t.gameObject;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.Skip(1).ToArray()) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = go.transform.destroyed = true;
                gameObjects.Remove(go);
                return;
            }
            if (o is MonoBehaviour mb)
            {
                Disable(mb);
                StopCoroutines(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            if (o is Component component) component.gameObject.components.Remove(component);
            o.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner) co.stopped = true;
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.stopped || co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) continue;
                if (IsWaiting(co)) continue;
                Advance(co);
            }
            coroutines.RemoveAll(co => co.stopped || co.done || co.owner.destroyed);
        }

        static bool IsWaiting(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.time < co.resumeAt;
                case WWW www: return !www.isDone;
                case Coroutine other: return !other.done && !other.stopped;
                default: return false;
            }
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.stopped) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                co.waitingFor = top.Current;
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (top.Current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                return;
            }
            co.done = true;
        }
    }

    /// <summary>
    /// Instantiate: every component is a new instance of its type with its serialized fields copied
    /// (public or [SerializeField], and all of the engine's own); references into the cloned tree
    /// point at the clones, [Serializable] plain values are copied, assets are shared.
    /// </summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(GameObject, GameObject)>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                CopyFields(from.transform, to.transform, map, 0);
                for (int i = 1; i < from.components.Count; i++) CopyFields(from.components[i], to.components[i], map, 0);
            }
            if (parent != null) clone.transform.SetParent(parent, false);
            if (clone.activeInHierarchy) PlayerLoop.Activate(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            Transform t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var clone = new GameObject(source.name, t) { layer = source.layer, tag = source.tag };
            clone.SetActiveSilently(source.activeSelf);
            map[source] = clone;
            map[source.transform] = t;
            pairs.Add((source, clone));
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.parentTransform = t;
                t.children.Add(childClone.transform);
            }
            return clone;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            return f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    object value;
                    if (Convert(f.GetValue(from), f.FieldType, map, depth, out value)) f.SetValue(to, value);
                }
            }
        }

        static bool Convert(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (value == null || type.IsValueType || value is string) return true;
            if (value is Object o)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            if (depth > 10) return false;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (!Convert(array.GetValue(i), element, map, depth + 1, out item)) return false;
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object entry in (IList)value)
                {
                    object item;
                    if (!Convert(entry, element, map, depth + 1, out item)) return false;
                    copy.Add(item);
                }
                result = copy;
                return true;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
