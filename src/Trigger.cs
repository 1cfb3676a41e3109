/*
 * Mirrors the event's running state into a Bool's Value: true while the event is started and not
 * finished, false otherwise.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace FishHunter
{
    public class Trigger : CutSceneEvent
    {        
        /// <summary>
        /// Update dereferences obj, so only the four-argument constructor produces a Trigger that
        /// can be updated.
        /// </summary>
        Bool obj;
        public Trigger()
            : base()
        {
        }
        public Trigger(string _name, TimeSpan _time, TimeSpan _duration)
            : base(_name, _time, _duration)
        {
        }
        public Trigger(string _name, TimeSpan _time, TimeSpan _duration, Bool _obj)
            : base(_name, _time, _duration)
        {            
            obj = _obj;
        }

        public override void Update(float gt)
        {
            if (IsStarted && !IsFinished)
            {
                obj.Value = true;
            }
            else
            {
                obj.Value = false;
            }

            // State is checked before the countdown, so Value stays true on the frame the duration
            // runs out and turns false on the next Update.
            base.Update(gt);
        }
    }
}
