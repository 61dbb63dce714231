/*
 * Shows a leaderboard window with a global board, ranked by place, and a group board, banded by
 * points. Once the board's finish time has passed it shows a results panel instead, and while the
 * player cannot take part yet it shows a requirements panel. A tab click or reward event leads to
 * RequestTable, which picks the board type and timer and fetches the rating future from the view
 * model. HandleFutureRating then waits for that future, and BuildWindow picks the panel and runs
 * the matching table builder. Handlers are detached from a superseded future and from both futures
 * on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Services;
using Services.RaitingService;
using Services.Quests;
using Services.Localization;
using Ui.Base;
using Ui;
using Utils;
using Zenject;

namespace Ui.Leaderboard
{
	[ViewDefinition("Ui/Windows/Leaderboard", "leaderboard")]
	public class LeaderboardView : AView<LeaderboardViewModel>
	{
		#region Editor fields

		[SerializeField]
		private GenericTimerComponent _globalTimer;

		[SerializeField]
		private GenericTimerComponent _localTimer;

		[SerializeField]
		private LeaderboardPlayerView _playerViewPrefab;

		[SerializeField]
		private LeaderboardRewardView _rewardViewPrefab;

		[SerializeField]
		private GameObject _gapPrefab;

		[SerializeField]
		private LeaderboardPlayerView _myPlayerView;

		[SerializeField]
		private Transform _content;

		[SerializeField]
		private GameObject _table;

		[SerializeField]
		private GameObject _spinner;

		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		private LeaderboardRequirementsView _requirementsView;

		[SerializeField]
		private LeaderboardTotal _leaderboardTotal;

		[SerializeField]
		private Image _globalTabImage;

		[SerializeField]
		private Image _groupTabImage;

		[SerializeField]
		private Image _globalTabIcon;

		[SerializeField]
		private Image _groupTabIcon;

		[SerializeField]
		private Color _tabEnabledColor;

		[SerializeField]
		private Color _tabDisabledColor;

		[SerializeField]
		private Material _tabEnabledMaterial;

		[SerializeField]
		private Material _tabDisabledMaterial;

		[SerializeField]
		private Color _firstPlaceColor;

		[SerializeField]
		private Color _secondPlaceColor;

		[SerializeField]
		private Color _therdPlaceColor;

		[SerializeField]
		private Color _otherPlaceColor;

		#endregion

		#region Private fields

		private bool _firstStart = true;

		/// <summary>
		/// Points at either _globalTimer or _localTimer; RequestTable sets it before any table is
		/// built, and SetCurrentTimer initialises and shows whichever one it holds.
		/// </summary>
		private GenericTimerComponent _currentTimer;

		/// <summary>
		/// Decides which builder BuildWindow runs; it is set before the rating request, so a future
		/// that has already completed is built for the right tab.
		/// </summary>
		private BoardType _currentBoard;

		/// <summary>
		/// Kept only so that a later request or the close can detach this view's handlers from it;
		/// a superseded request therefore never builds over the current tab.
		/// </summary>
		private IFuture<LeaderBoardData> _tableFuture;

		/// <summary>
		/// Plays the same role for the combined global and group future used by the results panel.
		/// </summary>
		private FutureCollectionFuture<LeaderBoardData> _resultFuture;

		#endregion

		#region Inner types

		private enum BoardType
		{
			Global,
			Group
		};

		#endregion

		#region AView overrides

		protected override void OnViewModelReady()
		{
			_closeButton.onClick.AddListener(Close);
			// The total panel gets SectionColor as a delegate, so its sections follow the same
			// colour rules as the table.
			_leaderboardTotal.Init(ViewModel.LocalizationService, ViewModel.CharacterStateService, ViewModel.CollectReward, SectionColor);
			ViewModel.LeaderBoardService.RatingRewardReceived += LeaderBoardServiceOnRatingRewardReceived;
			// Opens on the global tab; the call does nothing if the table object is inactive here,
			// because of the guard in OnGlobalTabClick.
			OnGlobalTabClick();
		}

		protected override void OnBeforeClose()
		{
			_closeButton.onClick.RemoveListener(Close);
			ViewModel.LeaderBoardService.RatingRewardReceived -= LeaderBoardServiceOnRatingRewardReceived;
			ClearTableFuture();
			ClearResultFuture();
			// Stops a pending PlayTotalDown so it cannot request a table after the window has
			// closed.
			StopAllCoroutines();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Runs when the service reports a collected rating reward: plays the total panel's tween,
		/// clears the service cache and shows the spinner; PlayTotalDown then reloads the global
		/// table.
		/// </summary>
		private void LeaderBoardServiceOnRatingRewardReceived()
		{
			_leaderboardTotal.CollectReward();
			_leaderboardTotal.GetComponent<DOTweenAnimation>().DOPlay();
			ViewModel.LeaderBoardService.ResetCache();
			_spinner.gameObject.SetActive(true);
			StartCoroutine(PlayTotalDown());
		}

		/// <summary>
		/// Leaves the total panel and its tween visible for two seconds, then requests the global
		/// board directly, bypassing OnGlobalTabClick, whose guard would reject the call while the
		/// table is hidden.
		/// </summary>
		private IEnumerator PlayTotalDown()
		{
			yield return new WaitForSeconds(2);
			HideTotal();
			SetGlobalTab();
			UnsetGroupTab();
			RequestTable(BoardType.Global);
		}

		/// <summary>
		/// Detaches from the previous table future without cancelling it, so its later completion
		/// or cancellation is ignored.
		/// </summary>
		private void ClearTableFuture()
		{
			if (_tableFuture != null)
			{
				_tableFuture.Completed -= FutureOnCompleted;
				_tableFuture.Cancelled -= FutureOnCancelled;
			}
		}

		private void ClearResultFuture()
		{
			if (_resultFuture != null)
			{
				_resultFuture.Completed -= FutureOnCompleted;
				_resultFuture.Cancelled -= FutureOnCancelled;
			}
		}

		/// <summary>
		/// Handles both a future that has already finished, by building at once, and one still
		/// pending, by subscribing handlers that detach themselves on either outcome. A cancelled
		/// future only logs an error and leaves the spinner showing.
		/// </summary>
		private void HandleFutureRating(IFuture<LeaderBoardData> future)
		{
			ClearTableFuture();
			_tableFuture = future;

			if (future.IsCompleted)
			{
				BuildWindow(future.Result);
			}
			else if (future.IsCancelled)
			{
				Debug.LogError("Getting rating operation has failed");
			}
			else
			{
				future.Completed += FutureOnCompleted;
				future.Cancelled += FutureOnCancelled;
			}
		}

		/// <summary>
		/// Overload for a single board's future; the collection future has its own overloads with
		/// the same names, and the compiler picks one by the event's delegate type.
		/// </summary>
		private void FutureOnCompleted(IFuture<LeaderBoardData> future)
		{
			future.Completed -= FutureOnCompleted;
			future.Cancelled -= FutureOnCancelled;

			BuildWindow(future.Result);
		}

		private void FutureOnCancelled(IFuture<LeaderBoardData> future)
		{
			future.Completed -= FutureOnCompleted;
			future.Cancelled -= FutureOnCancelled;

			Debug.LogError("Getting rating operation has failed");
		}

		/// <summary>
		/// Picks the panel: results once FinishDateTime is earlier than local DateTime.Now,
		/// requirements when the requirements list is non-null, otherwise the table for
		/// _currentBoard.
		/// </summary>
		private void BuildWindow(LeaderBoardData leaderBoardData)
		{
			if (leaderBoardData.FinishDateTime < DateTime.Now)
			{
				ShowResults();
				return;
			}

			// A non-null requirements list means the player may not enter yet, so the requirements
			// are shown and the table stays hidden. The table is hidden first, as its spinner would
			// otherwise stay over the requirements.
			if (leaderBoardData.Requirementses != null)
			{
				HideTable();
				ShowRequirements();
				_requirementsView.SetData(leaderBoardData.Requirementses, ViewModel.CharacterStateService,
					ViewModel.LocalizationService, ViewModel.QuestsManager, ViewModel.UiManager);
			}
			else
			{
				// HideRequirements turns the spinner on and ShowTable turns it off again, so this
				// order leaves it hidden.
				HideRequirements();
				ShowTable();

				if (_currentBoard == BoardType.Group)
				{
					BuildGroupTable(leaderBoardData);
				}
				else if (_currentBoard == BoardType.Global)
				{
					BuildGlobalTable(leaderBoardData);
				}
			}
		}

		/// <summary>
		/// Fetches both boards together because the total panel needs global and group results at
		/// once; First() is the global data and Last() the group data, following the order in
		/// GetBothRatingData.
		/// </summary>
		private void ShowResults()
		{
			HideTable();
			HideRequirements();

			var future = ViewModel.GetBothRatingData();
			ClearResultFuture();
			_resultFuture = future;

			if (future.IsCompleted)
			{
				ShowTotal();
				_leaderboardTotal.SetData(future.Result.First().Result, future.Result.Last().Result);
			}
			else if (future.IsCancelled)
			{
				Debug.LogError("Getting result rating operation has failed");
			}
			else
			{
				future.Completed += FutureOnCompleted;
				future.Cancelled += FutureOnCancelled;
			}
		}

		private void FutureOnCompleted(IFuture<IEnumerable<IFuture<LeaderBoardData>>> future)
		{
			future.Completed -= FutureOnCompleted;
			future.Cancelled -= FutureOnCancelled;

			ShowTotal();
			_leaderboardTotal.SetData(future.Result.First().Result, future.Result.Last().Result);
		}

		private void FutureOnCancelled(IFuture<IEnumerable<IFuture<LeaderBoardData>>> future)
		{
			future.Completed -= FutureOnCompleted;
			future.Cancelled -= FutureOnCancelled;
			
			Debug.LogError("Getting rating result operation has failed");
		}

		/// <summary>
		/// Builds the group board as point bands: rewards are sorted by MinPoints, highest first,
		/// and each reward heads a section of the players with current &lt;= Points &lt; the
		/// previous reward's MinPoints, highest points first.
		/// </summary>
		private void BuildGroupTable(LeaderBoardData leaderBoardData)
		{
			_content.ClearChildren();

			var players = leaderBoardData.Players;
			var leaderBoardRewards = leaderBoardData.LeaderBoardRewardsData.OrderByDescending(x => x.MinPoints).ToList();
			for (int i = 0; i < leaderBoardRewards.Count; i++)
			{
				LeaderboardRewardView rewardView = Instantiate(_rewardViewPrefab);
				rewardView.SetData(leaderBoardRewards[i], leaderBoardRewards[i].MinPoints);
				rewardView.transform.SetParent(_content);
				rewardView.transform.localScale = Vector3.one;

				// Only the top section header hides its shadow.
				if (i == 0)
				{
					rewardView.Shadow.SetActive(false);
				}

				rewardView.BackgroundImage.color = SectionColor(i);

				int current = leaderBoardRewards[i].MinPoints;
				// The first band has no upper limit. Example: MinPoints 1000, 500 and 0 give bands
				// [1000, MaxValue), [500, 1000) and [0, 500), so a player with 999 points is
				// listed under the 500 reward; players below the lowest MinPoints fall in no band.
				int prev = i > 0 ? leaderBoardRewards[i - 1].MinPoints : int.MaxValue;
				List<LeaderBoardPlayerData> selection =
					players.Where(x => x.Points < prev && x.Points >= current).OrderByDescending(x => x.Points).ToList();

				selection.ForEach(x =>
				{
					LeaderboardPlayerView playerView = Instantiate(_playerViewPrefab);
					playerView.Init(ViewModel.AvatarImageProvider);
					playerView.SetData(x);
					playerView.transform.SetParent(_content);
					playerView.transform.localScale = Vector3.one;
				});

				// An empty band gets a gap row; the gap prefab's text is used as a localization
				// key and replaced by its translation.
				if (selection.Count == 0)
				{
					GameObject gap = Instantiate(_gapPrefab);
					gap.transform.SetParent(_content);
					gap.transform.localScale = Vector3.one;

					TextMeshProUGUI myText = gap.GetComponentInChildren<TextMeshProUGUI>();
					myText.text = ViewModel.LocalizationService.Translate(myText.text);
				}
			}

			SetCurrentTimer(leaderBoardData.FinishDateTime);
			SetMyPlayer(leaderBoardData);
		}

		/// <summary>
		/// Builds the global board as rank bands: rewards are sorted by Rank ascending, and each
		/// section holds the players with previous Rank &lt; Rank &lt;= current, in rank order.
		/// </summary>
		private void BuildGlobalTable(LeaderBoardData leaderBoardData)
		{
			_content.ClearChildren();

			var players = leaderBoardData.Players;
			var leaderBoardRewards = leaderBoardData.LeaderBoardRewardsData.OrderBy(x => x.Rank).ToList();
			for (int i = 0; i < leaderBoardRewards.Count; i++)
			{
				LeaderboardRewardView rewardView = Instantiate(_rewardViewPrefab);
				rewardView.SetData(leaderBoardRewards[i], leaderBoardRewards[i].Rank);
				rewardView.transform.SetParent(_content);
				rewardView.transform.localScale = Vector3.one;

				if (i == 0)
				{
					rewardView.Shadow.SetActive(false);
				}

				rewardView.BackgroundImage.color = SectionColor(i);

				int current = leaderBoardRewards[i].Rank;
				// Example: reward ranks 1, 3 and 10 give sections for rank 1, ranks 2 to 3 and
				// ranks 4 to 10; players ranked after the last reward rank appear in no section.
				int prev = i > 0 ? leaderBoardRewards[i - 1].Rank : int.MinValue;
				List<LeaderBoardPlayerData> selection =
					players.Where(x => x.Rank > prev && x.Rank <= current).OrderBy(x => x.Rank).ToList();

				selection.ForEach(x =>
				{
					LeaderboardPlayerView playerView = Instantiate(_playerViewPrefab);
					playerView.Init(ViewModel.AvatarImageProvider);
					playerView.SetData(x);
					playerView.transform.SetParent(_content);
					playerView.transform.localScale = Vector3.one;
				});

				if (selection.Count == 0)
				{
					GameObject gap = Instantiate(_gapPrefab);
					gap.transform.SetParent(_content);
					gap.transform.localScale = Vector3.one;

					TextMeshProUGUI myText = gap.GetComponentInChildren<TextMeshProUGUI>();
					myText.text = ViewModel.LocalizationService.Translate(myText.text);
				}
			}

			SetCurrentTimer(leaderBoardData.FinishDateTime);
			SetMyPlayer(leaderBoardData);
		}

		private void SetCurrentTimer(DateTime dateTime)
		{
			_currentTimer.Init(ViewModel.LocalizationService, ViewModel.DefaultMonoBehaviour, dateTime);
			_currentTimer.gameObject.SetActive(true);
		}

		/// <summary>
		/// Shows the pinned own row only if some player's Cid matches the current character;
		/// otherwise it stays hidden, as HideTable left it.
		/// </summary>
		private void SetMyPlayer(LeaderBoardData leaderBoardData)
		{
			LeaderBoardPlayerData player = leaderBoardData.Players.Find(x => x.Cid == ViewModel.CharacterStateService.CharacterId);
			if (player != null)
			{
				_myPlayerView.gameObject.SetActive(true);
				_myPlayerView.Init(ViewModel.AvatarImageProvider);
				_myPlayerView.SetData(player);
			}
		}

		/// <summary>
		/// Tab clicks are ignored while the table is hidden, that is while a request is pending or
		/// the requirements or total panel is shown.
		/// </summary>
		public void OnGlobalTabClick()
		{
			if (!_table.activeSelf)
			{
				return;
			}

			HideTable();
			SetGlobalTab();
			UnsetGroupTab();
			RequestTable(BoardType.Global);
		}

		public void OnGroupTabClick()
		{
			if (!_table.activeSelf)
			{
				return;
			}

			HideTable();
			SetGroupTab();
			UnsetGlobalTab();
			RequestTable(BoardType.Group);
		}

		/// <summary>
		/// Both timers are hidden so that only the one chosen here is shown again, by
		/// SetCurrentTimer, after the table is built.
		/// </summary>
		private void RequestTable(BoardType type)
		{
			_globalTimer.gameObject.SetActive(false);
			_localTimer.gameObject.SetActive(false);

			_currentBoard = type;
			_currentTimer = type == BoardType.Group ? _localTimer : _globalTimer;

			var future = type == BoardType.Group
				? ViewModel.GetLocalRatingData()
				: ViewModel.GetGlobalRatingData();
			HandleFutureRating(future);
		}

		private void SetGlobalTab()
		{
			_globalTabIcon.material = _tabEnabledMaterial;
			_globalTabImage.color = _tabEnabledColor;
		}

		private void UnsetGlobalTab()
		{
			_globalTabIcon.material = _tabDisabledMaterial;
			_globalTabImage.color = _tabDisabledColor;
		}

		private void SetGroupTab()
		{
			_groupTabIcon.material = _tabEnabledMaterial;
			_groupTabImage.color = _tabEnabledColor;
		}

		private void UnsetGroupTab()
		{
			_groupTabIcon.material = _tabDisabledMaterial;
			_groupTabImage.color = _tabDisabledColor;
		}

		private void ShowTable()
		{
			_table.SetActive(true);
			_spinner.SetActive(false);
		}

		/// <summary>
		/// Also hides the own row, which SetMyPlayer shows again only when the player is in the new
		/// data.
		/// </summary>
		private void HideTable()
		{
			_table.SetActive(false);
			_myPlayerView.gameObject.SetActive(false);
			_spinner.SetActive(true);
		}

		/// <summary>
		/// Both tabs look deselected while the total panel replaces the table.
		/// </summary>
		private void ShowTotal()
		{
			UnsetGroupTab();
			UnsetGlobalTab();
			_leaderboardTotal.gameObject.SetActive(true);
			_spinner.SetActive(false);
		}

		private void HideTotal()
		{
			_leaderboardTotal.gameObject.SetActive(false);
			_spinner.SetActive(true);
		}

		/// <summary>
		/// Both tabs look deselected while the requirements panel replaces the table.
		/// </summary>
		private void ShowRequirements()
		{
			UnsetGroupTab();
			UnsetGlobalTab();
			_requirementsView.gameObject.SetActive(true);
			_spinner.SetActive(false);
		}

		private void HideRequirements()
		{
			_requirementsView.gameObject.SetActive(false);
			_spinner.SetActive(true);
		}

		/// <summary>
		/// Indexes 0, 1 and 2 get the first, second and third place colours; every later index
		/// shares _otherPlaceColor.
		/// </summary>
		private Color SectionColor(int index)
		{
			switch (index)
			{
				case 0:
					return _firstPlaceColor;
				case 1:
					return _secondPlaceColor;
				case 2:
					return _therdPlaceColor;
				default:
					return _otherPlaceColor;
			}
		}

		#endregion
	}
}
