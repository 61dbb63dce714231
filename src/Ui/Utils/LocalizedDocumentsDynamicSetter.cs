/*
 * Abstract component that fills a text component with a localized text document loaded from
 * Resources, and reloads it whenever the locale switches. After injection it asks the subclass to
 * find its text component, subscribes to LocaleSwitched and applies the current locale; OnDestroy
 * removes the subscription. The resource path is FilesPath, then the locale's code, then
 * FilesRealFormat.
 */
namespace Ui.Utils
{
    using Services.Localization;
    using UnityEngine;
    using Zenject;

    [RequireComponent(typeof(MonoBehaviour))]
    public abstract class LocalizedDocumentsDynamicSetter : MonoBehaviour
    {
        private ILocalizationService _localizationService;
        protected MonoBehaviour TextComponent;
        
        [Inject]
        public void OnPostInject(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            // Must run before SetText, which logs an error and stops while TextComponent is null.
            GetTextComponent();
            _localizationService.LocaleSwitched += SetText;
            SetText(_localizationService.CurrentLocale);
        }
        
        public string FilesPath = "Localization/TextAssets/FAQ/";
        public string FilesRealFormat = string.Empty;
        
        protected abstract void GetTextComponent();

        protected abstract void SetTextComponent(string text);

        private void SetText(string locale)
        {
            // With the default FilesPath, an empty FilesRealFormat and a code such as en, this
            // loads "Localization/TextAssets/FAQ/en".
            var textFile = Resources.Load<TextAsset>(FilesPath + _localizationService.GetCodeOfLocale(locale) + FilesRealFormat);
            if (textFile == null)
            {
                Debug.LogError("file " + FilesPath + _localizationService.GetCodeOfLocale(locale) + FilesRealFormat + " do not exist");
                return;
            }
            if (TextComponent == null)
            {
                Debug.LogError("TextComponent is null");
                return;
            }
            SetTextComponent(textFile.text);
        }

        private void OnDestroy()
        {
            // If the component never received its injection, there is no subscription to remove.
            if (_localizationService == null)
            {
                return;
            }
            _localizationService.LocaleSwitched -= SetText;
        }
    }
}
