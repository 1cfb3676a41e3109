/*
 * Polls four gamepads each frame through the abstract GetControllerState. It turns each button,
 * trigger and stick direction into an edge-aware ButtonStateExt by comparing the current reading
 * with the previous one. Update must run once per frame before any query, since it shifts current
 * to previous and recomputes ButtonStates. The query methods read ButtonStates for one pad or
 * across all pads, and IsButtonStateExtTime adds a per-pad hold timer in ButtonStateTime for
 * repeat-style input. Subclasses only supply the raw GamePadState for each PlayerIndex.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace FishHunter
{
    public abstract class Controller : GameComponent
    {
        const int NPADS = 4;                
        /// <summary>
        /// Called once for each pad index 0 to 3 on every Update; the result becomes that pad's
        /// current state.
        /// </summary>
        protected abstract GamePadState GetControllerState(PlayerIndex pIdx);                
        
        /// <summary>
        /// GamePadState is a struct, so prevGamePad keeps its own copy when currGamePad is
        /// replaced.
        /// </summary>
        private GamePadState[] prevGamePad = new GamePadState[NPADS];
        private GamePadState[] currGamePad = new GamePadState[NPADS];

        protected GamePadState blankGamePadState = new GamePadState();

        /// <summary>
        /// Indexed first by pad number, then by button; from construction on, both dictionaries
        /// hold every Buttons value.
        /// </summary>
        private Dictionary<Buttons, ButtonStateExt>[] ButtonStates = new Dictionary<Buttons, ButtonStateExt>[NPADS];
        private Dictionary<Buttons, float>[] ButtonStateTime = new Dictionary<Buttons, float>[NPADS];
        
        /// <summary>
        /// Analog threshold between 0 and 1; a trigger or stick axis at or above it counts as
        /// pressed.
        /// </summary>
        private float triggerValue = 0.3f;

        public float TriggerValue
        {
            get { return triggerValue; }
            set { triggerValue = value; }
        }       

        public Controller(Game game):base(game)
        {
            
            for( int i = 0; i < NPADS; i++ )
            {
                prevGamePad[i] = new GamePadState();
                currGamePad[i] = new GamePadState();

                ButtonStates[i] = new Dictionary<Buttons,ButtonStateExt>();                
                ButtonStateTime[i] = new Dictionary<Buttons, float>();

                // Filling in every enum value means a lookup for any Buttons never throws; values
                // that UpdateChangeStates does not cover stay Released_Hold.
                foreach (Buttons b in Utils.GetEnumValues<Buttons>())
                {
                    ButtonStates[i].Add(b, ButtonStateExt.Released_Hold);
                    ButtonStateTime[i].Add(b, 0);
                }
            }            
        }

        public override void Update(GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        public void Update(float gt)
        {
            for (int i = 0; i < NPADS; i++)
            {
                // Shifting before reading keeps prev on last frame's reading. On the first Update
                // prev is the blank state, so a button already held reports Pressed_New once.
                prevGamePad[i] = currGamePad[i];
                currGamePad[i] = GetControllerState((PlayerIndex)i);
            }
            UpdateChangeStates();
        }
       
        private void UpdateChangeStates()
        {
            for (int i = 0; i < NPADS; i++)
            {
                ButtonStates[i][Buttons.A] =
                    GetButtonStateExt(currGamePad[i].Buttons.A, prevGamePad[i].Buttons.A);
                ButtonStates[i][Buttons.B] =
                    GetButtonStateExt(currGamePad[i].Buttons.B, prevGamePad[i].Buttons.B);
                ButtonStates[i][Buttons.Y] =
                    GetButtonStateExt(currGamePad[i].Buttons.Y, prevGamePad[i].Buttons.Y);
                ButtonStates[i][Buttons.X] =
                    GetButtonStateExt(currGamePad[i].Buttons.X, prevGamePad[i].Buttons.X);

                ButtonStates[i][Buttons.BigButton] =
                    GetButtonStateExt(currGamePad[i].Buttons.BigButton, prevGamePad[i].Buttons.BigButton);
                ButtonStates[i][Buttons.Start] =
                    GetButtonStateExt(currGamePad[i].Buttons.Start, prevGamePad[i].Buttons.Start);
                ButtonStates[i][Buttons.Back] =
                    GetButtonStateExt(currGamePad[i].Buttons.Back, prevGamePad[i].Buttons.Back);

                ButtonStates[i][Buttons.DPadDown] =
                    GetButtonStateExt(currGamePad[i].DPad.Down, prevGamePad[i].DPad.Down);
                ButtonStates[i][Buttons.DPadUp] =
                    GetButtonStateExt(currGamePad[i].DPad.Up, prevGamePad[i].DPad.Up);
                ButtonStates[i][Buttons.DPadLeft] =
                    GetButtonStateExt(currGamePad[i].DPad.Left, prevGamePad[i].DPad.Left);
                ButtonStates[i][Buttons.DPadRight] =
                    GetButtonStateExt(currGamePad[i].DPad.Right, prevGamePad[i].DPad.Right);

                ButtonStates[i][Buttons.LeftStick] =
                    GetButtonStateExt(currGamePad[i].Buttons.LeftStick, prevGamePad[i].Buttons.LeftStick);
                ButtonStates[i][Buttons.RightStick] =
                    GetButtonStateExt(currGamePad[i].Buttons.RightStick, prevGamePad[i].Buttons.RightStick);

                ButtonStates[i][Buttons.LeftShoulder] =
                    GetButtonStateExt(currGamePad[i].Buttons.LeftShoulder, prevGamePad[i].Buttons.LeftShoulder);
                ButtonStates[i][Buttons.RightShoulder] =
                    GetButtonStateExt(currGamePad[i].Buttons.RightShoulder, prevGamePad[i].Buttons.RightShoulder);

                // Analog triggers go through the threshold: with the default 0.3, a trigger rising
                // from 0.2 to 0.5 gives Pressed_New.
                ButtonStates[i][Buttons.LeftTrigger] =
                    GetTriggerStateExt(currGamePad[i].Triggers.Left, prevGamePad[i].Triggers.Left);
                ButtonStates[i][Buttons.RightTrigger] =
                    GetTriggerStateExt(currGamePad[i].Triggers.Right, prevGamePad[i].Triggers.Right);

                // Each stick becomes four directional buttons; the positive directions use the raw
                // axis value.
                ButtonStates[i][Buttons.LeftThumbstickRight] =
                    GetTriggerStateExt(currGamePad[i].ThumbSticks.Left.X, prevGamePad[i].ThumbSticks.Left.X);
                ButtonStates[i][Buttons.LeftThumbstickUp] =
                    GetTriggerStateExt(currGamePad[i].ThumbSticks.Left.Y, prevGamePad[i].ThumbSticks.Left.Y);

                ButtonStates[i][Buttons.RightThumbstickRight] =
                    GetTriggerStateExt(currGamePad[i].ThumbSticks.Right.X, prevGamePad[i].ThumbSticks.Right.X);
                ButtonStates[i][Buttons.RightThumbstickUp] =
                    GetTriggerStateExt(currGamePad[i].ThumbSticks.Right.Y, prevGamePad[i].ThumbSticks.Right.Y);

                // Negative directions negate the axis so the same threshold applies. A Left.X of
                // -0.5 becomes 0.5 here, so LeftThumbstickLeft is pressed while
                // LeftThumbstickRight sees -0.5 and stays released.
                ButtonStates[i][Buttons.LeftThumbstickLeft] =
                    GetTriggerStateExt(-currGamePad[i].ThumbSticks.Left.X, -prevGamePad[i].ThumbSticks.Left.X);
                ButtonStates[i][Buttons.LeftThumbstickDown] =
                    GetTriggerStateExt(-currGamePad[i].ThumbSticks.Left.Y, -prevGamePad[i].ThumbSticks.Left.Y);

                ButtonStates[i][Buttons.RightThumbstickLeft] =
                    GetTriggerStateExt(-currGamePad[i].ThumbSticks.Right.X, -prevGamePad[i].ThumbSticks.Right.X);
                ButtonStates[i][Buttons.RightThumbstickDown] =
                    GetTriggerStateExt(-currGamePad[i].ThumbSticks.Right.Y, -prevGamePad[i].ThumbSticks.Right.Y);                
            }
        }

        private ButtonStateExt GetButtonStateExt(ButtonState actState, ButtonState prevState)
        {
            if (actState == ButtonState.Pressed && prevState == ButtonState.Pressed)
                return ButtonStateExt.Pressed_Hold;
            else if( actState == ButtonState.Pressed && prevState == ButtonState.Released )
                return ButtonStateExt.Pressed_New;
            else if( actState == ButtonState.Released && prevState == ButtonState.Released )
                return ButtonStateExt.Released_Hold;
            // Reached only when the button was pressed last frame and is released now.
            return ButtonStateExt.Released_New;
        }

        private ButtonStateExt GetTriggerStateExt(float actValue, float prevValue)
        {
            if (actValue >= triggerValue && prevValue >= triggerValue)
                return ButtonStateExt.Pressed_Hold;
            else if (actValue >= triggerValue && prevValue < triggerValue)
                return ButtonStateExt.Pressed_New;
            else if (actValue < triggerValue && prevValue < triggerValue)
                return ButtonStateExt.Released_Hold;
            // Same four-way edge rule as GetButtonStateExt, with >= triggerValue counting as
            // pressed.
            return ButtonStateExt.Released_New;        
        }

        /// <summary>
        /// Auto-repeat check: returns true each time a pad has matched state for longer than
        /// stateTimeMS, then restarts that pad's timer. The timer only advances inside this method,
        /// so it must be called every frame with that frame's elapsedMS. For example, with
        /// stateTimeMS 200 and 16.7 ms frames it fires on the 12th call, at 200.4. There is one
        /// timer per pad and button, shared by every caller that passes the same button, whatever
        /// state it asks about.
        /// </summary>
        public bool IsButtonStateExtTime(Buttons button, ButtonStateExt state, float stateTimeMS, float elapsedMS)
        {
            bool result = false;
            //The state time of some pad controllers is not reset. Don't know why ?!
            //No matter what pad controller, the state time must be reset, so:
            for (int i = 0; i < NPADS; i++)
            {
                // Clamp keeps the sum between 0 and float.MaxValue.
                if ((ButtonStates[i][button] & state) != 0)                                    
                    ButtonStateTime[i][button] = MathHelper.Clamp(ButtonStateTime[i][button] + elapsedMS, 0, float.MaxValue);
                else
                    ButtonStateTime[i][button] = 0;

                // There is no early return, so every pad's timer is updated even after one pad
                // fires.
                if (ButtonStateTime[i][button] > stateTimeMS)
                {
                    ButtonStateTime[i][button] = 0;
                    result = true;
                }
            }                         
            return result;
        }

        public bool IsButtonState(PlayerIndex index, Buttons button, ButtonStateExt state)
        {
            // state is tested with a bitwise AND, so a mask combining several ButtonStateExt
            // values matches when any shared bit is set.
            return (ButtonStates[(int)index][button] & state) != 0;            
        }

        public bool IsButtonState(Buttons button, ButtonStateExt state)
        {
            // True if any of the four pads matches.
            return
                (ButtonStates[0][button] & state) != 0 ||
                (ButtonStates[1][button] & state) != 0 ||
                (ButtonStates[2][button] & state) != 0 ||
                (ButtonStates[3][button] & state) != 0;
        }

        /// <summary>
        /// Returns the lowest-numbered matching pad, or (PlayerIndex)(-1) when none match; callers
        /// must check for that before using the result as an index.
        /// </summary>
        public PlayerIndex GetPlayerIndex(Buttons button, ButtonStateExt state)
        {            
            for (int i = 0; i < ButtonStates.Length; i++)
                if ((ButtonStates[i][button] & state) != 0)
                    return (PlayerIndex)i;            

            return (PlayerIndex)(-1);
        }        

        public bool IsButtonState(Buttons button, ButtonStateExt state, out PlayerIndex index)
        {            
            for (int i = 0; i < NPADS; i++)
            {
                if ((ButtonStates[i][button] & state) != 0)
                {
                    index = (PlayerIndex)i;
                    return true;
                }
            }
            // On no match the index is set to PlayerIndex.One, so only the return value tells
            // whether a pad matched.
            index = PlayerIndex.One;
            return false;            
        }

        /// <summary>
        /// pIdx must hold at least four elements; each entry is overwritten with its own pad's
        /// match.
        /// </summary>
        public bool IsButtonState(Buttons button, ButtonStateExt state, ref bool[] pIdx)
        {
            for (int i = 0; i < NPADS; i++)
                pIdx[i] = ((ButtonStates[i][button] & state) != 0);
           
            return pIdx[0] || pIdx[1] || pIdx[2] || pIdx[3];
        }

        public ButtonStateExt getButtonState(PlayerIndex index, Buttons button)
        {            
            return ButtonStates[(int)index][button];
        }

        public GamePadState getCurrentGamePadState(PlayerIndex pIdx)
        {
            // Returns the raw reading from the last Update, not the derived button states.
            return currGamePad[(int)pIdx];
        }

        public GamePadState getPreviousGamePadState(PlayerIndex pIdx)
        {
            return prevGamePad[(int)pIdx];
        }

    }
}
