/*
 * Shows one image for each round won by the configured side. All images are hidden at start. After
 * each added result, the first N images are turned on, where N is that side's win count, capped at
 * the number of images.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace DanceBattle.RoundResults
{
    public class WinsCounterView : MonoBehaviour
    {
        [SerializeField] private RoundResultData.RoundWinnerType _winnerType;
        [SerializeField] private List<Image> _images;
        private RoundResultsDataStorage _roundResultDataStorge;

        [Inject]
        private void OnPostInject(RoundResultsDataStorage roundResultData)
        {
            _roundResultDataStorge = roundResultData;
        }

        private void Start()
        {
            // Subscribes in Start and unsubscribes in OnDestroy, so a destroyed view no longer
            // reacts to new results.
            _roundResultDataStorge.RoundDataAddedd += RoundResultDataStorgeOnRoundDataAddedd;

            _images.ForEach(it => it.gameObject.SetActive(false));
        }

        private void RoundResultDataStorgeOnRoundDataAddedd()
        {
            var winsCount = _roundResultDataStorge.RoundsData.Count(it => it.RoundWinner == _winnerType);

            // For example, with 2 wins and 3 images, images 0 and 1 are shown. Images that have
            // been shown are never hidden again here.
            for (var i = 0; i < winsCount && i < _images.Count; i++)
            {
                _images[i].gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            _roundResultDataStorge.RoundDataAddedd -= RoundResultDataStorgeOnRoundDataAddedd;
        }
    }
}
