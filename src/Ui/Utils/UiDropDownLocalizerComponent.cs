/*
 * Fills a dropdown with the translations of a list of localization keys and refills it on every
 * locale switch. After Zenject injects the localization service, the component subscribes to
 * LocaleSwitched and builds the options once. Subclasses supply the selected index and replace the
 * options. OnDestroy unsubscribes so the service stops calling a destroyed component.
 */
using Services.Localization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Ui.Utils
{
    [RequireComponent(typeof(MonoBehaviour))]
    public abstract class UiDropDownLocalizerComponent : MonoBehaviour
    {
        [SerializeField]
        private List<string> _localizationKeys;

        private ILocalizationService _localizationService;
        public abstract int Value { get; }

        public List<string> LocalizationKeys
        {
            set
            {
                _localizationKeys = value;
                SetText();
            }
        }

        protected abstract void AddElements(List<string> elements);

        [Inject]
        public void OnPostInject(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            _localizationService.LocaleSwitched += SetText;
            SetText();
        }

        /// <summary>
        /// The unused string parameter lets this method serve as the LocaleSwitched handler.
        /// Options keep the key order, so option i is the translation of key i.
        /// </summary>
        private void SetText(string a = "")
        {
            var locTranslationsList = _localizationKeys.Select(key => _localizationService.Translate(key)).ToList();
            AddElements(locTranslationsList);
        }

        private void OnDestroy()
        {
            _localizationService.LocaleSwitched -= SetText;
        }
    }
}
