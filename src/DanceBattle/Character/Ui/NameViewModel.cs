/*
 * Exposes the stats model's name observable itself, so values set through
 * CharacterStatsDataModel.Init reach the name view.
 */
using TMPro;
using UnityEngine;
using Utils;
using Zenject;

namespace DanceBattle.Character.Ui
{
    public class NameViewModel
    {
        private readonly CharacterStatsDataModel _characterStatsDataModel;

        public NameViewModel(CharacterStatsDataModel characterStatsDataModel)
        {
            _characterStatsDataModel = characterStatsDataModel;
            Name = _characterStatsDataModel.Name;
        }
        
        public ObservedValue<string> Name { get; private set; }
    }
}
