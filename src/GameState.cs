/*
 * Defines the base class for game states. Initialize and Load are optional setup hooks. OnStart
 * clears IsFinished and OnEnd sets it. Update and Draw must be supplied by each concrete state.
 * NextState only records the requested follow-up state in nextState.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FishHunter;

namespace FishHunter
{
    public abstract class GameState
    {
        public GameStateManager StateManager;

        protected GAME_STATES nextState;
        /// <summary>
        /// Static, so every state shares the one save device; StateSoundControl.OnStart assigns it.
        /// </summary>
        protected static EasyStorage.ISaveDevice SaveDevice = null;

        public bool IsFinished;

        //Abstract Methods
        public abstract void Update(float gt);
        public abstract void Draw();

        //Virutal or Non-Abstract Methods
        public virtual void Initialize() { }
        public virtual void Load() { }

        public virtual void OnStart() { IsFinished = false; }
        public virtual void OnEnd() { IsFinished = true; }

        public void NextState(GAME_STATES state) { nextState = state; }
    }
}
