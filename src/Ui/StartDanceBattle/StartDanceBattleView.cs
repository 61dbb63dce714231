/*
 * Window with id games, loaded from the StartDanceBattle prefab. It shows the player's rating and
 * forwards button clicks to its view model.
 */
using TMPro;
using Ui.ActionMenu;
using Ui.Base;
using UnityEngine;
using Zenject;

namespace Ui.StartDanceBattle
{
	[ViewDefinition(
		prefabPath: "Ui/Windows/StartDanceBattle",
		id: "games")]
	public class StartDanceBattleView : AView<StartDanceBattleViewModel>, IClosable
	{
		[SerializeField]
		private TextMeshProUGUI _ratingTextMeshProText;

		private bool _statsFlyInAnimationInProgress;

		public void OnCloseButtonClick()
		{
			Close();
		}

		public void OnUpgradeSkillsButtonClick()
		{
			ViewModel.UpgradeSkills();
		}

		/// <summary>
		/// Asks the view model to switch scenes, then closes this window.
		/// </summary>
		public void OnFindMatchButtonClick()
		{
			ViewModel.FindMatch();
			
			Close();
		}
		
		public void OnSkillButtonClick(int i)
		{
			ViewModel.OnSkillSelected(i);
		}

		/// <summary>
		/// The rating text is set once, when the view model is ready.
		/// </summary>
		protected override void OnViewModelReady()
		{
			_ratingTextMeshProText.text = ViewModel.Rating.ToString();
		}

		protected override void OnBeforeClose()
		{
		}
	}
}
