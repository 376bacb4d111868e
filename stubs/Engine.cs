// Stand-in for the Unity engine's player loop: one thread, one frame at a time, driven by the host.
// A frame: scene loads due, Start, one physics step, Update, coroutines, UniTask continuations,
// tweens, then deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<(AsyncOperation op, int frame)> operations = new List<(AsyncOperation, int)>();
        internal static readonly List<(TaskCompletionSource<bool> tcs, int frame)> yields = new List<(TaskCompletionSource<bool>, int)>();
        internal static readonly List<(TaskCompletionSource<bool> tcs, double due)> delays = new List<(TaskCompletionSource<bool>, double)>();
        internal static readonly List<(TaskCompletionSource<bool> tcs, Func<bool> until)> waits = new List<(TaskCompletionSource<bool>, Func<bool>)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly FrameContext context = new FrameContext();
        internal static bool makingAsset;
        internal static double now;
        public static int frameCount { get; private set; }

        /// <summary>A new play session: every object, queue and stand-in state is dropped.</summary>
        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var go in objects.ToArray()) DestroyNow(go);
            QFramework.ArchitectureRegistry.DeinitAll();
            objects.Clear(); toDestroy.Clear(); operations.Clear(); yields.Clear(); delays.Clear(); waits.Clear();
            coroutines.Clear(); context.queue.Clear(); DG.Tweening.DOTween.tweens.Clear();
            Physics.pairs.Clear(); Resources.cache.Clear(); Input.Reset();
            // A fixed seed makes every session's random rolls repeat, unlike Unity, which seeds
            // differently at each start.
            Random.InitState(0);
            now = 0; frameCount = 0;
            SceneManager.active = default;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            frameCount++;
            now += Time.deltaTime;
            var ready = new List<TaskCompletionSource<bool>>();
            foreach (var o in operations.Where(o => o.frame < frameCount).ToArray())
            {
                operations.Remove(o);
                o.op.action?.Invoke();
                ready.Add(o.op.tcs);
            }
            foreach (var c in Live().Where(c => !c.started)) { c.started = true; Send(c, "Start"); }
            // FixedUpdate and the physics step run exactly once a frame here; Unity runs them zero
            // or more times a frame on its fixed timestep.
            foreach (var c in Live().Where(c => c.started)) Send(c, "FixedUpdate");
            Physics.Step();
            foreach (var c in Live().Where(c => c.started)) Send(c, "Update");
            foreach (var co in coroutines.ToArray()) co.Step();
            // UniTask continuations
            while (context.queue.Count > 0) context.queue.Dequeue()();
            foreach (var y in yields.Where(y => y.frame < frameCount).ToArray()) { yields.Remove(y); ready.Add(y.tcs); }
            foreach (var d in delays.Where(d => d.due <= now + 1e-6).ToArray()) { delays.Remove(d); ready.Add(d.tcs); }
            foreach (var r in ready) r.TrySetResult(true);
            foreach (var w in waits.ToArray())
            {
                try { if (!w.until()) continue; waits.Remove(w); w.tcs.TrySetResult(true); }
                catch (Exception e) { waits.Remove(w); w.tcs.TrySetException(e); }
            }
            while (context.queue.Count > 0) context.queue.Dequeue()();
            DG.Tweening.DOTween.Step(Time.deltaTime);
            foreach (var o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Components of active scene objects that get messages, awake and enabled.</summary>
        internal static List<Component> Live() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray())
                .Where(c => c.awoken && c.isActiveAndEnabled).ToList();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message as Unity does; an exception is logged and the loop goes on.</summary>
        internal static object Send(Component c, string message, params object[] args)
        {
            var m = Method(c.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Awake(Component c)
        {
            if (c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c.isActiveAndEnabled && !c.gameObject.destroyed) Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Awake(c);
            foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Destroy(Object o)
        {
            if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is Component c && !(o is Transform))
            {
                if (c.destroyed) return;
                if (c.awoken) Send(c, "OnDestroy");
                c.Kill();
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (o as GameObject) ?? (o as Transform)?.gameObject;
            if (go == null) { if (o != null) o.destroyed = true; return; }
            if (go.destroyed) return;
            var all = Hierarchy(go).ToList();
            foreach (var g in all)
                foreach (var comp in g.components.ToArray())
                    if (comp.awoken) Send(comp, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var comp in g.components) comp.Kill();
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.SetParent(null, false);
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToArray().SelectMany(t => Hierarchy(t.gameObject)));

        internal static void LoadScene(string name)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(go);
            SceneManager.active = new Scene { name = name };
            SceneManager.Loaded();
        }

        /// <summary>Clones a hierarchy with its components' serialized fields, pointing references
        /// inside the hierarchy at the clones.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = (original as GameObject) ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            makingAsset = true;
            GameObject clone;
            try { clone = CloneTree(source, map); }
            finally { makingAsset = false; }
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) Serializer.CopyFields(from, (Component)pair.Value, map);
            clone.name = source.name + "(Clone)";
            foreach (var g in Hierarchy(clone)) { g.isAsset = false; objects.Add(g); }
            clone.transform.SetParent(parent, false);
            Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelf = source.activeSelf;
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }
    }

    /// <summary>Runs awaited continuations on the frame loop's thread.</summary>
    internal class FrameContext : SynchronizationContext
    {
        internal readonly Queue<Action> queue = new Queue<Action>();
        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
    }

    public class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Step()
        {
            if (owner == null || !owner.gameObject.activeInHierarchy) { Engine.coroutines.Remove(this); return; }
            if (Engine.now + 1e-6 < resumeAt) return;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { Engine.coroutines.Remove(this); return; }
            // Any yielded value other than WaitForSeconds, including another coroutine or an
            // AsyncOperation, resumes on the next frame; Unity waits for a yielded coroutine or
            // operation to finish.
            resumeAt = routine.Current is WaitForSeconds w ? Engine.now + w.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
