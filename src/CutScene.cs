/*
 * Runs a timeline of events: AddEvent records each event and stretches EndTime to the latest event
 * end, and Update moves CurrentTime forward, starts each event once its Time is reached and
 * updates started, unfinished ones. A plain pause freezes everything, while an interactive pause
 * stops the clock and event updates but still lets due events start. Once the clock passes EndTime
 * the scene either rewinds and resets every event when looping or reports IsFinished. Initialize
 * must run before playback to clear the clock, the flags and event state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class CutScene
    {
        public TimeSpan CurrentTime;
        protected List<CutSceneEvent> events;
        bool pause;
        bool interactivePause;
        bool loop;
        /// <summary>
        /// Latest Time + Duration of any added event; example: events at 0 s lasting 2 s and at 1 s
        /// lasting 3 s give 4 s.
        /// </summary>
        TimeSpan TotalTime;
        bool finished;
        /// <summary>
        /// Name of the event most recently started, kept for outside inspection.
        /// </summary>
        public string LastEvent;

        public CutScene()
        {
            events = new List<CutSceneEvent>();
            loop = false;
        }

        public virtual void Initialize()
        {
            CurrentTime = new TimeSpan(0, 0, 0);
            pause = false;
            interactivePause = false;
            finished = false;
            for (int i = 0; i < events.Count; i++)
            {
                events[i].Reset();
            }
        }

        public void AddEvent(CutSceneEvent e)
        {
            events.Add(e);
            if (e.Time + e.Duration > TotalTime)
                TotalTime = e.Time + e.Duration;
        }

        public void Pause()
        {
            pause = true;
        }

        public void InteractivePause()
        {
            interactivePause = true;
        }

        public void Resume()
        {
            pause = false;
            interactivePause = false;
        }

        public bool IsFinished
        {
            get { return finished; }
        }

        /// <summary>
        /// Reports only the plain pause; an interactive pause is not reflected here.
        /// </summary>
        public bool IsPaused
        {
            get { return pause; }
        }

        public bool Loop
        {
            get { return loop; }
            set { loop = value; }
        }

        public TimeSpan EndTime
        {
            get { return TotalTime; }
        }

        //Gets executed every frame. Elapsed frame time in seconds is in gt 
        public virtual void Update(float gt)
        {
            if (!pause)
            {
                // A looping scene rewinds on the first update past the end, so finished is never
                // set while Loop is true.
                if (Loop == true && CurrentTime > TotalTime)
                {
                    CurrentTime = new TimeSpan(0);
                    for (int i = 0; i < events.Count; i++)
                    {
                        events[i].Reset();
                    }
                }

                // The update that carries the clock past EndTime still starts and updates events;
                // finished is set on the following call.
                if (CurrentTime <= TotalTime)
                {
                    TimeSpan TimeSincelastFrame = TimeSpan.FromSeconds(gt);

                    if (!interactivePause)
                    {
                        CurrentTime = CurrentTime.Add(TimeSincelastFrame);
                    }

                    // Events are checked in the order they were added, so events due in the same
                    // frame start in that order.
                    for (int i = 0; i < events.Count; i++)
                    {
                        //check wether an event has to be activated
                        if (CurrentTime >= events[i].Time
                           && !events[i].IsStarted
                           && !events[i].IsFinished)
                        {
                            LastEvent = events[i].Name;
                            events[i].Start();
                        }

                        if (events[i].IsStarted && !events[i].IsFinished && !interactivePause)
                        {
                            // Events receive the raw frame time, not the scene clock, so each
                            // event keeps its own progress.
                            events[i].Update(gt);
                        }
                    }
                }
                else if (CurrentTime > TotalTime)
                {
                    finished = true;
                }
            }
        }

        /// <summary>
        /// Draws only events that have started and not finished, in list order, so later events
        /// draw over earlier ones.
        /// </summary>
        public virtual void Draw()
        {
            for (int i = 0; i < events.Count; i++)
            {
                if (events[i].IsStarted && !events[i].IsFinished)
                    events[i].Draw();
            }
        }

        public enum ObjectType
        {
            NONE,
            CAMERA,
            MATRIX,
            MESH,
            BOOLEAN,
            VECTOR2,
            VECTOR3,
        }
    }
}
