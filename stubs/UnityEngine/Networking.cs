// Stand-in for Unity's HTTP classes (UnityEngine core and UnityWebRequest modules): WWW, WWWForm
// and UnityWebRequest send real requests through HttpClient; an answer is marked in at the next
// frame, as Unity's player loop does, and a coroutine that yields the request resumes then. Bodies
// are built as Unity sends them (url-encoded form, or multipart when binary data is added).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<(string name, string value)> _fields = new List<(string, string)>();
        private readonly List<(string name, byte[] data, string fileName, string mimeType)> _files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => _fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            _files.Add((fieldName, contents, fileName, mimeType));

        internal HttpContent ToContent()
        {
            if (_files.Count == 0)
            {
                var body = string.Join("&", _fields.Select(f => Escape(f.name) + "=" + Escape(f.value)));
                return new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
            }
            var multipart = new MultipartFormDataContent();
            foreach (var (name, value) in _fields) multipart.Add(new StringContent(value, Encoding.UTF8), name);
            foreach (var (name, data, fileName, mimeType) in _files)
            {
                var part = new ByteArrayContent(data);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType ?? "application/octet-stream");
                multipart.Add(part, name, fileName ?? name + ".dat");
            }
            return multipart;
        }

        private static string Escape(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;
        private readonly string _cacheName;
        private readonly Hash128 _cacheHash;
        private AssetBundle _assetBundle;

        public WWW(string url) : this(url, (HttpContent)null) { }

        public WWW(string url, WWWForm form) : this(url, form.ToContent()) { }

        private WWW(string url, HttpContent content, string cacheName = null, Hash128 cacheHash = default)
        {
            this.url = url;
            _cacheName = cacheName;
            _cacheHash = cacheHash;
            Task.Run(() => Send(content));
        }

        /// <summary>
        /// The crc argument is never checked, and the request is always sent; a successful answer
        /// is only recorded in Caching.Cached. Unity checks the CRC and loads a bundle that is
        /// already cached without downloading it again.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, CachedAssetBundle cachedBundle, uint crc = 0) =>
            new WWW(url, null, cachedBundle.name, cachedBundle.hash);

        private async Task Send(HttpContent content)
        {
            try
            {
                using var response = content == null ? await Client.GetAsync(url) : await Client.PostAsync(url, content);
                _bytes = await response.Content.ReadAsByteArrayAsync();
                responseHeaders = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(",", h.Value));
                if (!response.IsSuccessStatusCode) _error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                else if (_cacheName != null) lock (Caching.Cached) Caching.Cached.Add((_cacheName, _cacheHash));
            }
            catch (Exception e)
            {
                _error = e is HttpRequestException || e is TaskCanceledException ? "Cannot connect to destination host" : e.Message;
            }
            finally
            {
                // Never done under the code that made it: its handlers are subscribed first.
                EngineLoop.Post(() => _isDone = true);
            }
        }

        public string url { get; }
        public bool isDone => _isDone;
        /// <summary>
        /// Reports only 0 until the answer is marked in, then 1, unlike Unity, which reports
        /// download progress between them.
        /// </summary>
        public float progress => _isDone ? 1f : 0f;
        public string error => _isDone ? _error : null;
        public byte[] bytes => _isDone ? _bytes : new byte[0];
        public string text => _isDone ? Encoding.UTF8.GetString(_bytes) : "";
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public override bool keepWaiting => !_isDone;

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        public AssetBundle assetBundle => _assetBundle ?? (_isDone && _error == null ? _assetBundle = AssetBundle.LoadFromMemory(_bytes) : null);

        /// <summary>
        /// Gives a clip that carries only a name taken from the URL path, with no audio read from
        /// the downloaded bytes, unlike Unity, which decodes the response into the clip.
        /// </summary>
        public AudioClip GetAudioClip() => new AudioClip { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) };

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] Data;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { Data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone { get; private set; }
        public string ResponseText { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler?.Data != null)
                    {
                        request.Content = new ByteArrayContent(uploadHandler.Data);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                    }
                    using var response = await WWW.Client.SendAsync(request);
                    responseCode = (long)response.StatusCode;
                    ResponseText = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e is HttpRequestException || e is TaskCanceledException ? "Cannot connect to destination host" : e.Message;
                }
                EngineLoop.Post(() =>
                {
                    isDone = true;
                    operation.Complete();
                });
            });
            return operation;
        }

        public void Dispose() { }
    }
}
