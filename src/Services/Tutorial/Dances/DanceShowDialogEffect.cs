/*
 * A tutorial effect that shows a dance dialog using the JSON "dialog_params" data and closes it on
 * destroy.
 */
using DanceBattle.Services;
using Newtonsoft.Json;
using Zenject;

namespace Services.Tutorial.Dances
{
	public class DanceShowDialogEffect : AEffect
	{
		[JsonProperty("dialog_params")]
		private TutorialDialogData data;

		[Inject] private DanceDialogService _danceDialogService;

		protected override void OnEffect()
		{
			_danceDialogService.ShowDialog(data);
		}

		protected override void OnDestroy()
		{
			_danceDialogService.Close();
		}
	}
}
