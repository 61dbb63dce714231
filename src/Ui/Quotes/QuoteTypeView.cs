/*
 * Shows a quote type on a quote button by writing the key returned by GetLocalizationKey straight
 * into the inherited text.
 */
using TMPro;
using UnityEngine;
using Zenject;

namespace Ui.Quotes
{
  public class QuoteTypeView : QuoteView
  {
    #region Fields

    /// <summary>
    /// Hides the base _viewModel, so the base class's Redraw and OnClick never see this value.
    /// </summary>
    protected new QuoteType _viewModel;

    #endregion

    #region Methods

    public virtual void SetViewModel(QuoteType viewModel)
    {
      _viewModel = viewModel;
      Redraw();
    }

    protected override void Redraw()
    {
      _quoteText.text = _viewModel.GetLocalizationKey();
    }

    #endregion
  }
}
