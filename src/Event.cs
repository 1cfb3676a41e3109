/*
 * Binds an EventType to one handler delegate, either parameterless or taking a dictionary keyed by
 * Events.PARAM_TYPE. The constructor chosen fixes CallType, and only the matching delegate field
 * is assigned, so callers check GetCallType before choosing which Handle overload to call.
 */
using System;
using System.Collections.Generic;

namespace FishHunter { 
    public class Event
    {
        public enum CallType
        {
            NO_PARAM = 0,
            PARAM
        };
        public delegate void EventCall();
        public delegate void EventCallParam(Dictionary<Events.PARAM_TYPE,Object> paramList);
        public EventType eventType;
        private CallType callType;
        private EventCall funcCall;
        private EventCallParam funcCallParam;

        public Event(EventType _type, EventCall _handler)
        {
            eventType = _type;
            funcCall = _handler;
            callType = CallType.NO_PARAM;
        }

        public Event(EventType _type, EventCallParam _handler)
        {
            callType = CallType.PARAM;
            eventType = _type;
            funcCallParam = _handler;
        }

        public CallType GetCallType
        {
            get
            {
                return callType;
            }
        }

        /// <summary>
        /// Invokes funcCall, which only the parameterless constructor assigns; use this overload
        /// only when GetCallType is NO_PARAM.
        /// </summary>
        public void Handle() 
        {
            funcCall();
        }

        /// <summary>
        /// Passes the dictionary unchanged to the handler set by the parameter constructor.
        /// </summary>
        public void Handle(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            funcCallParam(paramList);
        }

        public enum EventType
        {
            PLAYER_GROW = 0,
            PLAYER_GROW_PARTICLES,
            PLAYER_DEATH,
            GAME_OVER,
            FART,
            DNA_GET,
            DNA_EVOLVE,
            MAX_SPEED,
            TURN,
            PLAYER_SPAWN,
            BUBBLE_GET
        };
    }
}
