/*
 * Callback type that takes only an EventId and returns nothing.
 */
namespace Automation.LordaVia
{
    public delegate void NativeEventHandler(EventId id);
}
