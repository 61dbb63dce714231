/*
 * Exposes the stats model's level observable itself, so values set through
 * CharacterStatsDataModel.Init reach the level view.
 */
using TMPro;
using UnityEngine;
using Utils;
using Zenject;

namespace DanceBattle.Character.Ui
{
    public class LevelViewModel
    {
        private readonly CharacterStatsDataModel _characterStatsDataModel;

        public LevelViewModel(CharacterStatsDataModel characterStatsDataModel)
        {
            _characterStatsDataModel = characterStatsDataModel;
            Level = _characterStatsDataModel.Level;
        }


        public ObservedValue<int> Level { get; private set; }
    }
}
