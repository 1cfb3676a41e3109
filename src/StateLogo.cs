/*
 * Shows a splash screen. The logo text is drawn, captured from the back buffer, and redrawn
 * through the LogoGodRays shader so light rays stream from it; then the text is drawn again on
 * top. A time value running 1.8 times faster than real time drives the colour fades, the ray power
 * and the light position. After three real seconds the state asks for a change to START. Entering
 * plays the logo sound; leaving starts the next song and a looping underwater sound.
 */
namespace FishHunter
{
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Media;

    public class StateLogo : GameState
    {
        const string LogoText = "NORTHWIND \n    STUDIO";
        const float finishTime = 3.0f;
        const float speedFactor = 1.8f;

        SpriteFont font;
        Effect godRays;
        ResolveTexture2D texture;
        float currentTimeSec;

        Vector2 raySourcePos = new Vector2(0.5f, 0.5f);
        Vector2 textPos = Vector2.Zero;

        ShaderSpriteBatch spriteBatch;
        public bool isFinished = false;

        public StateLogo()
        {  
        }

        public override void Initialize()
        {
            godRays = Config.content.Load<Effect>("shaders/LogoGodRays");
            font = Config.content.Load<SpriteFont>("Fonts/SplashLogoFont");

            texture = new ResolveTexture2D(Config.device, 
                              Config.ScreenWidth, 
                              Config.ScreenHeight, 
                              1, 
                              Config.surfaceFormat);

            textPos = Config.ScreenCenter;

            currentTimeSec = 0;
            spriteBatch = GameObjectPool.SpriteBatch;
        }

        public override void OnStart()
        {
            base.OnStart();
            GameObjectPool.Audio.PlaySound("logo");
        }

        public override void OnEnd()
        {
            base.OnEnd();
            GameObjectPool.NextSong();
            GameObjectPool.Audio.PlaySound("underwater", 1, true);
        }

        public override void Update(float gt)
        {
            // currentTimeSec is scaled time, so dividing by speedFactor below gives real seconds:
            // 3 real seconds is 5.4 scaled.
            currentTimeSec += speedFactor*gt;

            if (currentTimeSec/speedFactor > finishTime)
            {
                StateManager.ChangeState(GAME_STATES.START);
            }
        }

        public override void Draw()
        {
            Config.device.Clear(Color.Black);

            spriteBatch.BeginFont();
            // The lerp factor t/6 is only 0.9 at t = 5.4, so the colours never quite reach their
            // end values.
            spriteBatch.DrawString(font,
                                    textPos,
                                    LogoText,
                                    Color.Lerp(Color.SeaGreen,Color.SkyBlue, currentTimeSec / 6.0f),
                                    Color.Lerp(Color.SlateBlue,Color.Snow, currentTimeSec / 6.0f),
                                    1,
                                    ShaderSpriteBatch.Align.ALIGN_CENTER);
            spriteBatch.End();

            // The first text pass is copied into the texture and cleared, so it appears only
            // through the shader below.
            Config.device.ResolveBackBuffer(texture);
            Config.device.Clear(Color.Black);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,SpriteSortMode.Deferred, SaveStateMode.None);
            godRays.Begin();

            // Power falls linearly from 2.9 at t = 0 to 0 at t = 5.2, just before the change
            // request at t = 5.4.
            godRays.Parameters["Power"].SetValue(2.9f - 2.9f * currentTimeSec / 5.2f);
            godRays.Parameters["DistFactor"].SetValue(0.1f);
            // Light Y starts at 1.3 and moves up by 0.5 per scaled second, reaching -1.4 at t =
            // 5.4; the 3.8 cap only matters past t = 7.6.
            godRays.Parameters["ScreenLightPos"].SetValue(
                                    new Vector2(
                                                raySourcePos.X, 
                                                raySourcePos.Y + 0.8f - Math.Min(currentTimeSec * 0.5f, 3.8f)));

            godRays.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(texture, new Vector2(0, 0), Color.White);
            godRays.CurrentTechnique.Passes[0].End();

            godRays.End();
            spriteBatch.End();
            

            // The ray pass is captured again and redrawn with blending off, so it fully replaces
            // the cleared back buffer before the text goes on top.
            Config.device.ResolveBackBuffer(texture);
            Config.device.Clear(Color.Black);
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.Draw(texture, new Vector2(0, 0), Color.White);
            spriteBatch.End();

            spriteBatch.BeginFont();
            // The fill fades from white and the outline from black at 0.4 per scaled second, so by
            // t = 2.5 they have swapped.
            spriteBatch.DrawString(font,
                                    textPos,
                                    LogoText, 
                                    new Color(1 - currentTimeSec * 0.4f, 1 - currentTimeSec * 0.4f, 1 - currentTimeSec * 0.4f),
                                    new Color(0 + currentTimeSec * 0.4f, 0 + currentTimeSec * 0.4f, 0 + currentTimeSec * 0.4f),
                                    1, 
                                    ShaderSpriteBatch.Align.ALIGN_CENTER);
            spriteBatch.End();
        }
    }
}
