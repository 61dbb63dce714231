/*
 * Downloads one UrlRequest at a time through a coroutine on the shared CoroutineHolder and
 * converts the result to T. Asset bundles, audio clips, strings, textures and byte arrays are
 * taken straight from the WWW, and any other type is parsed as JSON. Load creates the holder on
 * first use, or queues the work until one is ready. Perform waits for the download and raises
 * Failed or Completed. Afterwards the request is cleared so the loader can load again.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;

namespace Utils.Network
{
    public sealed class UrlLoader<T> where T : class
    {
        private UrlRequest _request;
        private WWW _www;

        public event Action<UrlLoader<T>> Completed = delegate { };

        public event Action<UrlLoader<T>, string> Failed = delegate { };

        public UrlLoader(UrlRequest request = null)
        {
            if (request != null)
            {
                Load(request);
            }
        }

        public UrlRequest Request { get { return _request; } }

        public void Load(UrlRequest request)
        {
            // A non-null _request means a load is in progress. It is reset only at the end of
            // Perform, after Failed or Completed has run, so calling Load from inside those
            // handlers throws.
            if (_request != null)
            {
                throw new Exception("this UrlLoader is already loading!");
            }
            if (request == null)
            {
                throw new ArgumentNullException("request mst be not null!");
            }
            _request = request;

            if (CoroutineHolder._coroutineHolderGO == null)
            {
                CoroutineHolder._coroutineHolderGO = new GameObject("UrlLoader::CoroutineHolder");
                CoroutineHolder._instance = CoroutineHolder._coroutineHolderGO.AddComponent<CoroutineHolder>();
            }
            // If the holder object exists but no instance is registered yet, the start is queued
            // and later run by CoroutineHolder.Awake.
            if(CoroutineHolder._instance == null)
            {
                CoroutineHolder._deferredLoads.Add(() => LoadInternal());
            }
            else
            {
                LoadInternal();
            }
        }

        private void LoadInternal()
        {
            CoroutineHolder._instance.StartCoroutine(Perform());
        }

        private T _response = null;
        public T Response { get { return _response; } }

        public WWW GetUnderlyingWWW()
        {
            return _www;
        }

        private IEnumerator Perform()
        {
            Debug.Log(string.Format("Request: {0}", _request));
            _www = _request.GetWWW();
            while (!_www.isDone)
            {
                // Yielding the WWW resumes the coroutine once the download is done.
                yield return _www;
            }

            // On error the response field is left untouched, so Response still holds whatever an
            // earlier load produced.
            if (!string.IsNullOrEmpty(_www.error))
            {
                Debug.LogError(string.Format("{0}\n{1}\n{2}", _request, _www.text, _www.error));
                Failed(this, _www.error);
                _request = null;
                _www.Dispose();
                yield break;
            }

            var responseType = typeof(T);
            // Types are matched exactly, so T must be one of these types itself to skip JSON
            // parsing.
            if (responseType == typeof(AssetBundle))
            {
                _response = _www.assetBundle as T;
            }
            else if (responseType == typeof(AudioClip))
            {
                _response = _www.GetAudioClip() as T;
            }
            else if (responseType == typeof(string))
            {
                _response = _www.text as T;
            }
            else if (responseType == typeof(Texture2D))
            {
                _response = _www.texture as T;
            }
            else if (responseType == typeof(byte[]))
            {
                _response = _www.bytes as T;
            }
            else
            {
                Debug.Log(string.Format("Response: {0}\n{1}",_request,_www.text));
                var settings = new JsonSerializerSettings
                               {
                                   Error = (sender, args) =>
                                           {
                                               Debug.LogError(args.ErrorContext.Error.Message + _request.Url);
                                               if (args.ErrorContext.OriginalObject is OkResponse)
                                               {
                                                   Debug.LogWarning(
                                                       "Looks like you're using SimpleResponse instead of BoolResponse for handling a boolean result");
                                               }
                                               args.ErrorContext.Handled = true;
                                           }
                               };
                _response = JsonConvert.DeserializeObject<T>(_www.text, settings);
            }
            var responseAsIResponse = _response as IResponse;
            // A response implementing IResponse whose error code is 426 also opens the invalid
            // version window, and Completed is still raised afterwards.
            if (responseAsIResponse != null && responseAsIResponse.error != null && responseAsIResponse.error.code == 426)
            {
                NetworkService.ShowInvalidVersionWindow(_www.text);
            }
            Completed(this);

            _request = null;
            _www.Dispose();
        }
    }
}
