using Ui.Base;
using Ui.EventCreate;

namespace Ui.Events
{
    /// <summary>
    /// Opens the events window on one event: its location type is selected and its entry opened.
    /// </summary>
    public class EventsViewOptions : IViewOptions
    {
        public EventsViewOptions(EventViewModel eventViewModel)
        {
            EventViewModel = eventViewModel;
        }

        public EventViewModel EventViewModel { get; private set; }
    }
}
