/*
 * Keeps one GameState per GAME_STATES key and switches between them in two steps. ChangeState ends
 * the current state and records the target. Update then makes the swap once the old state reports
 * IsFinished, or no old state is registered, and calls OnStart on the new one. Until the swap,
 * Update keeps updating the old state and Draw draws nothing.
 */
namespace FishHunter
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    public class GameStateManager
    {
        private Dictionary<GAME_STATES, GameState> GameStates = new Dictionary<GAME_STATES, GameState>();
        private GAME_STATES currentState;
        private GAME_STATES nextState;
        private GAME_STATES lastState;
        private bool changeState;
        private GameState gameState;

        public void Add(GAME_STATES state, GameState stateObj)
        {
            // Dictionary.Add throws on a duplicate key, so each state can be registered only once;
            // the state is initialized as soon as it is registered.
            GameStates.Add(state, stateObj);
            stateObj.StateManager = this;
            stateObj.Initialize();
        }

        public GameState ChangeState(GAME_STATES state)
        {
            return ChangeState(state, GAME_STATES.NONE);
        }

        public GameState ChangeState(GAME_STATES state, GAME_STATES _nextState)
        {
            GameState gs = getState(currentState);
            if (gs != null)
            {
                gs.OnEnd();
            }

            nextState = state;
            changeState = true;
            gs = getState(state);
            if (gs != null)
            {
                // _nextState is passed to the target through NextState; the one-argument overload
                // passes GAME_STATES.NONE.
                gs.NextState(_nextState);
            }
            gameState = gs;
            return gs;
        }
        public GameState getState(GAME_STATES state)
        {
            GameState gs = null;
            GameStates.TryGetValue(state, out gs);
            return gs;
        }

        public GAME_STATES CurrentState
        {
            get
            {
                return currentState;
            }
        }

        public GAME_STATES LastState
        {
            get
            {
                return lastState;
            }
        }
        public void Update(GameTime gameTime)
        {
            GameState gs = getState(currentState);

            if(changeState)
            {
                // The swap returns without updating the new state, so the new state's first Update
                // runs on the next frame.
                if(gs == null || gs.IsFinished)
                {
                    changeState = false;
                    lastState = currentState;
                    currentState = nextState;
                    gs = getState(currentState);
                    gs.OnStart();
                    return;
                }
            }
            
            if(gs != null)
            {                
                gs.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            

        }

        public void Draw()
        {
            // Draws nothing while a change is pending, so neither the ending state nor the
            // not-yet-started one is shown.
            if (!changeState)
            {
                GameState gs;
                if (GameStates.TryGetValue(CurrentState, out gs))
                {
                    gs.Draw();
                }
            }
        }
    }
}
