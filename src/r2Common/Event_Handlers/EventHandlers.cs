/*
 * Delegate types for handlers that take one string or one bool.
 */
namespace Velneto.RISr2.r2Common.Event_Handlers
{
    public class EventHandlers
    {
        public delegate void StringEventHandler(string value);
        public delegate void BooleanEventHandler(bool value);
    }
}
