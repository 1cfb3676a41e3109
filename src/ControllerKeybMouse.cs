/*
 * Builds a GamePadState from the keyboard so the Controller edge logic works without a pad. Keys
 * map to buttons, the T and Y keys to full triggers, and the arrow and IJKL keys to the two
 * sticks. Only PlayerIndex.One receives any input; the other pads get zero values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FishHunter
{
	public class ControllerKeybMouse: Controller
	{
        /// <summary>
        /// Rewritten on every GetControllerState call. The test does not depend on pIdx, so it
        /// tells whether any key at all was down at the last poll.
        /// </summary>
        bool anyButtonPressed = false;
        Vector2 leftThumbStick = Vector2.Zero;
        Vector2 rightThumbStick = Vector2.Zero;

        public bool HasAnyButtonPressed
        {
            get { return anyButtonPressed; }
        }

		public ControllerKeybMouse(Game game):base(game)
		{            
		}
        
        private Buttons getButtonsMapping(ref KeyboardState keyb, PlayerIndex pIdx)
        {
            // Keys are combined with bitwise OR, so holding several keys sets several flags at
            // once.
            Buttons but = 0;

            if (pIdx == PlayerIndex.One)
            {
                if (keyb.IsKeyDown(Keys.F1)) but = but | Buttons.Start;
                if (keyb.IsKeyDown(Keys.Enter)) but = but | Buttons.A;
                if (keyb.IsKeyDown(Keys.B)) but = but | Buttons.B;
                if (keyb.IsKeyDown(Keys.X)) but = but | Buttons.X;
                if (keyb.IsKeyDown(Keys.Y)) but = but | Buttons.Y;

                if (keyb.IsKeyDown(Keys.S)) but = but | Buttons.DPadDown;
                if (keyb.IsKeyDown(Keys.W)) but = but | Buttons.DPadUp;

                if (keyb.IsKeyDown(Keys.Space)) but = but | Buttons.LeftTrigger | Buttons.RightTrigger;
                
                if (keyb.IsKeyDown(Keys.A)) but = but | Buttons.DPadLeft;
                if (keyb.IsKeyDown(Keys.D)) but = but | Buttons.DPadRight;
            }
            return but;
        }
		protected override GamePadState GetControllerState(PlayerIndex pIdx)
		{
			KeyboardState keyb = Keyboard.GetState();
			MouseState mouse = Mouse.GetState();

			// With no key down, every pad gets the blank state at once.
			if ( keyb.GetPressedKeys().Length == 0)
            {
                anyButtonPressed = false;
				return blankGamePadState;
            }
            anyButtonPressed = true;
            //ProduceGamePadState:
			Buttons buttons = getButtonsMapping(ref keyb, pIdx);

            // Controller derives LeftTrigger and RightTrigger states from these analog values; 1.0
            // reaches any TriggerValue up to 1. The Y key also sets Buttons.Y in the mapping.
            float leftTrigger = (keyb.IsKeyDown(Keys.T) && pIdx == PlayerIndex.One) ? 1.0f : 0.0f;
            float rightTrigger = (keyb.IsKeyDown(Keys.Y) && pIdx == PlayerIndex.One) ? 1.0f : 0.0f;            

			leftThumbStick = Vector2.Zero;
			// Opposite keys cancel: Left and Right together give X = 0, and Up with Right gives
			// (1, 1) with no normalising.
			leftThumbStick.X += (keyb.IsKeyDown(Keys.Left)  && pIdx == PlayerIndex.One)? -1.0f : 0.0f;
			leftThumbStick.Y += (keyb.IsKeyDown(Keys.Up)    && pIdx == PlayerIndex.One)? 1.0f : 0.0f;
			leftThumbStick.X += (keyb.IsKeyDown(Keys.Right) && pIdx == PlayerIndex.One)? 1.0f : 0.0f;
            leftThumbStick.Y += (keyb.IsKeyDown(Keys.Down)  && pIdx == PlayerIndex.One)? -1.0f : 0.0f;

			rightThumbStick = Vector2.Zero;
            rightThumbStick.X += (keyb.IsKeyDown(Keys.J) && pIdx == PlayerIndex.One) ? -1.0f : 0.0f;
            rightThumbStick.Y += (keyb.IsKeyDown(Keys.I) && pIdx == PlayerIndex.One) ? 1.0f : 0.0f;
            rightThumbStick.X += (keyb.IsKeyDown(Keys.L) && pIdx == PlayerIndex.One) ? 1.0f : 0.0f;
            rightThumbStick.Y += (keyb.IsKeyDown(Keys.K) && pIdx == PlayerIndex.One) ? -1.0f : 0.0f;
                
			return new GamePadState(leftThumbStick, rightThumbStick, leftTrigger, rightTrigger, buttons);				
		}
	}
}
