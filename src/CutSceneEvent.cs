/*
 * A timed cut-scene step: it counts Duration down by the seconds passed to Update and marks itself
 * finished at zero or below. Start, Reset and the virtual Draw let subclasses and a sequencer
 * drive it. _Duration keeps the initial length so Reset can restore the countdown.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace FishHunter
{
    public class CutSceneEvent
    {
        public TimeSpan Time;
        public TimeSpan Duration;
        private TimeSpan _Duration;
        bool finished = false;
        bool started = false;
        string name;

        public bool IsFinished
        {
            get { return finished; }
        }

        public bool IsStarted
        {
            get { return started; }
        }

        public string Name
        {
            get { return name; }
        }

        public CutSceneEvent() { }

        public CutSceneEvent(string _name, TimeSpan _time, TimeSpan _duration)
        {
            Initialize(_name, _time, _duration);
        }

        public virtual void Initialize(string _name, TimeSpan _time, TimeSpan _duration)
        {
            name = _name;
            _Duration = new TimeSpan();
            // On a new object Duration is still zero, so _Duration equals _duration; calling
            // Initialize again adds _duration to whatever Duration remains.
            _Duration = Duration.Add(_duration);
            Time = _time;
            Duration = _duration;
            finished = false;
            started = false;
        }

        public void Reset()
        {
            Duration = new TimeSpan();
            Duration = Duration.Add(_Duration);
            finished = false;
            started = false;
        }

        public virtual void Start()
        {
            started = true;
        }

        /// <summary>
        /// gt is in seconds. Update never checks IsStarted, so the countdown runs before Start as
        /// well.
        /// </summary>
        public virtual void Update(float gt)
        {
            Duration = Duration.Subtract(TimeSpan.FromSeconds(gt));            
            
            // finished is never cleared here; only Reset or Initialize clears it.
            if (Duration.TotalSeconds <= 0) finished = true;
        }

        public virtual void Draw()
        {
        }
    }
}
