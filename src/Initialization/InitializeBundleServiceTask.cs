/*
 * Startup task that downloads a checksum manifest from the resources server and uses it to start
 * the bundle service. A successful download passes the manifest to the service under the "dev"
 * label and completes the task. A failed download stores a cancellation error and fails the task.
 * Each handler detaches both events before acting, so a response is handled once.
 */
using Services;
using Services.Bundle;
using Services.Network;
using Utils;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public sealed class InitializeBundleServiceTask : InitializeTask
    {
        [Inject] private BundleService _bundles;
        [Inject] private NetworkService _network;
        [Inject] private DefaultMonoBehaviour _defaultMonoBehaviour;
        [Inject] private ApplicationConfig _applicationConfig;

        private UrlLoader<Services.Network.Responses.GetAssetsRevisionResponse> _loader = null;

        public string ErrorMessage { get; private set; }

        protected override void OnStart()
        {
            UnityEngine.Debug.Log("InitializeBundleServiceTask started");
            // The URL is the configured resources base URL followed by checksum.json with a dev
            // query. The response is read as a Crc32Manifest.
            var loader = new UrlLoader<Crc32Manifest>(new UrlRequest(string.Format("{0}checksum.json?dev", _applicationConfig.Servers.ResourcesBaseUrl), UrlRequestMethod.GET));
            loader.Completed += ManifestLoaderOnCompleted;
            loader.Failed += ManifestLoaderOnFailed;
        }

        /// <summary>
        /// The failure text is dropped, and the task fails with a fixed cancellation message
        /// instead.
        /// </summary>
        private void ManifestLoaderOnFailed(UrlLoader<Crc32Manifest> manifestLoader, string arg2)
        {
            manifestLoader.Completed -= ManifestLoaderOnCompleted;
            manifestLoader.Failed -= ManifestLoaderOnFailed;
            DoCancel();
        }

        private void ManifestLoaderOnCompleted(UrlLoader<Crc32Manifest> manifestLoader)
        {
            manifestLoader.Completed -= ManifestLoaderOnCompleted;
            manifestLoader.Failed -= ManifestLoaderOnFailed;
            // The bundle service is started with the "dev" label and the downloaded manifest
            // before the task reports completion.
            _bundles.Init("dev",
                manifestLoader.Response);
            DoComplete();
        }

        private void ManifestOnCancelled(Utils.IFuture<UnityEngine.AssetBundle> manifest)
        {
            manifest.Completed -= ManifestOnCompleted;
            manifest.Cancelled -= ManifestOnCancelled;
            UnityEngine.Debug.Log("Failed to get bundles manifest");
            DoCancel();
        }

        private void ManifestOnCompleted(Utils.IFuture<UnityEngine.AssetBundle> manifest)
        {
            manifest.Completed -= ManifestOnCompleted;
            manifest.Cancelled -= ManifestOnCancelled;
            UnityEngine.Debug.Log("InitializeBundleServiceTask completed");
            DoComplete();
        }

        private void DoComplete()
        {
            InvokeCompleted();
        }

        /// <summary>
        /// Sets the error info, logs a warning and fails the task. Every failure path in this task
        /// ends here.
        /// </summary>
        private void DoCancel()
        {
            ErrorInfo = new InitializeErrorInfo("InitializeBundleServiceTask cancelled");
            UnityEngine.Debug.LogWarning("InitializeBundleServiceTask cancelled");
            InvokeFailed();
        }
    }
}
