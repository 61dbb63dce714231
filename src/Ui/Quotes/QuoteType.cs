/*
 * Ten quote categories with lower-case member names, implicitly numbered 0 to 9 in declaration
 * order.
 */
using static Common.ResourceProvider;

namespace Ui.Quotes
{
    public enum QuoteType
    {
        greetings,
        goodbyes,
        requests,
        suggestions,
        emotions_positive,
        emotions_negative,
        relationships_positive,
        relationships_negative,
        questions,
        answers
    }
}
