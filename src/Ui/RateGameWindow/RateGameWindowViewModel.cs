/*
 * Holds the state and actions of the rate-game dialog. The window mode and the chosen rating are
 * observed values that the view listens to. Applying a rating moves to gratitude when it is above
 * three and to commentary otherwise. Commentary records the rating, sends feedback and switches to
 * excuses. The store path records the rating and opens the store page. After injection a lock
 * stops the modal blocker from closing the dialog on click, and the lock is released when the view
 * closes.
 */
using Services;
using Services.Store;
using Ui.Base;
using Utils;
using Utils.Locker;
using Zendesk;
using Zenject;

namespace Ui.RateGameWindow
{
  public class RateGameWindowViewModel : AViewModel
  {
    #region Fields

    [Inject]
    private StoreService _storeService;

    [Inject]
    private RateGameService _rateGameService;

    [Inject]
    private DefaultMonoBehaviour _defaultMonoBehaviour;
    
    [Inject]
    private ZendeskManager _zendeskManager;

    [Inject]
    private UiManager _uiManager;

    [Inject]
    private ApplicationConfig _applicationConfig;

    /// <summary>
    /// The same Lock instance must be used to unlock the modal blocker, which is why it is kept
    /// here.
    /// </summary>
    private Lock _modalBlockerLocker;

    /// <summary>
    /// Starts in RateGame mode with a rating of 5, so all stars are lit until the player chooses.
    /// </summary>
    public ObservedValue<RateGameWindowMode> SelectedWindowMode = new ObservedValue<RateGameWindowMode>(RateGameWindowMode.RateGame);
    public ObservedValue<int> SelectedRating = new ObservedValue<int>(5);

    #endregion
    
    #region Methods

    public void Rate(int rating)
    {
      SelectedRating.Value = rating;
    }

    public void ApplyRating()
    {
      // The threshold is strict: 4 or 5 leads to Gratitude, and 3 or lower leads to Commentary.
      if (SelectedRating.Value > 3)
      {
        SelectedWindowMode.Value = RateGameWindowMode.Gratitude;
      }
      else
      {
        SelectedWindowMode.Value = RateGameWindowMode.Commentary;
      }
    }

    public void RateInStore()
    {
      _rateGameService.Rate(SelectedRating.Value);
      _applicationConfig.OpenStorePage();
    }

    public void SendCommentary(string feedback)
    {
      _rateGameService.Rate(SelectedRating.Value);
      // Sends the rating held by the service after Rate, together with the player's text, then
      // switches to the excuses panel.
      _zendeskManager.SendFeedback(_rateGameService.Rating, feedback);
      SelectedWindowMode.Value = RateGameWindowMode.Excuses;
    }

    public void BackToRate()
    {
      SelectedWindowMode.Value = RateGameWindowMode.RateGame;
    }

    protected override void OnPostInject()
    {
      _modalBlockerLocker = new Lock();
      // Created after injection, once _uiManager is set; this stops clicks on the modal blocker
      // from closing the dialog.
      _uiManager.LockModalBlockerClickClose(_modalBlockerLocker);
    }

    protected override void OnBeforeViewClosed()
    {
      _uiManager.UnlockModalBlockerClickClose(_modalBlockerLocker);
    }

    #endregion
  }
}
