/*
 * Plays a two-stage fly animation of item icons when the view model raises AnimationRequared. A
 * coroutine spawns image copies at the start point, one every _statsFlyOutDelay. Each copy tweens
 * outward to a random nearby point while growing, then flies to a destination point. The number of
 * copies comes from the configured count ranges, and the sprite comes from the item-name table.
 * When a copy lands, it runs the caller's completion action, reports its share of the stat amount
 * to the view model and is destroyed; the copy with the highest index also fires the all-finished
 * signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Services;
using Ui.Base;
using Ui.Item;
using Ui.Mainscreen;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Ui.StatsAnimation
{
    [ViewDefinition("Ui/StatsAnimation/StatsAnimation", nameof(StatsAnimation))]
    public sealed class StatsAnimationView : AView<StatsAnimationViewModel>
    {
        /// <summary>
        /// Maps an inclusive range of stat amounts to how many icons to animate. An entry whose
        /// lower border is not below its upper border acts as an open-ended threshold; see
        /// GetAnimatedElementsCountForStat.
        /// </summary>
        [Serializable]
        public class CountOfAnimatedElementsByBorders
        {
            public int LowerElementsCountBorder;
            public int UpperElementsCountBorder;
            public int AnimatedElementsCount;
        }

        [SerializeField]
        private Image _imageElementPrefab;
        [SerializeField]
        private float _flyOutAnimationDuration = 0.27f;
        [SerializeField]
        private int _flyOutLowerRadiusBorder = 40;
        [SerializeField]
        private int _flyOutUpperRadiusBorder = 60;
        [SerializeField]
        private Ease _flyOutEase = Ease.OutCubic;
        [SerializeField]
        private float _statsFlyOutDelay = 0.1f;
        [SerializeField]
        private float _statsFlyOutStartScale = 0.3f;
        [SerializeField]
        private float _statsFlyOutFinishScale = 0.7f;
        [SerializeField]
        private List<CountOfAnimatedElementsByBorders> _countOfAnimatedElementsByBorders = new List<CountOfAnimatedElementsByBorders>();
        [SerializeField]
        private int _pixelsPerSecondAnimationSpeedLowerBorder = 1000;
        [SerializeField]
        private int _pixelsPerSecondAnimationSpeedUpperBorder = 2000;
        [SerializeField]
        private Ease _flyInEase = Ease.InOutCubic;
        [Serializable]
        public class ItemNameSprite
        {
            public ItemName ItemName;
            public Sprite Sprite;
        }

        [SerializeField]
        private List<ItemNameSprite> _itemNamesSprites = new List<ItemNameSprite>();
        
        /// <summary>
        /// Looked up once when the view model is ready, then used to resolve a destination point
        /// when a request supplies none.
        /// </summary>
        private MainscreenView _mainscreenView;

        protected override void OnViewModelReady()
        {
            ViewModel.AnimationRequared += OnAnimationRequared;
            _mainscreenView = FindObjectOfType<MainscreenView>();
            _mainscreenView.GetDestinationPointByItemName(ItemName.Bundle);
        }

        /// <summary>
        /// Picks the icon count. It starts at 1 and is replaced by the first entry whose inclusive
        /// range contains statCount. If any entry has Lower &gt;= Upper, the last entry with Lower
        /// &lt;= statCount overrides that result, whatever its upper border. Example with entries
        /// [1..10→3] and [11..0→5]: for statCount 50 no range contains 50, but the last entry with
        /// Lower &lt;= 50 is the second, giving 5. For statCount 5 the last match is the first
        /// entry, giving 3.
        /// </summary>
        private int GetAnimatedElementsCountForStat(int statCount)
        {
            var animatedElementsCount = 1;
            
            if (_countOfAnimatedElementsByBorders.Any(x => x.LowerElementsCountBorder <= statCount && statCount <= x.UpperElementsCountBorder))
            {
                animatedElementsCount = _countOfAnimatedElementsByBorders.First(x =>
                        x.LowerElementsCountBorder <= statCount && statCount <= x.UpperElementsCountBorder)
                    .AnimatedElementsCount;
            }

            if (_countOfAnimatedElementsByBorders.Any(x => x.LowerElementsCountBorder >= x.UpperElementsCountBorder))
            {
                var countOfAnimatedElementsByBorders =
                    _countOfAnimatedElementsByBorders.LastOrDefault(x => x.LowerElementsCountBorder <= statCount);
                if (countOfAnimatedElementsByBorders != null)
                {
                    animatedElementsCount = countOfAnimatedElementsByBorders.AnimatedElementsCount;
                }
            }
            
            return animatedElementsCount;
        }

        private void OnAnimationRequared(StatsAnimationParameters statsAnimationParameters)
        {
            // Each request starts its own coroutine, so several requests can animate at the same
            // time.
            StartCoroutine(InstantiateElementsWithDelay(statsAnimationParameters));
        }

        private IEnumerator InstantiateElementsWithDelay(StatsAnimationParameters statsAnimationParameters)
        {
            var itemNameSprite = _itemNamesSprites.FirstOrDefault(x => x.ItemName == statsAnimationParameters.ItemName);
            // Without a sprite for the item, no icons are spawned, and neither the completion
            // action nor any signal fires.
            if (itemNameSprite == null)
            {
                Debug.LogError("[StatsAnimationView] Sprite do not specified for given item name: " + statsAnimationParameters.ItemName);
                yield break;
            }
            var sprite = itemNameSprite.Sprite;
            
            var animatedElementsCount = GetAnimatedElementsCountForStat(statsAnimationParameters.StatsCount);
            
            for (int i = 0; i < animatedElementsCount; i++)
            {
                var imageElementInstance = InstantiateElement(sprite, statsAnimationParameters.StartPoint, _imageElementPrefab);
                
                // This uses the int overload of Random.Range, so with the defaults the radius is
                // 40 to 59. X and Y are then picked independently inside a square around the start
                // point.
                var flyOutRadius = Random.Range(_flyOutLowerRadiusBorder, _flyOutUpperRadiusBorder);
                var randomPositionX = Random.Range(statsAnimationParameters.StartPoint.x - flyOutRadius, statsAnimationParameters.StartPoint.x + flyOutRadius);
                var randomPositionY = Random.Range(statsAnimationParameters.StartPoint.y - flyOutRadius, statsAnimationParameters.StartPoint.y + flyOutRadius);
                
                var flyOutDestinationPoint = new Vector3(randomPositionX, randomPositionY);
                
                // Copied into a per-iteration local so the completion closure sees this element's
                // index rather than the shared loop variable.
                var orderOfAnimatedElementBuffer = i;
                imageElementInstance.gameObject.transform.localScale = new Vector2(_statsFlyOutStartScale, _statsFlyOutStartScale);
                imageElementInstance.gameObject.transform.DOMove(flyOutDestinationPoint, _flyOutAnimationDuration).SetEase(_flyOutEase).OnComplete(delegate
                {
                    var pixelsPerSecondAnimationSpeed =
                        Random.Range(_pixelsPerSecondAnimationSpeedLowerBorder,
                            _pixelsPerSecondAnimationSpeedUpperBorder);
                    // An explicit destination in the request takes precedence; otherwise the main
                    // screen is asked for the point belonging to the item.
                    var destinationPoint = statsAnimationParameters.DestinationPoint ??
                                           _mainscreenView.GetDestinationPointByItemName(statsAnimationParameters.ItemName);

                    // Duration is distance divided by a random speed, so speed stays roughly
                    // constant across distances: 1500 pixels at 1000 px/s takes 1.5 s, and at 2000
                    // px/s takes 0.75 s. The distance is measured from the original start point,
                    // not from the fly-out point.
                    var animationDuration = Vector3.Distance(statsAnimationParameters.StartPoint, destinationPoint) /
                                            pixelsPerSecondAnimationSpeed;
                    imageElementInstance.gameObject.transform.DOMove(destinationPoint, animationDuration)
                        .SetEase(_flyInEase).OnComplete(() =>
                        {
                            // Runs once per icon, not once per request.
                            if (statsAnimationParameters.OnCompliteAction != null)
                            {
                                statsAnimationParameters.OnCompliteAction();
                            }

                            // Only the element with the last index fires the request-wide finished
                            // signal.
                            if (orderOfAnimatedElementBuffer == animatedElementsCount - 1)
                            {
                                ViewModel.FireStatsFlyInAnimationFinishedSignal(statsAnimationParameters.ItemName);
                            }

                            Destroy(imageElementInstance.gameObject);

                            // Reports this icon's share of StatsCount, so the stat amount can be
                            // updated piece by piece as icons land.
                            ViewModel.PlayStatAmountChangedAnimation(statsAnimationParameters, animatedElementsCount,
                                orderOfAnimatedElementBuffer);
                        });

                });
                
                // The scale grows in parallel with the fly-out move, over the same duration.
                imageElementInstance.gameObject.transform.DOScale(
                    new Vector2(_statsFlyOutFinishScale, _statsFlyOutFinishScale), _flyOutAnimationDuration);
                // Staggers the spawns; tweens already started keep running during the wait.
                yield return new WaitForSeconds(_statsFlyOutDelay);
            }

            yield return null;
        }

        /// <summary>
        /// Creates an icon as a child of this view at the given world position. The scale reset
        /// here is then overwritten by the caller with the fly-out start scale.
        /// </summary>
        private Image InstantiateElement(Sprite sprite, Vector3 startPoint, Image prefab)
        {
            var imageElementInstance = Instantiate(prefab);
            imageElementInstance.sprite = sprite;
            imageElementInstance.gameObject.transform.SetParent(gameObject.transform);
            imageElementInstance.gameObject.transform.localScale = Vector3.one;
            imageElementInstance.gameObject.transform.position = startPoint;
            return imageElementInstance;
        }

        /// <summary>
        /// Unsubscribes so that a closed view no longer starts new animations.
        /// </summary>
        protected override void OnBeforeClose()
        {
            ViewModel.AnimationRequared -= OnAnimationRequared;
        }
    }
}
