/*
 * Returns a localized random character name for a gender. Name lists are loaded from JSON resource
 * files on first use for each gender and cached in _names; each pick is passed through Translate.
 */
using System;
using System.Collections.Generic;
using Map.Objects.Characters;
using Newtonsoft.Json;
using Services.Localization;
using UnityEngine;
using Zenject;

namespace Services
{
    public class RandomNameService
    {
        [Inject] private ILocalizationService _localizationService;

        private readonly Dictionary<CharacterGender, List<string>> _names = new Dictionary<CharacterGender, List<string>>();
        private readonly System.Random _randomizer = new System.Random();

        public string GetRandomName(CharacterGender gender)
        {
            List<string> names;
            // Loaded once for each gender; later calls reuse the cached list.
            if (!_names.TryGetValue(gender, out names))
            {
                names = GetNames(GetPath(gender));
                _names[gender] = names;
            }
            
            // Next(Count) picks an index in [0, Count); an empty list makes the index lookup
            // throw.
            return _localizationService.Translate(names[_randomizer.Next(names.Count)]);
        }

        private string GetPath(CharacterGender gender)
        {
            switch (gender)
            {
                case CharacterGender.Male:
                    return "Localization/names_male.json";
                case CharacterGender.Female:
                    return "Localization/names_female.json";
                default:
                    // Genders other than Male and Female throw.
                    throw new Exception($"Unsupported gender '{gender}'");
            }
        }
        
        private List<string> GetNames(string path)
        {
            TextAsset json = Resources.Load<TextAsset>(path);
            // A missing resource throws instead of returning an empty list.
            if(json == null)
                throw new Exception($"Failed to load localized names from '{path}'");
            
            return JsonConvert.DeserializeObject<List<string>>(json.text);
        }
    }
}
