// Stand-in for the Unity engine's player loop, scene loading and prefab instancing. A host calls
// EngineLoop.Step(dt) once a frame. Building a scene or a prefab wires the serialized fields as a
// saved scene would (see Wire). Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Func<bool>> tweens = new List<Func<bool>>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int building, buildingAsset;

        /// <summary>Where the engine says what a run would hear or see happen: scenes, sounds, music.</summary>
        public static event Action<string> Log;
        internal static void Say(string s) => Log?.Invoke(s);

        /// <summary>As in the engine, a script's exception is reported and the frame goes on.</summary>
        static void Fail(Exception e)
        {
            Say("error: " + e.Message);
            Console.Error.WriteLine(e);
        }

        /// <summary>Clears every object and the time; a new run (or test) starts from nothing.</summary>
        public static void Reset()
        {
            foreach (var o in objects)
            {
                o.destroyed = true;
                foreach (var c in o.components) c.destroyed = true;
            }
            objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); tweens.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.EndFrame();
            Resources.cache.Clear();
            Log = null;
        }

        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null && !o.destroyed).ToList();

        /// <summary>
        /// A frame here sends only Start, Update and LateUpdate and steps coroutines and tweens.
        /// Unlike Unity, no FixedUpdate, physics or OnGUI pass is ever run, so code placed in those
        /// methods never executes under this stub.
        /// </summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            var list = Behaviours();
            foreach (var b in list)
                if (b.isActiveAndEnabled && b.awakened && !b.started && !b.destroyed) { b.started = true; Send(b, "Start"); }
            foreach (var b in list)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "Update");
            foreach (var co in coroutines.ToList())
                if (!co.done && co.frame != Time.frameCount && Ready(co)) Resume(co);
            coroutines.RemoveAll(c => c.done);
            tweens.RemoveAll(t => !t());
            foreach (var b in list)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "LateUpdate");
            EndOfFrame();
            Input.EndFrame();
        }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (var o in objects.ToList())
                foreach (var c in o.components)
                    if (c is Behaviour b) list.Add(b);
            return list;
        }

        internal static void AddTween(Func<bool> step) => tweens.Add(step);

        static void EndOfFrame()
        {
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var o in queue)
            {
                if (o is GameObject go) Kill(go);
                else if (o is Component c && !c.destroyed && c.go != null)
                {
                    if (c is Behaviour b && b.awakened && b.enabled && c.go.activeInHierarchy) Send(b, "OnDisable");
                    c.go.components.Remove(c);
                    c.destroyed = true;
                    if (c is Behaviour bb) Send(bb, "OnDestroy");
                }
            }
            if (SceneManager.pending != null)
            {
                var name = SceneManager.pending;
                SceneManager.pending = null;
                foreach (var root in Roots)
                    if (!root.dontDestroy) Kill(root);
                SceneManager.Build(name);
            }
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) ActiveChanged(go, false);
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            go.transform.parentT?.children.Remove(go.transform);
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is Behaviour b && b.awakened) Send(b, "OnDestroy");
            }
            objects.Remove(go);
        }

        internal static void Destroy(Object o)
        {
            if (!ReferenceEquals(o, null) && !destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        internal static void Send(Behaviour b, string message)
        {
            var t = b.GetType();
            if (!messages.TryGetValue((t, message), out var m))
            {
                for (var k = t; k != null && m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                    m = k.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(t, message)] = m;
            }
            try
            {
                m?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Fail(e.InnerException);
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is Behaviour b && !b.awakened)
            {
                b.awakened = true;
                Send(b, "Awake");
                if (b.enabled && b.go.activeInHierarchy && !b.destroyed) Send(b, "OnEnable");
            }
        }

        /// <summary>The object's active state in the hierarchy changed: wake, enable or disable what it carries.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building > 0) return;
            foreach (var c in go.components.ToList())
            {
                if (!(c is Behaviour b)) continue;
                if (nowActive)
                {
                    if (!b.awakened) Awaken(b);
                    else if (b.enabled) Send(b, "OnEnable");
                }
                else if (b.awakened && b.enabled)
                {
                    Send(b, "OnDisable");
                    if (b is MonoBehaviour mb) StopCoroutines(mb);
                }
            }
            foreach (var child in go.transform.children.ToList())
                if (child.go.active) ActiveChanged(child.go, nowActive);
        }

        internal static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset) return;
            foreach (var c in go.components)
                if (c is T t) list.Add(t);
            foreach (var child in go.transform.children)
                Collect(child.go, list, includeInactive);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner) co.done = true;
        }

        static bool Ready(Coroutine co)
        {
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return false; }
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.until;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= co.until;
                case Coroutine other: return other.done;
                // Any other yielded value, such as WaitForEndOfFrame or WaitForFixedUpdate, is
                // treated like null and resumes on the next frame's coroutine pass. Unity instead
                // resumes those at the end of the frame or after the physics step.
                default: return true;
            }
        }

        static void Resume(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.done = true;
                    Fail(e);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) co.until = Time.unscaledTime + r.seconds;
                return;
            }
        }

        // ---- building scenes and prefabs ----

        static bool IsArt(Type t) => t == typeof(Sprite) || t == typeof(Font) || t == typeof(AudioClip) || typeof(RuntimeAnimatorController).IsAssignableFrom(t);
        static bool IsSceneObject(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (var k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        /// <summary>Builds a root object carrying the given components, wired as a saved scene would be.</summary>
        public static GameObject Build(string name, IEnumerable<Type> types, bool asset = false)
        {
            building++;
            if (asset) buildingAsset++;
            var go = new GameObject(name);
            var comps = types.Select(t => go.AddComponent(t)).ToList();
            foreach (var c in comps) Wire(c, new List<Component>(comps));
            if (asset) buildingAsset--;
            building--;
            if (!asset) Activate(go);
            return go;
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Awaken(c);
            foreach (var child in go.transform.children.ToList()) Activate(child.go);
        }

        static void Wire(Component c, List<Component> chain)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.IsDefined(typeof(HideInInspector))) continue;
                var ft = f.FieldType;
                var value = f.GetValue(c);
                if (IsArt(ft))
                {
                    if (value == null) f.SetValue(c, Resources.Placeholder(ft, f.Name));
                }
                else if (IsSceneObject(ft))
                {
                    if (value == null) f.SetValue(c, Make(ft, f.Name, c.go, chain));
                }
                else if (ft.IsArray && IsSceneObject(ft.GetElementType()))
                {
                    if (value == null || ((Array)value).Length == 0)
                    {
                        var arr = Array.CreateInstance(ft.GetElementType(), 1);
                        arr.SetValue(Make(ft.GetElementType(), f.Name, c.go, chain), 0);
                        f.SetValue(c, arr);
                    }
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSceneObject(ft.GetGenericArguments()[0]))
                {
                    var list = (IList)(value ?? Activator.CreateInstance(ft));
                    if (list.Count == 0 && Make(ft.GetGenericArguments()[0], f.Name, c.go, chain) is object e) list.Add(e);
                    f.SetValue(c, list);
                }
            }
        }

        static object Make(Type t, string name, GameObject parent, List<Component> chain)
        {
            if (t != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(t))
                foreach (var a in chain)
                    if (t.IsInstanceOfType(a)) return a;
            // A singleton (a static field of its own type) is made once, in its own scene or prefab.
            if (t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == t))
                return null;
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            if (t == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(t)) return child.transform;
            var comp = child.AddComponent(t);
            Wire(comp, new List<Component>(chain) { comp });
            return comp;
        }

        /// <summary>Object.Instantiate: copies the hierarchy, pointing references inside it at the copies.</summary>
        internal static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            building++;
            var copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform))
                    foreach (var f in c.GetType().Namespace?.StartsWith("UnityEngine") == true ? EngineFields(c.GetType()) : SerializedFields(c.GetType()))
                        if (Copied(f.FieldType))
                            f.SetValue(c, Remap(f.GetValue(pair.Key), map));
            building--;
            Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { active = src.active };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.SetParent(parent, false);
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)go.transform;
            dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.localRotation = st.localRotation;
            dt.anchoredPosition = st.anchoredPosition; dt.sizeDelta = st.sizeDelta; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot;
            foreach (var c in src.components)
                if (!(c is Transform))
                {
                    var nc = go.AddComponent(c.GetType());
                    if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                    map[c] = nc;
                }
            foreach (var child in src.transform.children)
                CopyTree(child.go, go.transform, map);
            return go;
        }

        /// <summary>An engine component's own state: text, colour, sprite and the rest.</summary>
        static IEnumerable<FieldInfo> EngineFields(Type t)
        {
            for (var k = t; k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) yield return f;
        }

        /// <summary>What the engine serializes and so copies: plain values, objects, and arrays and lists of them; a dictionary is not.</summary>
        static bool Copied(Type t)
        {
            if (t.IsArray) return Copied(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copied(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(Remap(e, map));
                return copy;
            }
            // An instance of a serializable class, alone or as an element of a list or array, is
            // returned as it is. The clone's field therefore points at the same instance as the
            // original's. Unity instead serializes such a value and gives the clone its own copy.
            return v;
        }
    }

}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>();
        internal static string pending;
        static Scene active;

        /// <summary>What the host registers: a scene is a list of root component types.</summary>
        public static void Register(string name, params Type[] roots) => scenes[name] = roots;

        /// <summary>Loads at the end of the frame, as the engine does.</summary>
        public static void LoadScene(string name) => pending = name;

        /// <summary>After the scene's objects woke, before their Start.</summary>
        public static event Action<Scene> sceneLoaded;

        internal static void Build(string name)
        {
            active = new Scene { name = name };
            EngineLoop.Say("scene " + name);
            // A name that was never registered still gives an empty scene, after EndOfFrame has
            // already destroyed every root not marked dontDestroy. Unity instead reports an error
            // and keeps the current scene.
            foreach (var t in scenes.TryGetValue(name, out var roots) ? roots : Type.EmptyTypes)
                EngineLoop.Build(t.Name, new[] { t });
            sceneLoaded?.Invoke(active);
        }

        internal static void Reset()
        {
            pending = null;
            sceneLoaded = null;
        }
    }
}
