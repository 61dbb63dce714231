/*
 * Shows the translation of one localization key in a UI text and refreshes it on injection, on
 * each key change and on each locale switch. Subclasses only write the final string to their text
 * component. A missing key, an uninitialized service or an untranslated key leaves the current
 * text unchanged.
 */
using System.Collections.Generic;
using Services.Localization;
using UnityEngine;
using Zenject;

namespace Ui.Utils
{
    [RequireComponent(typeof(MonoBehaviour))]
    public abstract class UiTextLocalizerComponent : MonoBehaviour
    {
        /// <summary>
        /// Passed to Translate together with the key on every refresh.
        /// </summary>
        [HideInInspector]
        public object[] OutputObjects;
        public string LocalizationKey;

        public bool KeyLess;
        public List<string> AllowedKeys;

        private ILocalizationService _localizationService;

        public bool HasKey => !string.IsNullOrEmpty(LocalizationKey);

        [Inject]
        public void OnPostInject(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            _localizationService.LocaleSwitched += SetText;
            SetText();
        }

        protected abstract void SetTextComponent(string text);

        public void SetKey(string key)
        {
            // A null or empty AllowedKeys permits any key. An unlisted key is logged as an error
            // but is still set and shown.
            if (AllowedKeys != null && AllowedKeys.Count != 0 && !AllowedKeys.Contains(key))
            {
                Debug.LogError($"Using unallowed localization key '{key}'");
            }

            LocalizationKey = key;
            SetText();
        }

        public void SetText(string a = "")
        {
            // A destroyed Unity object compares equal to null. A handler still subscribed after
            // destruction therefore unsubscribes itself here instead of touching the object.
            if (this == null)
            {
                _localizationService.LocaleSwitched -= SetText;
                return;
            }

            if (!HasKey)
            {
                if (!KeyLess)
                {
                    Debug.LogError($"[UiTextLocalizerComponent] No localization key for game object: {gameObject.GetPath()}");
                }

                return;
            }

            if (!_localizationService.IsInitialized)
            {
                return;
            }

            string translatedText = _localizationService.Translate(LocalizationKey, OutputObjects);

            // When Translate returns the key unchanged, the key is treated as untranslated: it is
            // logged and the text is not overwritten.
            if (translatedText == LocalizationKey)
            {
                Debug.LogError($"[UiTextLocalizerComponent] Can't translated key({translatedText}) on gameobject({GetTransformPath(gameObject.transform)}).");
            }
            else
            {
                SetTextComponent(translatedText);
            }
        }

        /// <summary>
        /// Builds the path from the leaf upward by prepending each name. For example, a child
        /// "Label" under "Root" gives "/Root/Label".
        /// </summary>
        public static string GetTransformPath(Transform transform)
        {
            var path = string.Empty;

            while (transform != null)
            {
                path = "/" + transform.name + path;
                transform = transform.parent;
            }

            return path;
        }
    }
}
