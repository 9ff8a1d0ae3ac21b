// Stand-in for the engine's (UnityEngine) runtime: object lifecycles and messages, frames,
// coroutines, copies (Instantiate), deferred destruction and scene loads, plus Host, the few
// members by which example/ and tests/ play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> delayed = new List<(Object, float)>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        internal static readonly List<Exception> exceptions = new List<Exception>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static int loading, frame, order;
        internal static int? sceneToLoad;

        internal static bool IsLive(GameObject go)
        {
            if (go == null) return false;
            Transform t = go.transform;
            while (t.parentTransform != null) t = t.parentTransform;
            return !t.gameObject.isAsset;
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            c.order = order++;
            go.components.Add(c);
            components.Add(c);
        }

        // ---- Messages ----

        private static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            found = Array.Empty<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var declared = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).ToArray();
                if (declared.Length > 0) { found = declared; break; }
            }
            return methods[(type, name)] = found;
        }

        internal static bool Has(Component c, string name) => Methods(c.GetType(), name).Length > 0;

        internal static void Send(Component c, string name, params object[] args)
        {
            var candidates = Methods(c.GetType(), name);
            MethodInfo m = candidates.FirstOrDefault(x => x.GetParameters().Length == args.Length)
                ?? candidates.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // ---- Lifecycle ----

        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enabledCalled && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Enable(Behaviour b)
        {
            b.enabledCalled = true;
            b.EngineEnable();
            if (b is MonoBehaviour) Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            b.enabledCalled = false;
            if (b is MonoBehaviour) Send(b, "OnDisable");
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var g in Tree(go))
            {
                foreach (var c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb) StopAll(mb);
                    if (c is Behaviour b && b.enabledCalled) Disable(b);
                }
            }
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            if (loading > 0 || !IsLive(go) || go.destroyed) return;
            bool active = go.activeInHierarchy;
            if (active && !wasActive) Activate(go);
            else if (!active && wasActive) Deactivate(go);
        }

        private static void StopAll(MonoBehaviour mb)
        {
            foreach (var c in coroutines)
                if (c.owner == mb) c.finished = true;
        }

        // ---- Destruction ----

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            if (t > 0) delayed.Add((obj, Time.time + t));
            else toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (IsLive(go) && go.activeInHierarchy) Deactivate(go);
                var tree = Tree(go).ToList();
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) StopAll(mb);
                if (c is Behaviour b && b.enabledCalled) Disable(b);
                if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        private static void Sweep()
        {
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.finished);
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogException(new InvalidOperationException(
                    $"Coroutine couldn't be started because the game object '{owner.name}' is inactive!"));
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.finished = true; return; }
            }
            catch (Exception e)
            {
                c.finished = true;
                Debug.LogException(e);
                return;
            }
            c.waitFrame = frame;
            c.waitUntil = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
        }

        private static bool Ready(Coroutine c)
        {
            if (frame <= c.waitFrame) return false;
            switch (c.routine.Current)
            {
                case WaitForSeconds _: return Time.time >= c.waitUntil - 1e-5f;
                case CustomYieldInstruction y: return !y.keepWaiting;
                // A yielded Coroutine, like any other object, resumes on the next frame here;
                // Unity instead waits for a yielded coroutine to finish.
                default: return true;
            }
        }

        // ---- Copies ----

        internal static Object Instantiate(Object original, Transform parent, Vector3? position)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (loading == 0 && IsLive(copy)) Activate(copy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.activeSelfValue = source.activeSelfValue;
            copy.transform.localPosition = source.transform.localPosition;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttributes().Any(a =>
                        a is SerializeField || a.GetType().Name == "OdinSerializeAttribute")))
                        yield return f;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                // A delegate is copied by reference, still bound to the original's targets; Unity
                // does not serialize delegates, so its copy keeps the field's initial value.
                case Delegate _: return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.IsValueType || (type.IsSerializable && type.Assembly != typeof(object).Assembly))
            {
                object result = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, result, map);
                return result;
            }
            return value;
        }

        // ---- Frames ----

        internal static void Step()
        {
            frame++;
            // Each frame lasts exactly 1/60 second before timeScale in this stub, unlike Unity,
            // where frame length varies from frame to frame.
            Time.deltaTime = Host.FrameLength * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Host.FrameLength;
            Input.BeginFrame();

            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled && IsLive(mb.gameObject))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.started && !mb.destroyed && mb.isActiveAndEnabled && IsLive(mb.gameObject) && Has(mb, "Update"))
                    Send(mb, "Update");

            foreach (var c in coroutines.ToArray())
            {
                if (c.finished) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.finished = true; continue; }
                if (Ready(c)) Advance(c);
            }

            foreach (var a in components.OfType<Animator>().ToArray())
                if (!a.destroyed && a.isActiveAndEnabled && IsLive(a.gameObject)) a.Tick(Time.deltaTime);

            foreach (var source in components.OfType<AudioSource>())
                if (source.isPlaying && !AudioListener.pause && !source.destroyed) source.time += Host.FrameLength;

            // 2D physics steps once per frame here, after Update, coroutines and animators, using
            // the frame's deltaTime; Unity steps it in its fixed-timestep loop before Update.
            Physics2D.Step(Time.deltaTime);

            foreach (var d in delayed.Where(d => d.time <= Time.time + 1e-5f).ToArray())
            {
                delayed.Remove(d);
                toDestroy.Add(d.obj);
            }
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            Sweep();

            if (sceneToLoad.HasValue) LoadScene(sceneToLoad.Value);
            Input.EndFrame();
        }

        private static void LoadScene(int index)
        {
            sceneToLoad = null;
            foreach (var go in objects.Where(g => g.transform.parentTransform == null && !g.isAsset).ToArray()) DestroyNow(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            delayed.Clear();
            Physics2D.contacts.Clear();
            loading++;
            try { scenes[index](); }
            finally { loading--; }
            foreach (var go in objects.Where(g => g.transform.parentTransform == null && !g.isAsset).ToArray()) Activate(go);
            SceneManager.RaiseLoaded(new Scene());
            foreach (var op in pendingLoads) op.isDone = true;
            pendingLoads.Clear();
        }

        internal static void Pointer<T>(GameObject go, Action<T> call)
        {
            if (!Object.Alive(go) || !go.activeInHierarchy) return;
            foreach (var handler in go.components.OfType<T>().ToArray())
            {
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>What the host (example/ and tests/) uses to play the engine's part.</summary>
    public static class Host
    {
        /// <summary>Unscaled length of one frame in seconds.</summary>
        internal const float FrameLength = 1f / 60f;

        /// <summary>Exceptions that scripts threw inside messages and coroutines.</summary>
        public static IReadOnlyList<Exception> LoggedExceptions => Engine.exceptions;

        /// <summary>Each WWW request sent: its url and its body.</summary>
        public static readonly List<(string url, string body)> Requests = new List<(string, string)>();

        public static void RegisterScene(int buildIndex, Action build) => Engine.scenes[buildIndex] = build;

        /// <summary>A new prefab root: it and its children are an asset that gets no messages until copied.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isAsset = true };

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Step();
        }

        /// <summary>Holds a key down for the next frame.</summary>
        public static void Press(KeyCode key) => Input.Press(key);

        public static void Click(GameObject target) =>
            Engine.Pointer<IPointerClickHandler>(target, h => h.OnPointerClick(new PointerEventData()));
        public static void PointerDown(GameObject target) =>
            Engine.Pointer<IPointerDownHandler>(target, h => h.OnPointerDown(new PointerEventData()));
        public static void PointerUp(GameObject target) =>
            Engine.Pointer<IPointerUpHandler>(target, h => h.OnPointerUp(new PointerEventData()));

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var c in Engine.components.OfType<MonoBehaviour>().ToArray())
                if (!c.destroyed && Engine.IsLive(c.gameObject) && c.gameObject.activeInHierarchy) Engine.Send(c, "OnApplicationPause", paused);
        }

        /// <summary>A fresh engine and device: no objects, time at zero, nothing saved, signed out.</summary>
        public static void Reset()
        {
            foreach (var o in Engine.objects) o.destroyed = true;
            foreach (var c in Engine.components) c.destroyed = true;
            Engine.objects.Clear();
            Engine.components.Clear();
            Engine.coroutines.Clear();
            Engine.delayed.Clear();
            Engine.toDestroy.Clear();
            Engine.pendingLoads.Clear();
            Engine.exceptions.Clear();
            Engine.sceneToLoad = null;
            Engine.frame = 0;
            Physics2D.contacts.Clear();
            Requests.Clear();
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.Clear();
            SceneManager.ClearHandlers();
            PlayerPrefs.DeleteAll();
            AudioListener.pause = false;
            AudioListener.volume = 1;
            Random.InitState(0);
            Social.SignOut();
            GooglePlayGames.PlayGamesPlatform.Instance.Clear();
            Advertisements.Advertisement.Ready = false;
            Advertisements.Advertisement.Outcome = Advertisements.ShowResult.Finished;
            Analytics.AnalyticsEvent.Sent.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool finished;
        internal int waitFrame;
        internal float waitUntil;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
}
