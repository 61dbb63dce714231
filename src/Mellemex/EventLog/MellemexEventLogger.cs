/*
 * A Unity component that turns Log calls into JSON event lines. It batches them through
 * EventStorage and POSTs complete packs to Uri. Sending happens after each Log, on each Flush, at
 * startup, on resume from pause and every AutoFlushTimeout seconds. _pendingIds marks packs
 * already inside a request, so overlapping coroutines never send the same pack twice. Packs are
 * deleted only after a successful response, so failed sends are retried later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mellemex.EventLog.Events;
using Mellemex.EventLog.Utils;
using Mellemex.EventLog.Utils.Time;
using UnityEngine;
using UnityEngine.Networking;

namespace Mellemex.EventLog {
    public class MellemexEventLogger : MonoBehaviour {

        private const string DIRECTORY_NAME = "MellemexEventLogger";

        private ITimestampProvider _timestampProvider;
        private IdProvider         _idProvider;
        private EventStringifier   _stringifier;
        private EventStorage       _storage;

        /// <summary>
        /// Pack ids currently included in an in-flight request.
        /// </summary>
        private HashSet<Guid>      _pendingIds;

        public string   Domain;
        public string   Uri = "http://collector.example";
        [Range(1, 100)]             public int  MaxPackSize       = 10;
        [Range(0, 300), Tooltip("In seconds, 0 = never")]
                                    public int  AutoFlushTimeout  = 10;
                                    public bool AllowConsoleOutput = true;


        void Start()
        {
            if (AllowConsoleOutput==true && string.IsNullOrEmpty(Domain)) {
                Debug.LogWarning("[MellemexEventLogger] Empty domain - nothing will be sent");
            }

            // A provider set through SetTimestampProvider before Start is kept; otherwise local
            // UTC seconds are used.
            if (_timestampProvider == null) {
                _timestampProvider = new LocalTimestampProvider();
            }

            _idProvider  = new IdProvider();
            _stringifier = new EventStringifier();
            // Storage is separated per Domain; an empty Domain still creates storage at the base
            // directory.
            _storage     = new EventStorage(Path.Combine(DIRECTORY_NAME, Domain), MaxPackSize);
            _pendingIds  = new HashSet<Guid>();

            if (AllowConsoleOutput==true && _storage.CompletePacks.Any()) {
                Debug.Log("[MellemexEventLogger] Retrieved unsent events from persistent storage");
            }

            // Completes any pending events and sends packs recovered from disk.
            Flush();

            if (AutoFlushTimeout != 0) {
                StartCoroutine(AutoFlush());
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Only resuming (pauseStatus false) triggers a flush.
            if (pauseStatus == false) {
                Flush();
            }
        }


        /// <summary>
        /// Needs Start to have run first, since it uses the providers and storage created there.
        /// </summary>
        public void Log(string type, IEnumerable<KeyValuePair<string, IntOrString>> key, IEnumerable<KeyValuePair<string, IntOrString>> data = null)
        {
            if (string.IsNullOrEmpty(Domain)) {
                if (AllowConsoleOutput)
                    Debug.LogWarning("[MellemexEventLogger] Empty domain - event will not be sent");

                return;
            }

            data = data ?? new List<KeyValuePair<string, IntOrString>>();

            var time = _timestampProvider.Get();
            var id = _idProvider.Get(time);
            var @event = _stringifier.Stringify(Domain, type, time, key, data, id);

            _storage.AddEvent(@event);

            if (AllowConsoleOutput)
                Debug.Log($"[MellemexEventLogger] Enqueued event: {@event}");

            // Sends only packs already complete; the new event waits until its pack fills or a
            // flush happens.
            StartCoroutine(SendCompletePacks());
        }

        public void Flush()
        {
            _storage.CompleteCurrentPack();
            StartCoroutine(SendCompletePacks());
        }

        public void SetTimestampProvider(ITimestampProvider provider)
        {
            if (provider == null) {
                throw new ArgumentNullException(nameof(provider));
            }

            _timestampProvider = provider;
        }


        private IEnumerator SendCompletePacks()
        {
            var ids = new List<Guid>();
            var chunks = new List<string>();

            foreach (var pack in _storage.CompletePacks) {
                // HashSet.Add returns false when the id is already present, meaning another
                // request holds this pack.
                if (_pendingIds.Add(pack.Key) == false) {
                    continue; // already sending
                }

                ids.Add(pack.Key);
                chunks.Add(pack.Value.GetContent());
            }

            // Nothing new to send, so no request is made.
            if (ids.Count == 0 && chunks.Count == 0) {
                yield break;
            }

            // Each pack already ends with a newline, so packs "a\n" and "b\n" join into
            // "a\n\nb\n".
            var data = string.Join("\n", chunks.ToArray());

            if (AllowConsoleOutput)
                Debug.Log($"[MellemexEventLogger] Sending data\n\n{data}\n");

            var www = new UnityWebRequest(Uri, "POST");

            www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));

            yield return www.SendWebRequest();

            // Ids are released whether the request failed or succeeded, so failed packs become
            // eligible for a later send.
            ids.ForEach((id) => { _pendingIds.Remove(id); });

            if (www.isNetworkError==true || www.isHttpError==true) {
                if (AllowConsoleOutput)
                    Debug.LogError($"[MellemexEventLogger] Failed to send data: {www.error}");

            } else {
                ids.ForEach(_storage.RemovePack);
            }
        }


        private IEnumerator AutoFlush()
        {
            while (true) {
                // Uses real time, so the interval is unaffected by Time.timeScale; the timeout is
                // read again before every wait.
                yield return new WaitForSecondsRealtime(AutoFlushTimeout);
                Flush();
            }
        }
    }
}
