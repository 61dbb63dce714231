/*
 * Persists one integer and DateTime pair in PlayerPrefs, defaulting to 0 and DateTime.MinValue,
 * and loads it right after injection. Assigning Value only saves it, because Apply does nothing.
 */
using System;
using System.Collections.Generic;
using Services.UserOptionsService;
using Zenject;

namespace Services
{
    public class ViewedRateGameWindowService : ALocalOption<KeyValuePair<int, DateTime>>
    {
        private readonly KeyValuePair<int, DateTime> _default = new KeyValuePair<int, DateTime>(0, DateTime.MinValue);

        protected override void Apply(KeyValuePair<int, DateTime> value)
        {
        }

        protected override KeyValuePair<int, DateTime> Default => _default;

        [Inject]
        private void OnPostInject()
        {
            Init();
        }
    }
}
