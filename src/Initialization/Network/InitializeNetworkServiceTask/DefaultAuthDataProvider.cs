/*
 * Supplies an authentication key pair, reading it from a persistent JSON file when one exists and
 * otherwise asking the network service to create one and saving it there. While a creation request
 * is in flight, later callers are not sent a second request. Their success and cancel callbacks
 * are chained onto shared multicast delegates, and the one reply serves all of them. Success
 * writes the pair with Unity's JsonUtility; later reads parse the same file with Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;
using Services.Filesystem;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;
using Zenject;
using Encoding = System.Text.Encoding;

namespace Initialization.Network.InitializeNetworkServiceTask
{
    public class DefaultAuthDataProvider : IAuthDataProvider
    {
        public const string KEYPAIR_FILE = "keypair.json";

        /// <summary>
        /// Combined success callbacks of every caller waiting on the current request; it is
        /// non-null only while a request is pending.
        /// </summary>
        private Action<AuthKeyPair> _pairReceivedAction;
        private Action _cancelAction;
        private readonly FilesystemService _filesystemService;
        private readonly NetworkService _networkService;

        [Inject]
        public DefaultAuthDataProvider(
            FilesystemService filesystemService,
            NetworkService networkService)
        {
            _filesystemService = filesystemService;
            _networkService = networkService;
        }

        public virtual void GetKeyValuePair(Action<AuthKeyPair> pairReceivedAction, Action CancelAction)
        {
            // A saved pair is returned straight away, without touching the pending-request state.
            if (_filesystemService.PersistentFileExists(KEYPAIR_FILE))
            {
                var bytes = _filesystemService.ReadPersistentFile(KEYPAIR_FILE);
                var json = Encoding.UTF8.GetString(bytes);
                var pair = JsonConvert.DeserializeObject<AuthKeyPair>(json);
                pairReceivedAction(pair);
                return;
            }

            // This must be checked before the new callbacks are added, because adding them makes
            // the field non-null.
            var requestPending = _pairReceivedAction != null;
            _pairReceivedAction += pairReceivedAction;
            _cancelAction += CancelAction;
            if (requestPending)
            {
                // A request is already running, so this caller waits for that request's result.
                return;
            }
            var loader = _networkService.CreateKeyPair();
            loader.Completed += OnKeyPairCreated;
            loader.Failed += OnKeyPairFailed;
        }

        private void OnKeyPairCreated(UrlLoader<CreateKeyPairResponse> loader)
        {
            var response = loader.Response;
            // A reply that arrives but carries an error goes through the failure path, so
            // listeners are removed there and the cancel callbacks run.
            if (response.HasError)
            {
                OnKeyPairFailed(loader, response.error.message);
                return;
            }

            loader.Completed -= OnKeyPairCreated;
            loader.Failed -= OnKeyPairFailed;
            
            var json = JsonUtility.ToJson(response.result);
            var bytes = Encoding.UTF8.GetBytes(json);
            _filesystemService.WritePersistentFile(KEYPAIR_FILE, bytes, false);
            // Callbacks are copied and both fields cleared before invoking, so a callback that
            // calls GetKeyValuePair again reads the file just written instead of joining a
            // finished request.
            var received = _pairReceivedAction;
            _pairReceivedAction = null;
            _cancelAction = null;
            received(loader.Response.result);
        }

        private void OnKeyPairFailed(UrlLoader<CreateKeyPairResponse> loader, string error)
        {
            loader.Completed -= OnKeyPairCreated;
            loader.Failed -= OnKeyPairFailed;
            
            Debug.LogErrorFormat("Error creating keypair: {0}", error);
            // Success callbacks are dropped along with the cancel callbacks, so each waiting
            // caller gets only its cancel action.
            var cancel = _cancelAction;
            _pairReceivedAction = null;
            _cancelAction = null;
            cancel();
        }
    }
}
