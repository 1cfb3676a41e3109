/*
 * Picks, for each player port, where controller state comes from. A port whose reported gamepad
 * type is in the accepted list is read directly from the gamepad, and any other port falls back to
 * the base class's state source. Update adds nothing to the base update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FishHunter
{
    /// <summary>
    /// Reads only standard gamepads; a port without one reads the keyboard mapping of
    /// ControllerKeybMouse instead.
    /// </summary>
    class ControllerPad : ControllerKeybMouse
    {
        /// <summary>
        /// These are the accepted types, matched exactly against what GetCapabilities reports;
        /// adding an entry lets that device type be read directly.
        /// </summary>
        GamePadType[] GamePadTypes = new GamePadType[] { GamePadType.GamePad };
        public ControllerPad(Game game)
            : base(game)
        {

        }


        protected override GamePadState GetControllerState(PlayerIndex pIdx)
        {
            GamePadType ControllerType = GamePad.GetCapabilities(pIdx).GamePadType;

            // Capabilities are queried on every call, so a pad plugged into a port is picked up on
            // the next read.
            if (Array.Exists(GamePadTypes, x => x == ControllerType))
            {
                return GamePad.GetState(pIdx);
            }
            else
                return base.GetControllerState(pIdx);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
