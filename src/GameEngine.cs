/*
 * Hosts the game loop. It sets up the display, fills the shared Config and GameObjectPool statics,
 * and each frame reads the controller, handles pausing and drives the GameStateManager. Start
 * pauses the play modes and draws a pause overlay over the frozen scene; Back or Start leaves the
 * pause. Exceptions in Update or Draw go to XTrace, and once XTrace holds errors, Draw shows their
 * text instead of the game.
 */
namespace FishHunter
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using EasyStorage;
    public class GameEngine : Game
    {
        private GraphicsDeviceManager graphics;
        private NavigationBar navigation;
        private bool Pause;
        private Texture2D blackScreen;
        private SpriteFont hudFont;
        private SharedSaveDevice sharedSaveDevice;

        public GameEngine()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            
            // Frame buffer size
            graphics.PreferredBackBufferWidth = Config.ScreenWidth;
            graphics.PreferredBackBufferHeight = Config.ScreenHeight;

            // Full screen with a variable time step, so each update gets the real elapsed time;
            // vertical sync paces the frames.
            graphics.IsFullScreen = true;
            this.IsFixedTimeStep = false;
            graphics.SynchronizeWithVerticalRetrace = true;       

            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

        }

        protected override void Initialize()
        {
            // EffectWater and StateLogo read these Config statics when they are built, so the
            // statics are filled before anything else is created.
            Config.device = GraphicsDevice;
            Config.content = Content;
            Config.renderState = Config.device.RenderState;
            Config.surfaceFormat = GraphicsDevice.PresentationParameters.BackBufferFormat;

            Config.calcSafeArea(5f);
            Events.Initialize();
            Fonts.Initialize();
            this.hudFont = Fonts.DbgText;

            sharedSaveDevice = new SharedSaveDevice("Fish Hunter");

            // Added before base.Initialize so the framework initializes the save device along with
            // the other components.
            Components.Add(sharedSaveDevice);

            // Once a storage device is selected, the pool reloads its data. Cancelling the
            // selector or losing the device is answered with Ignore.
            sharedSaveDevice.DeviceSelected +=(s, e) => { GameObjectPool.ReLoad(); };

            sharedSaveDevice.DeviceSelectorCanceled +=
                                                (s, e) => e.Response = SaveDeviceEventResponse.Ignore;

            sharedSaveDevice.DeviceDisconnected +=
                                                (s, e) => e.Response = SaveDeviceEventResponse.Ignore;

            Services.AddService(typeof(ISaveDevice), sharedSaveDevice);

            base.Initialize();

     

            // Runs after base.Initialize, which has already initialized the components and called
            // LoadContent.
            GameObjectPool.Init(this);

            MessagePool.MessageFont = Fonts.Points;
            MessagePool.Initialize();

            

            var audio = new AudioManager(this);
            audio.Initialize();
            // The pool keeps the audio manager, so states play sounds through
            // GameObjectPool.Audio.
            GameObjectPool.Audio = audio;
            audio.LoadSoundPack(Config.Sound_Packs.Default);
            audio.MusicVolume = 0.2f;
            audio.SoundVolume = 0.4f;

        
            blackScreen = Config.content.Load<Texture2D>("BlackScreen");

            navigation = new NavigationBar(Fonts.MenuFont);
            navigation.SetSlot(NavigationBar.Slot.MIDDLE_A, NavigationBar.NavButton.BACK, "Back to menu", 0.45f, 0.5f);
            navigation.SetSlot(NavigationBar.Slot.MIDDLE_B, NavigationBar.NavButton.START, "Back to game", 0.45f, 0.5f);

            Pause = false;
        }

        protected override void LoadContent()
        {
            
        }

        protected override void UnloadContent()
        {
            
        }

        protected override void Update(GameTime gameTime)
        {
            try
            {
                // The controller is refreshed first, so every button check below sees this frame's
                // input.
                GameObjectPool.ctrl.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                if (Pause)
                {
                    // While paused, Back returns to the menu and Start resumes. This branch
                    // excludes the one below, so the Start that resumes cannot pause again in the
                    // same frame.
                    if (GameObjectPool.ctrl.IsButtonState(Buttons.Back, ButtonStateExt.UP))
                    {
                        Pause = false;
                        GameObjectPool.StateManager.ChangeState(GAME_STATES.MENU);
                        GameObjectPool.Audio.PlaySound("MenuSelectItem");
                    }
                    else if (GameObjectPool.ctrl.IsButtonState(Buttons.Start, ButtonStateExt.UP))
                    {
                        Pause = false;
                        GameObjectPool.Audio.PlaySound("MenuSelectItem");
                    }
                }
                else
                {
                    if (GameObjectPool.ctrl.IsButtonState(Buttons.Start, ButtonStateExt.UP))
                    {
                        // Only the three play modes can be paused; Start in any other state does
                        // not set Pause.
                        switch (GameObjectPool.StateManager.CurrentState)
                        {
                            case GAME_STATES.PLAY:
                            case GAME_STATES.DEATH_MATCH:
                            case GAME_STATES.COOPMODE:

                                GameObjectPool.Audio.PlaySound("MenuSelectItem");
                                Pause = true;
                                break;
                        }
                    }
                }

                // State logic freezes while the system guide is open, the window is inactive or
                // the game is paused; controller input above is still read.
                if (!Guide.IsVisible && IsActive && !Pause)
                {
                    GameObjectPool.StateManager.Update(gameTime);
                }




                base.Update(gameTime);
            }
            catch (Exception e)
            {
                XTrace.traceError(e);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            Config.device.Clear(Color.TransparentBlack);
          
            try
            {
                // Once any error has been traced, the scene is no longer drawn, so the error list
                // stays on screen.
                if (XTrace.hasErrors())
                {
                    Config.device.Clear(Color.TransparentBlack);
                    drawTrace();
                }
                else
                {
                    
                    GameObjectPool.StateManager.Draw();

                    if(Pause)
                    {
                        // The black screen texture goes over the scene first, then the PAUSE label
                        // 64 pixels above the centre, then the navigation hints.
                        GameObjectPool.SpriteBatch.DrawScreen(blackScreen);
                        var b = GameObjectPool.SpriteBatch;
                        b.BeginFont(true);
                        b.DrawString(Fonts.MenuFont, 
                            new Vector2(Config.ScreenCenterX,Config.ScreenCenterY-64),
                            "PAUSE", Color.SeaShell, 1.0f, ShaderSpriteBatch.Align.ALIGN_CENTER);

                        b.End();

                        this.navigation.Draw(b);
                    }

                    base.Draw(gameTime);
                }

            }
            catch (Exception e)
            {
                XTrace.traceError(e);
            }
        }

        private void drawTrace()
        {
            if (hudFont == null || GameObjectPool.SpriteBatch == null)
            {
                return;
            }

            GameObjectPool.SpriteBatch.BeginFont();
            List<string> ts = XTrace.getErrors();
            int offY = 0;
            
            for (int i = 0; i < ts.Count; ++i)
            {
                // Each line's y is 10 pixels per index plus the summed measured heights of all
                // earlier lines.
                offY += this.printTrace(new Vector2(Config.SafeAreaLeft, Config.SafeAreaTop + i * 10 + offY), ts[i]);
            }

            GameObjectPool.SpriteBatch.End();
        }

        /// <summary>
        /// Non-breaking spaces are shown as commas. The returned height is measured at full size,
        /// although the text is drawn at 0.4 scale.
        /// </summary>
        private int printTrace(Vector2 pos, string s)
        {
            s = s.Replace('\u00A0', ',');

            Vector2 size = this.hudFont.MeasureString(s);
            GameObjectPool.SpriteBatch.DrawString(this.hudFont, s, pos, Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
            return (int)size.Y;
        }
    }
}
