/*
 * Builds a quote picker popup. Once the view model is ready, it creates a QuoteView for each
 * popular quote in the horizontal container and a QuoteTypeView for each quote type in the grid.
 * Picking a popular quote raises QuoteSelected with that quote and closes the popup. The emoticon,
 * backspace and done buttons each raise their own event, and done also closes the popup.
 */
using System;
using System.Collections.Generic;
using Ui.ActionMenu;
using Ui.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Quotes
{
  [ViewDefinition("Ui/Panels/Social_Chat/Quotes/Quotes", "keyboard_quotes", UiLayer.PopUp)]
  public class QuotesView : AView<QuotesViewModel>, IClosable
  {
    #region Events

    public event Action<Quote> QuoteSelected = delegate { };
    public event Action OnEmoticonButtonClicked = delegate { };
    public event Action OnBackspaceButtonClicked = delegate { };
    public event Action OnDoneButtonClicked = delegate { };

    #endregion

    #region SerializeFields

    [SerializeField]
    private HorizontalLayoutGroup _popularQuotesContainer;

    [SerializeField]
    private GridLayoutGroup _quotesTypesContainer;

    [SerializeField]
    private HorizontalLayoutGroup _buttonsContainer;

    [SerializeField]
    private QuoteView _quoteViewPrefab;

    [SerializeField]
    private QuoteTypeView _quoteTypeViewPrefab;

    #endregion

    #region Fields

    /// <summary>
    /// Views created for popular quotes, kept so that Redraw can destroy them before building new
    /// ones.
    /// </summary>
    private List<QuoteView> quoteViews = new List<QuoteView>();
    /// <summary>
    /// Typed as QuoteView because QuoteTypeView derives from it.
    /// </summary>
    private List<QuoteView> quoteTypeViews = new List<QuoteView>();

    #endregion

    #region Methods

    protected override void OnViewModelReady()
    {
      Redraw();
    }

    /// <summary>
    /// Destroys the views built earlier, then creates one view per item from the current view
    /// model, first popular quotes and then quote types.
    /// </summary>
    private void Redraw()
    {
      foreach (var quoteView in quoteViews)
      {
        Destroy(quoteView.gameObject);
      }

      foreach (var quote in ViewModel.PopularQuotes)
      {
        Instantiate(quote);
      }

      foreach (var quoteTypeView in quoteTypeViews)
      {
        Destroy(quoteTypeView.gameObject);
      }

      foreach (var quoteType in ViewModel.QuotesTypes)
      {
        Instantiate(quoteType);
      }
    }

    /// <summary>
    /// SetParent is called with worldPositionStays false, so the local transform is kept when
    /// parenting into the layout.
    /// </summary>
    private void Instantiate(Quote viewModel)
    {
      // Neither private Instantiate overload accepts a QuoteView, so this call goes to Unity's
      // generic Instantiate and clones the prefab.
      var quoteView = Instantiate(_quoteViewPrefab);
      // The handler is attached before the view gets its model, so any click on the new view
      // reaches OnQuoteSelected.
      quoteView.Clicked += OnQuoteSelected;
      quoteView.SetViewModel(viewModel);
      quoteView.transform.SetParent(_popularQuotesContainer.transform, false);
      quoteViews.Add(quoteView);
    }

    private void Instantiate(QuoteType viewModel)
    {
      // Clones the type prefab through Unity's generic Instantiate, in the same way as for popular
      // quotes.
      var quoteView = Instantiate(_quoteTypeViewPrefab);
      quoteView.Clicked += OnQuoteTypeSelected;
      quoteView.SetViewModel(viewModel);
      quoteView.transform.SetParent(_quotesTypesContainer.transform);
      quoteTypeViews.Add(quoteView);
    }

    private void OnQuoteSelected(Quote quote)
    {
      // Subscribers get the chosen quote before the popup closes.
      QuoteSelected.Invoke(quote);
      Close();
    }

    private void OnQuoteTypeSelected(Quote quote)
    {
    }

    public void OnEmoticonButtonClick()
    {
      OnEmoticonButtonClicked.Invoke();
    }

    public void OnBackspaceButtonClick()
    {
      OnBackspaceButtonClicked.Invoke();
    }

    public void OnDoneButtonClick()
    {
      OnDoneButtonClicked.Invoke();
      Close();
    }

    protected override void OnBeforeClose()
    {
    }

    #endregion
  }
}
