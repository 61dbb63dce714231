// Stand-in for the unity-socket.io plug-in (SocketIO.SocketIOComponent, SocketIOEvent and the global
// JSONObject; src holds two of its enums). The component hands the connection on to the
// SocketIOClient package: it reads its url ("ws://host:port/socket.io/?EIO=4&transport=websocket"),
// connects, emits, and delivers "open", "connect", "disconnect" and every server event to the
// handlers on the frame loop's thread, in the order they arrived. JSONObject wraps Newtonsoft's JToken.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    private readonly JToken _token;

    private JSONObject(JToken token) { _token = token; }

    /// <summary>
    /// Every type except ARRAY and OBJECT yields a JSON null here, whereas the plug-in's JSONObject
    /// keeps the requested type.
    /// </summary>
    public static JSONObject Create(Type type) =>
        new JSONObject(type == Type.ARRAY ? new JArray() : type == Type.OBJECT ? (JToken)new JObject() : JValue.CreateNull());

    public static JSONObject Parse(string json) => new JSONObject(string.IsNullOrEmpty(json) ? JValue.CreateNull() : JToken.Parse(json));

    /// <summary>
    /// Only an OBJECT takes fields in this stub: a JSONObject made as NULL or ARRAY fails the cast
    /// and throws. The plug-in's JSONObject turns itself into an object instead.
    /// </summary>
    public void AddField(string name, int value) => ((JObject)_token)[name] = value;

    public override string ToString() => _token.ToString(Newtonsoft.Json.Formatting.None);
}

namespace SocketIO
{
    public class SocketIOEvent
    {
        public SocketIOEvent(string name, JSONObject data = null)
        {
            this.name = name;
            this.data = data;
        }

        public string name { get; set; }
        public JSONObject data { get; set; }

        public override string ToString() => $"SocketIOEvent: {name} {data}";
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";
        public bool autoConnect = true;

        private readonly Dictionary<string, List<Action<SocketIOEvent>>> _handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        private SocketIOClient.SocketIO _client;

        public bool IsConnected { get; private set; }

        private void Start()
        {
            if (autoConnect) Connect();
        }

        public void Connect()
        {
            var uri = new Uri(url);
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
            var options = new SocketIOClient.SocketIOOptions
            {
                Path = uri.AbsolutePath.TrimEnd('/'),
                Transport = query["transport"] == "polling" ? SocketIOClient.Common.TransportProtocol.Polling : SocketIOClient.Common.TransportProtocol.WebSocket,
                EIO = query["EIO"] == "3" ? SocketIOClient.Common.EngineIO.V3 : SocketIOClient.Common.EngineIO.V4,
                Reconnection = true
            };
            var server = new UriBuilder(uri) { Scheme = uri.Scheme == "wss" ? "https" : "http", Path = "", Query = "" }.Uri;
            _client = new SocketIOClient.SocketIO(server, options);
            _client.OnConnected += (s, e) => Deliver(new SocketIOEvent("open"), connected: true);
            _client.OnConnected += (s, e) => Deliver(new SocketIOEvent("connect"), connected: true);
            _client.OnDisconnected += (s, reason) => Deliver(new SocketIOEvent("disconnect"), connected: false);
            _client.OnError += (s, error) => Deliver(new SocketIOEvent("error"), connected: null);
            _client.OnAny((name, context) =>
            {
                string raw;
                try
                {
                    raw = context.GetValue<JsonElement>(0).GetRawText();
                }
                catch (Exception)
                {
                    raw = null;
                }
                Deliver(new SocketIOEvent(name, JSONObject.Parse(raw)), connected: null);
                return System.Threading.Tasks.Task.CompletedTask;
            });
            _client.ConnectAsync().ContinueWith(t =>
            {
                if (t.IsFaulted) Debug.LogWarning($"[SocketIO] connect to {server} failed: {t.Exception?.GetBaseException().Message}");
            });
        }

        private void Deliver(SocketIOEvent e, bool? connected) => EngineLoop.Post(() =>
        {
            // A socket destroyed meanwhile (its scene gone) delivers nothing more.
            if (_client == null) return;
            if (connected != null) IsConnected = connected.Value;
            if (!_handlers.TryGetValue(e.name, out var handlers)) return;
            foreach (var handler in handlers.ToList()) handler(e);
        });

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!_handlers.TryGetValue(ev, out var list)) _handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            if (_handlers.TryGetValue(ev, out var list)) list.Remove(callback);
        }

        public void Emit(string ev, JSONObject data)
        {
            if (_client == null) throw new InvalidOperationException("The socket is not connected.");
            using var document = JsonDocument.Parse(data.ToString());
            _client.EmitAsync(ev, new object[] { document.RootElement.Clone() });
        }

        private void OnDestroy()
        {
            _client?.Dispose();
            _client = null;
        }
    }
}
