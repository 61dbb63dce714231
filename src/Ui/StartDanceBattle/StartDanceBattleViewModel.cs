/*
 * Backs the dance battle start window. It exposes the player's rating, answers the skill buttons
 * with a coming-soon notice, and switches from the main scene to the battle scene.
 */
using DanceBattle.Services;
using Services;
using Services.Definitions;
using Services.Resource;
using Ui.Base;
using Ui.LoadingScreen;
using Ui.Mainscreen;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Ui.StartDanceBattle
{
	public class StartDanceBattleViewModel : AViewModel
	{
		[Inject]
		private CharacterStateService _characterStatsService;
		
		[Inject]
		private ContextMessageManager _contextMessageManager;

		[Inject]
		private ISplashScreenService _splashScreenService;

		[Inject]
		private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;
		
		[Inject]
		private DefinitionService _definitionService;

		[Inject]
		private DanceCooldownService _danceCooldownService;
		
		[Inject]
		private UiManager _uiManager;
		
		public int Rating => _characterStatsService.CharacterStatsModel.Rating;

		public void UpgradeSkills()
		{
			_contextMessageManager.ShowNeutral("notice_skills_coming_soon");
		}

		/// <summary>
		/// Returns early if DanceBattle is already the active scene. Otherwise it fires the destroy
		/// signal first, so listeners run before teardown. It then uninjects definitions, resets
		/// cooldowns, clears all map characters, floors and objects, and prunes resources. Finally
		/// it unloads Main, loads DanceBattle additively, calls CrunchDisable and shows the splash.
		/// </summary>
		public void FindMatch()
		{
			var scene = SceneManager.GetActiveScene();
			if (scene.name == "DanceBattle")
			{
				Debug.Log("[MainscreenViewModel] DanceBattle is already loaded.");
				return;
			}
			
			_mainSceneIsGoingToDestroySignal.Fire();

			_definitionService.Uninject();

			_danceCooldownService.Reset();

			var mapModel = Container.Resolve<Map.MapModel>();
			mapModel.RemoveAllCharacters();
			mapModel.RemoveAllFloors();
			mapModel.RemoveAllObjects();

			Container.Resolve<ResourcesService>().Prune();
			SceneManager.UnloadSceneAsync("Main");
			SceneManager.LoadScene("DanceBattle", LoadSceneMode.Additive);
			
			_uiManager.CrunchDisable();
			_splashScreenService.ShowSplash(false);
		}
		
		protected override void OnBeforeViewClosed()
		{
		}

		/// <summary>
		/// The index is ignored; every skill shows the same notice.
		/// </summary>
		public void OnSkillSelected(int i)
		{
			_contextMessageManager.ShowNeutral("notice_skills_coming_soon");
		}
	}
}
