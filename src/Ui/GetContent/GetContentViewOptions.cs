using Services.StuffObtainigService;
using Ui.Base;

namespace Ui.GetContent
{
    /// <summary>
    /// The item the player lacks, and the subtitle that says why the window opened.
    /// </summary>
    public class GetContentViewOptions : IViewOptions
    {
        public GetContentViewOptions(string subtitleKey, IObtainableItem item)
        {
            SubtitleKey = subtitleKey;
            Item = item;
        }

        public string SubtitleKey { get; private set; }
        public IObtainableItem Item { get; private set; }
    }
}
