/*
 * Switches the active locale by its code and lists the locale codes that are supported.
 */
using System.Collections.Generic;

namespace Services.Localization
{
    public interface ILocalizationController
    {
        void SetLocale(string code);
        IEnumerable<string> SupportedLocales { get; }
    }
}
