/*
 * An event batch that renders its contents as a single string through GetContent.
 */
namespace Mellemex.EventLog.Events
{
    public interface IEventPack
    {
        string GetContent();
    }
}
