/*
 * Immutable pair of a localization key and a style name, carrying one caption from the view model
 * to the view.
 */
namespace DanceBattle.HittingAccuracyShower
{
    public class HittingAccuracyVisualizationData
    {
        public HittingAccuracyVisualizationData(string text, string style)
        {
            Text = text;
            Style = style;
        }

        public string Text { get; private set; }
        public string Style { get; private set; }
    }
}
