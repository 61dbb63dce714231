/*
 * Hidden MonoBehaviour that gives UrlLoader a place to run coroutines. It survives scene loads and
 * registers the first instance in static state. On Awake it runs and clears any loads that were
 * queued before an instance existed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Network
{
    internal sealed class CoroutineHolder : MonoBehaviour
    {
        internal static List<Action> _deferredLoads = new List<Action>();

        internal static GameObject _coroutineHolderGO;

        internal static CoroutineHolder _instance;

        void Awake()
        {
            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

            if (_instance == null)
            {
                _instance = this;
            }

            foreach (var deferredLoad in _deferredLoads)
            {
                deferredLoad();
            }

            _deferredLoads.Clear();
        }
    }
}
