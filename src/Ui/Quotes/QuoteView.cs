/*
 * Shows one selectable quote as a text button. SetViewModel stores the quote and redraws, and
 * OnClick passes the stored quote to every Clicked subscriber.
 */
using System;
using Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Quotes
{
  public class QuoteView : MonoBehaviour
  {
    #region Events

    /// <summary>
    /// Starting with an empty delegate lets OnClick invoke the event even when nothing has
    /// subscribed.
    /// </summary>
    public event Action<Quote> Clicked = delegate { };

    #endregion

    #region Fields

    [SerializeField]
    protected Text _quoteText;

    protected Quote _viewModel;

    #endregion

    #region Methods

    public virtual void SetViewModel(Quote viewModel)
    {
      // A null quote is rejected before it is stored, so Redraw never reads text from a null
      // model.
      if (viewModel == null)
      {
        throw new ArgumentNullException("viewModel must be not null");
      }
      _viewModel = viewModel;
      Redraw();
    }

    protected virtual void Redraw()
    {
      _quoteText.text = _viewModel.Text;
    }

    public void OnClick()
    {
      Clicked.Invoke(_viewModel);
    }

    #endregion
  }
}
