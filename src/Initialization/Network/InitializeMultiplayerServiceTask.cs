/*
 * Creates a SocketIO game object pointed at the configured multiplayer URL and connects. The
 * connect handler only subscribes to OnUpdate of the injected behaviour. On the first update after
 * that, the socket and the character id are handed to the multiplayer service and the task
 * completes. The task completes only after a connection and has no failure path.
 */
using Services;
using Services.Network;
using SocketIO;
using UnityEngine;
using Utils;
using Utils.Task;
using Zenject;
using Installers;

namespace Initialization.Network
{
    public class InitializeMultiplayerServiceTask : InitializeTask
    {        
        [Inject] private MultiplayerService _multiplayer;
        [Inject] private ApplicationConfig _appConfig;
        [Inject] private DefaultMonoBehaviour _go;
        [Inject] private ZeroSceneInitQueueData _zeroSceneInitQueueData;
        private SocketIOComponent _io;
        
        protected override void OnStart()
        {
            Debug.Log("InitializeMultiplayerServiceTask started");
            var go = new GameObject("SocketIO");
            // The object stays inactive while the component is added and configured, so its Unity
            // setup runs with the URL and autoConnect already set when it is reactivated.
            go.SetActive(false);
            _io = go.AddComponent<SocketIOComponent>();
            _io.url = _appConfig.Servers.MultiplayerUrl;
            _io.autoConnect = false;
            go.SetActive(true);
            
            _io.On("connect", OnConnect);
            _io.Connect();
        }

        private void OnConnect(SocketIOEvent evt)
        {
            // The multiplayer service is set up from the update callback, not inside the socket
            // event handler.
            _go.OnUpdate += OnUpdateAfterConnect;
        }

        private void OnUpdateAfterConnect()
        {
            // Once _io is cleared below, any further update returns here, so the service is
            // initialised and completion raised only once.
            if (_io == null)
                return;
            
            _multiplayer.Init(_io, _zeroSceneInitQueueData.CharacterInitialState.cid);
            _io.Off("connect", OnConnect);
            _go.OnUpdate -= OnUpdateAfterConnect;
            _io = null;
            Debug.Log("InitializeMultiplayerServiceTask completed");
            InvokeCompleted();
        }
    }
}
