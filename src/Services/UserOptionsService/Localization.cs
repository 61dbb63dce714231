/*
 * Locale option that hands the chosen locale string to the localization controller whenever it is
 * assigned.
 */
using Services.Localization;
using UnityEngine;
using Zenject;

namespace Services.UserOptionsService
{
    public class Localization : ALocalOption<string>
    {
        private readonly ILocalizationController _localizationController;

        [Inject]
        public Localization(ILocalizationController localizationController)
        {
            _localizationController = localizationController;
        }

        /// <summary>
        /// Init reaches this only when TryLoad has found no stored key. The repeated TryLoad
        /// therefore normally fails, and the locale falls back to the system language's enum name,
        /// for example "English" for SystemLanguage.English.
        /// </summary>
        protected override string Default
        {
            get
            {
                var locale = string.Empty;
                if (TryLoad(out var value))
                {
                    locale = value;
                }
                else
                {
                    locale = Application.systemLanguage.ToString();
                }

                return locale;
            }
        }

        protected override void Apply(string value)
        {
            _localizationController.SetLocale(value);
        }
    }
}
