/*
 * Turns splash-screen service events into state for the splash view: whether it is shown, whether
 * it has a background, and whether it has a progress bar fed by a process monitor. Initialize
 * loads the tip keys first and then subscribes to the service, and Dispose unsubscribes. At most
 * one monitor is attached at a time. Showing without progress or hiding detaches it, and
 * completion of the attached monitor hides the screen. ShowTips is read live from the localization
 * service, so it turns true once localization finishes initializing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Localization;
using UnityEngine;
using Utils.Monitoring;
using Zenject;

namespace Ui.LoadingScreen
{
    public class SplashScreenViewModel : IInitializable, IDisposable
    {
        private readonly SplashScreenService    _splashScreenService;
        private readonly ILocalizationService _localizationService;
        
        public SplashScreenViewModel(SplashScreenService splashScreenService, LocalizationService localizationService)
        {
            _localizationService     = localizationService;
            _splashScreenService     = splashScreenService;
        }
        
        public bool                Background   { get; private set; }
        public bool                ProgressBar  { get; private set; }
        /// <summary>
        /// Not cached: each read asks the localization service again.
        /// </summary>
        public bool                ShowTips     => _localizationService.IsInitialized;
        
        /// <summary>
        /// Both events start with an empty delegate, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event               Action<float> ProgressChanged = delegate(float f) {  };
        public event               Action<bool>  Show            = delegate(bool f) {  };
        
        private          List<string>            _tips;
        private          AProcessMonitor         _monitor;
        private const string TIPS_KEYS_FILE_PATH           = "Localization/tips.json";
        
        public void Initialize()
        {
            // Tips load before any subscription. If the resource is missing, the exception stops
            // Initialize and no service events are ever handled.
            InitTips();
            
            _splashScreenService.Show          += SplashScreenServiceOnShow;
            _splashScreenService.Hide          += SplashScreenServiceOnHide;
            _splashScreenService.ShowProgress  += SplashScreenServiceOnShowProgress;
        }

        public void Dispose()
        {
            _splashScreenService.Show         -= SplashScreenServiceOnShow;
            _splashScreenService.Hide         -= SplashScreenServiceOnHide;
            _splashScreenService.ShowProgress -= SplashScreenServiceOnShowProgress;
        }

        /// <summary>
        /// The flags and monitor are set before Show(true) is raised, so listeners already read the
        /// new ProgressBar and Background values.
        /// </summary>
        private void SplashScreenServiceOnShowProgress(AProcessMonitor monitor, bool background)
        {
            ProgressBar = true;
            Background  = background;
            ShowProgress(monitor);
            Show(true);
        }

        /// <summary>
        /// Detaching here means a monitor from an earlier progress show can no longer raise
        /// progress or hide this plain splash.
        /// </summary>
        private void SplashScreenServiceOnShow(bool background)
        {
            DetachMonitor();
            Background  = background;
            ProgressBar = false;
            Show(true);
        }

        private void SplashScreenServiceOnHide()
        {
            DetachMonitor();
            ProgressBar = false;
            Show(false);
        }

        private void InitTips()
        {
            // Resources.Load takes a path without extension under a Resources folder and returns
            // null if no asset is found.
            var textAsset = Resources.Load<TextAsset> (TIPS_KEYS_FILE_PATH);
            
            if (textAsset == null)
                throw new Exception (String.Format ("Failed to load keys from '{0}'", TIPS_KEYS_FILE_PATH));
            
            _tips = JsonConvert.DeserializeObject< List< string > > (textAsset.text);
        }

        private void ShowProgress(AProcessMonitor processMonitor)
        {
            // The previous monitor's handlers come off first, so only the newest monitor drives
            // ProgressChanged.
            if (_monitor != null)
            {
                _monitor.ProgressChanged -= OnProgressChanged;
                _monitor.Completed       -= OnCompleted;
            }

            _monitor = processMonitor;
            _monitor.ProgressChanged += OnProgressChanged;
            _monitor.Completed       += OnCompleted;
        }

        /// <summary>
        /// Static, so every instance shares one generator.
        /// </summary>
        private static readonly System.Random random = new System.Random();
        
        public string GetRandomTipKey()
        {
            // Random.Next(Count) returns 0 to Count-1. For an empty list it returns 0 and the
            // indexer throws. Before Initialize, _tips is null.
            var randomIndex = random.Next(_tips.Count);
            var tip = _tips[randomIndex];
            return tip;
        }

        private void OnProgressChanged(AProcessMonitor monitor, float progress)
        {
            ProgressChanged(progress);
        }

        /// <summary>
        /// Handlers come off the finishing monitor in every case. The identity check keeps a
        /// monitor that is no longer current from clearing _monitor or hiding the screen.
        /// </summary>
        private void OnCompleted(AProcessMonitor monitor)
        {
            monitor.ProgressChanged -= OnProgressChanged;
            monitor.Completed       -= OnCompleted;
            if (monitor != _monitor)
                return;
            _monitor = null;
            Show(false);
        }

        private void DetachMonitor()
        {
            if (_monitor == null)
                return;
            _monitor.ProgressChanged -= OnProgressChanged;
            _monitor.Completed       -= OnCompleted;
            _monitor = null;
        }
    }
}
