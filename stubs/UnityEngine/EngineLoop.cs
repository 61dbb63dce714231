// Stand-in for the Unity player's frame loop (UnityEngine core module): Awake/OnEnable when a
// component is added or its object activated, Start before the first Update, FixedUpdate, Update,
// coroutines, LateUpdate, end-of-frame coroutines, then Destroy. The host (player/ or a test) calls
// RunFrame; nothing else drives it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Unity has no such class. Here frames run only when the host calls RunFrame, RunUntil or
    /// RunFor. Behaviours joins the list when a component is first awoken. Each pass iterates a
    /// Snapshot copy, so a message that adds or destroys components does not break the loop.
    /// Messages caches the method found for each type and name, including a failed lookup.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float time)> DestroyQueue = new List<(Object, float)>();
        private static readonly ConcurrentQueue<Action> MainThreadQueue = new ConcurrentQueue<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double _lastRealTime;

        /// <summary>Null: time follows the real clock. A value: each frame advances time by that
        /// many seconds, without sleeping (for tests).</summary>
        public static float? FixedStep { get; set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs an action on the frame loop's thread at the start of the next frame.</summary>
        public static void Post(Action action) => MainThreadQueue.Enqueue(action);

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            AdvanceTime();
            while (MainThreadQueue.TryDequeue(out var action)) Guard(action);
            SceneManager.ProcessPendingLoads();

            // Behaviours added by a Start get theirs before this frame's Update too.
            for (var starting = true; starting;)
            {
                starting = false;
                foreach (var b in Snapshot())
                {
                    if (Runs(b) && !b._started)
                    {
                        b._started = true;
                        starting = true;
                        SendMessage(b, "Start");
                    }
                }
            }
            // FixedUpdate runs exactly once per frame, whatever Time.fixedDeltaTime is, and
            // Time.deltaTime inside it is the frame's delta. Unity runs it zero or more times per
            // frame, at fixed steps.
            foreach (var b in Snapshot()) if (Runs(b) && b._started) SendMessage(b, "FixedUpdate");
            // Behaviours run in the order they were first awoken. That order follows
            // DefaultExecutionOrder only among components activated together, where Unity orders
            // all script types by it.
            foreach (var b in Snapshot()) if (Runs(b) && b._started) SendMessage(b, "Update");
            StepCoroutines(false);
            foreach (var b in Snapshot()) if (Runs(b) && b._started) SendMessage(b, "LateUpdate");
            StepCoroutines(true);
            ProcessDestroyQueue(false);
        }

        /// <summary>Runs frames until the condition holds or the (game) time runs out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            var end = Time.realtimeSinceStartup + maxSeconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup > end || QuitRequested) return condition();
                RunFrame();
                if (FixedStep == null) System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Runs frames for the given (game) time.</summary>
        public static void RunFor(float seconds)
        {
            var end = Time.time + seconds;
            RunUntil(() => Time.time >= end, seconds + 60f);
        }

        /// <summary>Tells every running behaviour that the application paused or resumed. The game's clock
        /// goes on from where it paused, as Unity caps the first frame's delta after a pause.</summary>
        public static void Pause(bool paused)
        {
            if (!paused) _lastRealTime = Clock.Elapsed.TotalSeconds;
            foreach (var b in Snapshot()) if (b._gameObject != null && b._gameObject.IsLive) SendMessage(b, "OnApplicationPause", paused);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            foreach (var b in Snapshot()) if (b._gameObject != null && b._gameObject.IsLive) SendMessage(b, "OnApplicationQuit");
            // As Unity does on quitting, the preferences are written to disk.
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        /// <summary>Destroys every scene and object and sets the clock back, so that a test starts afresh.</summary>
        public static void Reset()
        {
            SceneManager.UnloadAll();
            ProcessDestroyQueue(true);
            Behaviours.Clear();
            while (MainThreadQueue.TryDequeue(out _)) { }
            QuitRequested = false;
            Time.Reset();
            _lastRealTime = Clock.Elapsed.TotalSeconds;
        }

        private static List<MonoBehaviour> Snapshot() => Behaviours.ToList();

        private static bool Runs(MonoBehaviour b) => !b._destroyed && b.enabled && b._gameObject != null && b._gameObject.IsLive;

        private static void AdvanceTime()
        {
            var now = Clock.Elapsed.TotalSeconds;
            var delta = FixedStep ?? (float)(now - _lastRealTime);
            _lastRealTime = now;
            Time.Advance(delta, FixedStep != null);
        }

        private static void Guard(Action action)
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

        // Messages: the methods Unity calls by name, of any visibility, declared on the type or a base.
        internal static bool SendMessage(object target, string method, params object[] args)
        {
            var type = target.GetType();
            if (!Messages.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length && !m.IsGenericMethodDefinition);
                }
                Messages[(type, method)] = info;
            }
            if (info == null) return false;
            try
            {
                var result = info.Invoke(target, args);
                // Unity runs Start this way. Here every message method that returns an IEnumerator
                // is started as a coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        // Activation: Awake once, OnEnable/OnDisable as a component becomes live or stops being live.
        internal static void RefreshActivation(GameObject go)
        {
            var components = go.transform.SelfAndDescendants().SelectMany(t => t.gameObject._components.ToList()).ToList();
            foreach (var c in components.OrderBy(ExecutionOrder)) RefreshComponent(c);
        }

        internal static int ExecutionOrder(Component c) =>
            c.GetType().GetCustomAttributes(typeof(DefaultExecutionOrder), true).Cast<DefaultExecutionOrder>().FirstOrDefault()?.order ?? 0;

        internal static void RefreshComponent(Component c)
        {
            if (c._destroyed || c._gameObject == null) return;
            var live = c._gameObject.IsLive;
            if (live && !c._awoken)
            {
                c._awoken = true;
                if (c is MonoBehaviour mb) Behaviours.Add(mb);
                SendMessage(c, "Awake");
                live = !c._destroyed && c._gameObject.IsLive;
            }
            if (c is Behaviour b)
            {
                var want = live && b.enabled;
                if (want && !b._enabledCalled)
                {
                    b._enabledCalled = true;
                    SendMessage(b, "OnEnable");
                }
                else if (!want && b._enabledCalled)
                {
                    b._enabledCalled = false;
                    SendMessage(b, "OnDisable");
                }
            }
            if (!live && c is MonoBehaviour stopped && !c._gameObject.activeInHierarchy) stopped.StopAllCoroutines();
        }

        // Destroy: queued until the end of the frame.
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed || obj._destroyQueued) return;
            if (obj is Transform) throw new InvalidOperationException("Destroying the transform component is not permitted.");
            obj._destroyQueued = delay <= 0f;
            DestroyQueue.Add((obj, Time.time + delay));
        }

        private static void ProcessDestroyQueue(bool all)
        {
            var due = DestroyQueue.Where(d => all || d.time <= Time.time).ToList();
            foreach (var d in due)
            {
                DestroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var child in go.transform._children.ToList()) DestroyNow(child.gameObject);
                    foreach (var c in go._components.Where(c => !(c is Transform)).ToList()) DestroyNow(c);
                    if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                    else go._scene?.RemoveRoot(go);
                    go.transform._destroyed = true;
                    go._destroyed = true;
                    break;
                case Component c:
                    if (c is Behaviour b && b._enabledCalled)
                    {
                        b._enabledCalled = false;
                        SendMessage(b, "OnDisable");
                    }
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        Behaviours.Remove(mb);
                    }
                    if (c._awoken) SendMessage(c, "OnDestroy");
                    c._destroyed = true;
                    c._gameObject?._components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject) SendMessage(obj, "OnDestroy");
                    obj._destroyed = true;
                    break;
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (var b in Snapshot())
            {
                foreach (var c in b._coroutines.ToList())
                {
                    if (!c.Done && c.Ready(endOfFrame)) c.Step();
                    if (c.Done) b._coroutines.Remove(c);
                }
            }
        }
    }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested)
    /// and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitFor;
        private float _resumeAt;
        private bool _realtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            Root = routine;
            _stack.Push(routine);
        }

        internal IEnumerator Root { get; }
        internal bool Done { get; set; }

        internal bool Ready(bool endOfFrame)
        {
            switch (_waitFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && (_realtime ? Time.realtimeSinceStartup : Time.time) >= _resumeAt;
                case Coroutine other:
                    return !endOfFrame && other.Done;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case AsyncOperation operation:
                    return !endOfFrame && operation.isDone;
                default:
                    // WaitForFixedUpdate also lands here, so it resumes after the next Update and
                    // not after FixedUpdate as in Unity.
                    return !endOfFrame;
            }
        }

        internal void Step()
        {
            while (!Done && _stack.Count > 0)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (Done) return;
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitFor = current;
                if (current is WaitForSeconds wait)
                {
                    _realtime = false;
                    _resumeAt = Time.time + wait.Seconds;
                }
                return;
            }
            Done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;
        public bool isDone => _isDone;
        /// <summary>
        /// progress jumps from 0 straight to 1, where Unity reports partial progress while loading.
        /// </summary>
        public float progress => _isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            _isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// timeSinceLevelLoad equals time and, unlike Unity's, is not reset when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float delta, bool simulated)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            unscaledTime += delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
            // With FixedStep set, realtimeSinceStartup advances by the simulated step and not by
            // the real clock as in Unity.
            realtimeSinceStartup = simulated ? realtimeSinceStartup + delta : (float)StartClock.Elapsed.TotalSeconds;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }

        private static readonly Stopwatch StartClock = Stopwatch.StartNew();
    }
}
