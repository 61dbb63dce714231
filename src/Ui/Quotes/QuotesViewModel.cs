/*
 * Builds the data for the quote picker. For each quote type it creates ten quotes whose keys
 * follow the pattern quote_name_{type}_{n}, with n from 1 to 10. For a type A, that gives
 * quote_name_A_1 through quote_name_A_10. The three popular quotes are the first three entries,
 * which are keys 1 to 3 of the first type that GetValues returns. If there are no quote types,
 * Quotes[0] throws.
 */
using System.Collections.Generic;
using Ui.Base;

namespace Ui.Quotes
{
  public class QuotesViewModel : AViewModel
  {
    private const int QUOTES_LOCALIZATION_KEYS_COUNT = 10;

    public QuotesViewModel()
    {
      Quotes = new List<Quote>();
      PopularQuotes = new List<Quote>();
      QuotesTypes = EnumExtension.GetValues<QuoteType>();

      var quoteNameKey = "quote_name_{0}_{1}";

      foreach (var quoteType in EnumExtension.GetValues<QuoteType>())
      {
        for (int i = 1; i <= QUOTES_LOCALIZATION_KEYS_COUNT; i++)
        {
          Quotes.Add(new Quote(string.Format(quoteNameKey, quoteType.ToString(), i), quoteType));
        }
      }

      PopularQuotes.Add(Quotes[0]);
      PopularQuotes.Add(Quotes[1]);
      PopularQuotes.Add(Quotes[2]);
    }

    #region Properties

    public List<Quote> Quotes { get; private set; }
    public List<Quote> PopularQuotes { get; private set; }
    public IEnumerable<QuoteType> QuotesTypes { get; private set; }

    #endregion

    #region Methods

    protected override void OnBeforeViewClosed()
    {
    }

    #endregion
  }
}
