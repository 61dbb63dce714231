/*
 * Shows the rate-game dialog and mirrors its view model. Mode changes switch which of the four
 * panels is visible, and rating changes recolour the stars. Button handlers forward star picks,
 * apply, store, commentary and back actions to the view model, and the later, store and close
 * buttons also close the window. Subscriptions are made when the view model is ready and removed
 * before closing.
 */
using System.Collections.Generic;
using TMPro;
using Ui.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.RateGameWindow
{
  [ViewDefinition("Ui/Windows/RateGameWindow", "RateGame", UiLayer.Dialog)]
  public class RateGameWindowView : AView<RateGameWindowViewModel>
  {
    #region SerializeFiedls

    [SerializeField]
    private RectTransform _rateGamePanel;

    [SerializeField]
    private RectTransform _gratitudePanel;

    [SerializeField]
    private RectTransform _commentaryPanel;

    [SerializeField]
    private TextMeshProUGUI _commentaryTextMeshProText;

    [SerializeField]
    private RectTransform _excusesPanel;
    
    [SerializeField]
    private List<Image> _rateStars = new List<Image>();
    #endregion

    #region Methods

    /// <summary>
    /// The getter reads the view model. The setter only shows the one panel that matches the given
    /// mode and hides the other three.
    /// </summary>
    private RateGameWindowMode SelectedWindowMode
    {
      get { return ViewModel.SelectedWindowMode.Value; }
      set
      {
        _rateGamePanel.gameObject.SetActive(value == RateGameWindowMode.RateGame);
        _gratitudePanel.gameObject.SetActive(value == RateGameWindowMode.Gratitude);
        _commentaryPanel.gameObject.SetActive(value == RateGameWindowMode.Commentary);
        _excusesPanel.gameObject.SetActive(value == RateGameWindowMode.Excuses);
      }
    }
    
    /// <summary>
    /// The setter colours stars by index: stars below the rating turn white and the rest black.
    /// With five stars and a rating of 3, stars 0–2 are white and stars 3–4 are black.
    /// </summary>
    private int SelectedRating
    {
      get { return ViewModel.SelectedRating.Value; }
      set
      {
        for (int i = 0; i < _rateStars.Count; i++)
        {
          if (i < value)
          {
            _rateStars[i].color = new Color(1f, 1f, 1f);
          }
          else
          {
            _rateStars[i].color = new Color(0f, 0f, 0f);
          }
        }
      }
    }

    protected override void OnViewModelReady()
    {
      ViewModel.SelectedWindowMode.Changed += SelectedWindowModeOnChanged;
      ViewModel.SelectedRating.Changed += SelectedRatingOnChanged;
      // Applies the current rating once, because Changed only fires on later updates, so the stars
      // match the model from the start.
      SelectedRating = ViewModel.SelectedRating.Value;
    }

    protected override void OnBeforeClose()
    {
      // Unsubscribes the handlers added in OnViewModelReady, so a closed view no longer reacts to
      // the view model.
      ViewModel.SelectedWindowMode.Changed -= SelectedWindowModeOnChanged;
      ViewModel.SelectedRating.Changed -= SelectedRatingOnChanged;
    }

    /// <summary>
    /// Receives the star's rating from the button's click argument and passes it on to the view
    /// model without checking it.
    /// </summary>
    public void OnRateButtonClick(int rate)
    {
      ViewModel.Rate(rate);
    }

    public void OnApplyRatingButtonClick()
    {
      ViewModel.ApplyRating();
    }

    public void OnRateLaterButtonClick()
    {
      Close();
    }

    public void OnRateInStoreButtonClick()
    {
      ViewModel.RateInStore();
      Close();
    }

    public void OnCloseButtonClick()
    {
      Close();
    }

    public void OnSendCommentaryButtonClick()
    {
      // Sends whatever text is in the TextMeshPro field at the moment of the click.
      ViewModel.SendCommentary(_commentaryTextMeshProText.text);
    }

    public void OnBackToRatePanelButtonClick()
    {
      ViewModel.BackToRate();
    }

    private void SelectedWindowModeOnChanged(RateGameWindowMode rateGameWindowMode)
    {
      SelectedWindowMode = rateGameWindowMode;
    }

    private void SelectedRatingOnChanged(int rating)
    {
      SelectedRating = rating;
    }

    #endregion
  }
}
