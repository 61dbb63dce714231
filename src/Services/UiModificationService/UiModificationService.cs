/*
 * Keeps, per UI id, the list of modificators currently applied to it, and reports each apply and
 * unapply through two events. Those events are exposed only through EventMapper instances. The
 * constructor builds each mapper from its private event, passed by reference, with a selector that
 * takes the pair's Key, the UI id. ApplyModificator appends first and then raises the applied
 * event. UnapplyModificator raises the unapplied event before removing, so handlers still find the
 * modificator in the list.
 */
using System;
using System.Collections.Generic;
using Utils;

namespace Services.UiModificationService
{
    public class UiModificationService
    {
        /// <summary>
        /// A list is created on the first apply for an id and stays in the dictionary even after it
        /// has been emptied.
        /// </summary>
        private readonly Dictionary<string, List<AUiModificator>> _modificators =
            new Dictionary<string, List<AUiModificator>>();

        private event Action<KeyValuePair<string, AUiModificator>> ModificatorApplied = delegate { };
        private event Action<KeyValuePair<string, AUiModificator>> ModificatorUnapplied = delegate { };

        public readonly EventMapper<KeyValuePair<string, AUiModificator>, string> ModificatorAppliedMapper;
        public readonly EventMapper<KeyValuePair<string, AUiModificator>, string> ModificatorUnapliedMapper;

        public UiModificationService()
        {
            ModificatorAppliedMapper =
                new EventMapper<KeyValuePair<string, AUiModificator>, string>(ref ModificatorApplied,
                    data => data.Key);
            ModificatorUnapliedMapper =
                new EventMapper<KeyValuePair<string, AUiModificator>, string>(ref ModificatorUnapplied,
                    data => data.Key);
        }

        /// <summary>
        /// Returns the stored list itself, so the caller sees later applies and removals. An
        /// unknown id yields a new empty list that is not stored.
        /// </summary>
        public IEnumerable<AUiModificator> GetModificators(string uiId)
        {
            return !_modificators.TryGetValue(uiId, out var modificators)
                ? new List<AUiModificator>()
                : modificators;
        }

        public void ApplyModificator(string uiId, AUiModificator uiModificator)
        {
            if (!_modificators.TryGetValue(uiId, out var modificators))
            {
                modificators = new List<AUiModificator>();
                _modificators.Add(uiId, modificators);
            }

            // The same modificator can be added twice; a later Remove then takes out only one
            // occurrence.
            modificators.Add(uiModificator);
            ModificatorApplied(new KeyValuePair<string, AUiModificator>(uiId, uiModificator));
        }

        /// <summary>
        /// The id must already have had a modificator applied, because the indexer throws for an
        /// unknown key.
        /// </summary>
        public void UnapplyModificator(string uiId, AUiModificator uiModificator)
        {
            ModificatorUnapplied(new KeyValuePair<string, AUiModificator>(uiId, uiModificator));
            _modificators[uiId].Remove(uiModificator);
        }
    }
}
