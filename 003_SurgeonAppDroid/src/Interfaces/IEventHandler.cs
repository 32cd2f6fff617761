/*
 * Paired calls for attaching and later detaching a component's event handlers.
 */
namespace SurgeonApp.Droid.Interfaces
{
    public interface IEventHandler
    {
        void AddEventHandlers();

        void RemoveEventHandlers();
    }
}
