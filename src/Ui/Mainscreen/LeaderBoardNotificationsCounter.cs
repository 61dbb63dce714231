/*
 * Shows a badge with the number of leaderboard ratings whose finish time has passed and whose
 * Requirementses is null. It recomputes that number on Start, whenever the leaderboard service
 * raises a reward-received or cache-updated event, and again at the nearest finish time among the
 * ratings still running. ReInit builds one future over the global and local ratings and passes it
 * to the completed or cancelled handler, either at once or by subscribing. The completed handler
 * updates the badge and queues the next ReInit through a single coroutine slot.
 */
using System;
using System.Collections;
using System.Linq;
using Services;
using Services.RaitingService;
using TMPro;
using UnityEngine;
using Utils;
using Zenject;

namespace Ui.Mainscreen
{
    public class LeaderBoardNotificationsCounter : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private GameObject _notificationsPlaceholder;

        private ILeaderBoardService _leaderBoardService;
        /// <summary>
        /// Holds the one pending delayed ReInit, so that a new schedule can stop the previous one
        /// before starting its own.
        /// </summary>
        private Coroutine _refreshCoroutine;

        [Inject]
        private void Construct(ILeaderBoardService leaderBoardService)
        {
            _leaderBoardService = leaderBoardService;
            // Both events route to ReInit so the badge follows reward claims and cache refreshes;
            // OnDestroy removes the same two handlers.
            _leaderBoardService.RatingRewardReceived += ReInit;
            _leaderBoardService.CacheUpdated += ReInit;
        }

        private void Start()
        {
            ReInit();
        }

        private void ReInit()
        {
            var future = new FutureCollectionFuture<Leaderboard.LeaderBoardData>(new System.Collections.Generic.List<IFuture<Leaderboard.LeaderBoardData>>
                {_leaderBoardService.GlobalRating, _leaderBoardService.LocalRating});
            
            // A future that has already settled will not raise its events again, so it is handled
            // synchronously here instead of by subscription.
            if (future.IsCancelled)
            {
                DataOnCancelled(future);
            }
            else if (future.IsCompleted)
            {
                DataOnCompleted(future);
            }
            else
            {
                future.Cancelled += DataOnCancelled;
                future.Completed += DataOnCompleted;
            }
        }

        private void DataOnCancelled(IFuture<System.Collections.Generic.IEnumerable<IFuture<Leaderboard.LeaderBoardData>>> dataFuture)
        {
            // Each handler detaches both handlers, so a given future is handled at most once,
            // whichever way it settles.
            dataFuture.Cancelled -= DataOnCancelled;
            dataFuture.Completed -= DataOnCompleted;
            
            Debug.LogError($"Failed to get rating data");
            _notificationsPlaceholder.SetActive(false);
        }
        
        private void DataOnCompleted(IFuture<System.Collections.Generic.IEnumerable<IFuture<Leaderboard.LeaderBoardData>>> dataFuture)
        {
            dataFuture.Cancelled -= DataOnCancelled;
            dataFuture.Completed -= DataOnCompleted;
            
            // Result holds the two rating futures, read here through their own Result. A rating
            // counts when its finish time is earlier than local now and Requirementses is null;
            // for example, one expired rating with null requirements gives a badge showing 1.
            var unclaimedAmount = dataFuture.Result.Count(it => it.Result.FinishDateTime < DateTime.Now && it.Result.Requirementses == null);
            if (unclaimedAmount > 0)
            {
                _notificationsPlaceholder.SetActive(true);
                _text.text = unclaimedAmount.ToString();
            }
            else
            {
                _notificationsPlaceholder.SetActive(false);
            }

            // Ratings still running are those ending after now with requirements present; the
            // earliest of them sets when ReInit runs next.
            var activeCards = dataFuture.Result.Where(it => it.Result.FinishDateTime > DateTime.Now && it.Result.Requirementses != null).ToList();
            if (activeCards.Any())
            {
                var nextEvent = activeCards.Min(it => it.Result.FinishDateTime);
                var timeLeftToEventEnd = (float)(nextEvent - DateTime.Now).TotalSeconds;
                
                ScheduleRefresh(timeLeftToEventEnd);
            }
        }

        private void ScheduleRefresh(float time)
        {
            // Sets a floor of one minute, so an event ending in 5 seconds still waits 60 seconds
            // before the refresh.
            if (time < 60)
            {
                time = 60;
            }
            
            if (_refreshCoroutine != null)
            {
                StopCoroutine(_refreshCoroutine);
            }
            
            _refreshCoroutine = StartCoroutine(Delayed(time, ReInit));
        }

        private IEnumerator Delayed(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action.Invoke();
        }

        private void OnDestroy()
        {
            _leaderBoardService.RatingRewardReceived -= ReInit;
            _leaderBoardService.CacheUpdated -= ReInit;
        }
    }
}
