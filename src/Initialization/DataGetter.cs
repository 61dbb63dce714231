/*
 * Sends one server request and sends its result to one of two callbacks.
 */
using System;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;

namespace Initialization
{
    // Helper class for loading initial data or doing some job
    public class DataGetter<TResult, TResponse> where TResult : class 
        where TResponse : AServerResponse<TResult>
    {
        private readonly Action<TResult> _onComplete;
        private readonly Action _onFail;

        /// <summary>
        /// The request starts in the constructor, when loaderMethod is invoked. Nothing else is
        /// needed to run it beyond keeping the callbacks ready.
        /// </summary>
        public DataGetter(Func<UrlLoader<TResponse>> loaderMethod, Action<TResult> onComplete, Action onFail)
        {
            _onComplete = onComplete;
            _onFail = onFail;

            var loader = loaderMethod.Invoke();
            loader.Failed += LoaderOnFailed;
            loader.Completed += LoaderOnCompleted;
        }

        private void LoaderOnCompleted(UrlLoader<TResponse> urlLoader)
        {
            urlLoader.Failed -= LoaderOnFailed;
            urlLoader.Completed -= LoaderOnCompleted;
            
            // A response carrying an error counts as a failure, the same as a transport failure,
            // so onComplete only gets a result without an error.
            if (urlLoader.Response.HasError)
            {
                Debug.LogError(urlLoader.Response.error);
                _onFail();
            }
            else
            {
                _onComplete(urlLoader.Response.result);
            }
        }

        /// <summary>
        /// The transport error text is logged before onFail runs, and onFail receives no details.
        /// </summary>
        private void LoaderOnFailed(UrlLoader<TResponse> urlLoader, string s)
        {
            urlLoader.Failed -= LoaderOnFailed;
            urlLoader.Completed -= LoaderOnCompleted;

            Debug.LogError(s);
            _onFail();
        }
    }
}
