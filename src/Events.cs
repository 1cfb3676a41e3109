using System;
using System.Collections.Generic;

namespace FishHunter
{
    /// <summary>
    /// Static event bus: handlers are kept per event type in the order they were added. A raise
    /// runs the handlers that were registered when it began, so a handler may raise other events,
    /// add handlers or clear them on the way.
    /// </summary>
    public class Events
    {
        public enum PARAM_TYPE
        {
            POSITION,
            SCALE,
            FISH_WIDTH,
            DIR,
            INDEX,
            FISH
        };

        private static Dictionary<Event.EventType, List<Event>> handlers;

        public static void Initialize()
        {
            handlers = new Dictionary<Event.EventType, List<Event>>();
        }

        public static void Add(Event e)
        {
            List<Event> list;
            if (!handlers.TryGetValue(e.eventType, out list))
            {
                list = new List<Event>();
                handlers.Add(e.eventType, list);
            }
            list.Add(e);
        }

        /// <summary>
        /// Removes every handler of the type, whoever added it.
        /// </summary>
        public static void ClearHandlers(Event.EventType type)
        {
            handlers.Remove(type);
        }

        public static void RaiseEvent(Event.EventType type, Dictionary<PARAM_TYPE, Object> paramList)
        {
            List<Event> list;
            if (!handlers.TryGetValue(type, out list))
            {
                return;
            }

            foreach (Event e in list.ToArray())
            {
                if (e.GetCallType == Event.CallType.NO_PARAM)
                {
                    e.Handle();
                }
                else
                {
                    e.Handle(paramList);
                }
            }
        }
    }
}
