/*
 * Wraps up to three optional callbacks as a cut-scene event. Start, Update and Draw each call
 * their callback when one was given, and then the base method. Any callback may be null, and that
 * phase then does only the base work.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FishHunter
{
    class FuncCall : CutSceneEvent
    {
        public delegate void FunctionSimple();
        public delegate void FunctionUpdate(float gt);
        public delegate void FunctionDraw();

        private FunctionSimple funcSimple;
        private FunctionUpdate funcUpdate;
        private FunctionDraw funcDraw;

        public FuncCall(string _name, TimeSpan _time, TimeSpan _duration, FunctionSimple _funcSimple, FunctionUpdate _funcUpdate, FunctionDraw _funcDraw)
            :base (_name, _time, _duration)
        {
            funcSimple = _funcSimple;
            funcUpdate = _funcUpdate;
            funcDraw = _funcDraw;
        }

        /// <summary>
        /// Each callback runs before the matching base method, so it acts before anything the base
        /// class does in that phase.
        /// </summary>
        public override void Start()
        {
            if (funcSimple != null) funcSimple();
            base.Start();
        }

        public override void Update(float gt)
        {
            if (funcUpdate != null) funcUpdate(gt);
            base.Update(gt);
        }

        public override void Draw()
        {
            if (funcDraw != null) funcDraw();
            base.Draw();
        }
    }
}
