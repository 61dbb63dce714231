/*
 * Translates keys with format values, maps locale names to codes and ISO codes, lists the current
 * and supported locales, reports readiness, and raises LocaleSwitched with a string.
 */
using System;
using System.Collections.Generic;

namespace Services.Localization
{
  public interface ILocalizationService
  {
    event Action<string> LocaleSwitched;

    string Translate(string key, params object[] values);

    string GetLocaleName(string code);

    string GetCodeOfLocale(string locale);

    string GetIsoCodeOfLocale(string locale);

    string CurrentLocale { get; }

    IEnumerable<string> SupportedLocales { get; }

    bool HasTranslationFor(string key);

    bool IsInitialized { get; }
  }
}
