/*
 * Holds one chat quote as a text key together with the quote type it belongs to.
 */
namespace Ui.Quotes
{
  public class Quote
  {
    public string Text;
    public QuoteType QuoteType;

    public Quote(string text, QuoteType quoteType)
    {
      Text = text;
      QuoteType = quoteType;
    }
  }
}
