/*
 * Holds the services the leaderboard window needs as readonly fields, set once in the constructor,
 * and passes the rating service's global and local futures and its reward collection through to
 * the view. GetBothRatingData wraps both futures into one collection future for the results panel.
 */
using Services;
using Services.RaitingService;
using Services.Quests;
using Services.Localization;
using Ui.Base;
using Ui.Quests;
using Utils;

namespace Ui.Leaderboard
{
	public class LeaderboardViewModel : AViewModel
	{
		public readonly ILeaderBoardService LeaderBoardService;
		public readonly ILocalizationService LocalizationService;
		public readonly DefaultMonoBehaviour DefaultMonoBehaviour;
		public readonly ICharacterAvatarImageProvider AvatarImageProvider;
		public readonly QuestsManager QuestsManager;
		public readonly CharacterStateService CharacterStateService;
		public readonly UiManager UiManager;

		public LeaderboardViewModel(ILeaderBoardService leaderBoardService,
			ILocalizationService localizationService, DefaultMonoBehaviour defaultMonoBehaviour,
			ICharacterAvatarImageProvider avatarImageProvider, QuestsManager questsManager,
			CharacterStateService characterStateService, UiManager uiManager)
		{
			LeaderBoardService = leaderBoardService;
			LocalizationService = localizationService;
			DefaultMonoBehaviour = defaultMonoBehaviour;
			AvatarImageProvider = avatarImageProvider;
			QuestsManager = questsManager;
			CharacterStateService = characterStateService;
			UiManager = uiManager;
		}

		public IFuture<LeaderBoardData> GetGlobalRatingData()
		{
			return LeaderBoardService.GlobalRating;
		}

		public IFuture<LeaderBoardData> GetLocalRatingData()
		{
			return LeaderBoardService.LocalRating;
		}

		public void CollectReward()
		{
			LeaderBoardService.CollectReward();
		}

		/// <summary>
		/// The view relies on this order, global then local: it reads First() as the global results
		/// and Last() as the group results.
		/// </summary>
		public FutureCollectionFuture<LeaderBoardData> GetBothRatingData()
		{
			return new FutureCollectionFuture<LeaderBoardData>(new[]
			{
				GetGlobalRatingData(), GetLocalRatingData()
			});
		}
	}
}
