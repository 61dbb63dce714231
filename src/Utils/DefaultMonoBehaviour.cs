/*
 * Turns Unity's per-frame and application callbacks on one component into C# events that other
 * code can subscribe to, and runs delayed actions as coroutines on it. Each event is backed by a
 * private delegate field that starts as an empty lambda. Subscribers can only add or remove their
 * own delegates, so the field never becomes null and the Unity message methods invoke it without a
 * null check.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utils
{
    public sealed class DefaultMonoBehaviour : MonoBehaviour
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _OnAwake = () => { };

        public event Action OnAwake
        {
            add => _OnAwake += value;
            remove => _OnAwake -= value;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _OnStart = () => { };

        public event Action OnStart
        {
            add => _OnStart += value;
            remove => _OnStart -= value;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _OnFixedUpdate = () => { };

        public event Action OnFixedUpdate
        {
            add => _OnFixedUpdate += value;
            remove => _OnFixedUpdate -= value;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _OnUpdate = () => { };

        public event Action OnUpdate
        {
            add => _OnUpdate += value;
            remove => _OnUpdate -= value;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _OnLateUpdate = () => { };

        public event Action OnLateUpdate
        {
            add => _OnLateUpdate += value;
            remove => _OnLateUpdate -= value;
        }

        /// <summary>
        /// Unity runs Awake once, when the component is created or first activated, so handlers
        /// added after AddComponent returns are not run.
        /// </summary>
        private void Awake()
        {
            _OnAwake();
        }

        private void Start()
        {
            _OnStart();
        }

        private void FixedUpdate()
        {
            _OnFixedUpdate();
        }

        private void Update()
        {
            _OnUpdate();
        }

        private void LateUpdate()
        {
            _OnLateUpdate();
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _ApplicationPaused = () => { };

        public event Action ApplicationPaused
        {
            add => _ApplicationPaused += value;
            remove => _ApplicationPaused -= value;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _ApplicationResumed = () => { };

        public event Action ApplicationResumed
        {
            add => _ApplicationResumed += value;
            remove => _ApplicationResumed -= value;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Action _AplicationQuit = () => { };

        public event Action AplicationQuit
        {
            add => _AplicationQuit += value;
            remove => _AplicationQuit -= value;
        }

        /// <summary>
        /// Unity passes true when the application goes to the background and false when it returns,
        /// so this one message feeds both events.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
                _ApplicationPaused();
            else
                _ApplicationResumed();
        }

        private void OnApplicationQuit()
        {
            _AplicationQuit();
        }

        /// <summary>
        /// The coroutine belongs to this component, so it stops if the component's GameObject is
        /// disabled or destroyed before the wait ends, and the task then never runs.
        /// </summary>
        public void StartExecuteAfterTime(float time, Action task)
        {
            StartCoroutine(ExecuteAfterTime(time, task));
        }

        private IEnumerator ExecuteAfterTime(float time, Action task)
        {
            // WaitForSeconds counts scaled time, so with Time.timeScale at 0.5 a delay of 2 takes
            // 4 real seconds, and at a timeScale of 0 the wait never ends.
            yield return new WaitForSeconds(time);

            task();
        }
    }
}
