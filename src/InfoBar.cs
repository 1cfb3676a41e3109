/*
 * Shows one timed message on a sliding bar. ShowMessage resets the animations and builds a
 * non-looping cut scene of five back-to-back phases, Delay, In, Show, Out and End, giving In, Show
 * and Out both a method to call and a method taking the frame time. Update advances the scene and
 * clears IsActive once it finishes, so ShowMessage must run before the first Update, which needs
 * the scene. Draw shows nothing until Show has run, then renders the bar unless OnlyText is set,
 * the text, and the glow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace FishHunter
{
    public class InfoBar
    {
        static Sprite bar;
        SPosition sPos;
        /// <summary>
        /// Text offset inside the bar: sTPos slides the text in, sTPosOut slides it on out, and
        /// GoOut swaps the second into sTPos.
        /// </summary>
        SPosition sTPos, sTPosOut;
        Vector2[] blurOffsets;
        SSpriteFade sFade;
        string text;
        SpriteFont font;
        float fontScale;
        Color fontColor;
        bool active;
        bool show;
        float glowTime=0F;
        int Width;
        Rectangle rect;
        Vector2 Origin;
        CutScene scene;
        ShaderSpriteBatch batch;
        Pulser glowPulser;

        float timeIn;
        float timeOut;
        bool isOut;
        bool textAnim;
        /// <summary>
        /// When true, Draw and DrawGlow skip the bar texture and draw only the text.
        /// </summary>
        bool OnlyText = false;
        bool hasPause = false;

        public InfoBar(int width)
        {
            Init(width, false);
        }

        public InfoBar(int width, bool onlyText)
        {
            Init(width, onlyText);
        }

        private void Init(int width, bool onlyText)
        {
            batch = GameObjectPool.SpriteBatch;
            if (bar == null)
            {
                bar = new Sprite(Config.content, "infobar", "infobar_glow", Color.White);
            }

            rect = new Rectangle(0, 0, width, bar.Diffuse.Height);
            Origin.X = width / 2;
            Origin.Y = bar.Diffuse.Height / 2;

            font = Fonts.InfoBar;
            fontScale = 1.2F;
            fontColor = Color.Snow;

            active = false;
            show = false;

            Width = width;

            timeIn = 0.45F;
            timeOut = 0.45F;
            OnlyText = onlyText;
        }

        public void Text(string value)
        {
            text = value;
        }

        public Boolean IsActive
        {
            get { return active; }
        }

        public void ShowMessage(string message, Vector2 startpos, Vector2 endpos, float time, Color _fontcolor, bool _textAnim, float _delay)
        {
            active = true;
            show = false;
            textAnim = _textAnim;
            text = message;
            fontColor = _fontcolor;

            // The bar's own movement spans the in, show and out times together, so it keeps moving
            // for the whole message.
            sPos = new SPosition(startpos, endpos, timeIn + time + timeOut);
            sPos.Start();
            // With a width of 400 the text slides from x 0 to 200 while coming in, and from 200 to
            // 400 while leaving.
            sTPos = new SPosition(new Vector2(0,Origin.Y), new Vector2(Width/2,Origin.Y), timeIn);
            sTPos.Start();
            sTPosOut = new SPosition(new Vector2(Width / 2, Origin.Y), new Vector2(Width, Origin.Y), timeOut);
            sTPosOut.Start();
            glowTime = 1.0F;

            // Fades the bar from 0 to 0.85 over the in time; GoOut builds a new fade for leaving.
            sFade = new SSpriteFade(bar, Vector2.Zero, 0, 0.85F, timeIn);
            sFade.Start();

            scene = new CutScene();
            // Seconds become whole milliseconds by truncation, so a 0.5 delay is 500 ms and 0.0005
            // is 0.
            scene.AddEvent(new CutSceneEvent("Delay", new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0, 0, (int)(_delay * 1000F))));
            // Each phase starts at the scene's EndTime as read when it is added, which chains the
            // phases in order.
            scene.AddEvent(new FuncCall("In", scene.EndTime, new TimeSpan(0, 0, 0, 0, (int)(timeIn * 1000F)), Show, UpdateIn,null));
            scene.AddEvent(new FuncCall("Show", scene.EndTime, new TimeSpan(0, 0, 0, 0, (int)(time * 1000F)), MakePause,UpdateShow,null));
            scene.AddEvent(new FuncCall("Out", scene.EndTime, new TimeSpan(0, 0, 0, 0, (int)(timeOut * 1000F)), GoOut, UpdateOut, null));
            scene.AddEvent(new FuncCall("End", scene.EndTime, new TimeSpan(0, 0, 0, 0, 150), Hide, null, null));
            scene.Loop = false;
            scene.Resume();

            // Black, red, black, red, black: two rises to red and back, with the speed set from
            // the show time and no looping.
            glowPulser = new Pulser();
            glowPulser.addColor(new Color(0,0,0)); 
            glowPulser.addColor(new Color(255,0,0)); 
            glowPulser.addColor(new Color(0,0,0)); 
            glowPulser.addColor(new Color(255,0,0)); 
            glowPulser.addColor(new Color(0,0,0)); 
            glowPulser.setSpeed(time);
            glowPulser.loop = false;
            glowPulser.start();

            // Horizontal trail offsets, furthest first; Draw scales them by the slide progress.
            blurOffsets = new Vector2[]{ new Vector2 (-150, 0), new Vector2(-120, 0), new Vector2(-90, 0), new Vector2(-60, 0), new Vector2(-30, 0) };

            isOut = false;
        }
        /// <summary>
        /// Pauses at the start of Show only if Pause was called; hasPause is never cleared, so once
        /// set it affects every later message on this bar.
        /// </summary>
        void MakePause()
        {
            if (hasPause)
                scene.InteractivePause();
        }        
        public void Pause()
        {
            hasPause = true;
        }
        public void Resume()
        {
            scene.Resume();
        }
        void Hide()
        {
            show = false;
        }        
        /// <summary>
        /// UpdateIn and UpdateOut run the same steps; they differ only because GoOut swaps in
        /// sTPosOut and a fade started with StartBack.
        /// </summary>
        void UpdateIn(float gt)
        {
            if (active)
            {
                sPos.Update(gt);
                sTPos.Update(gt);
                sFade.Update(gt);
            }
        }
        void UpdateOut(float gt)
        {
            if (active)
            {
                sPos.Update(gt);
                sTPos.Update(gt);
                sFade.Update(gt);
            }
        }
        /// <summary>
        /// The fade is not advanced here, so the bar keeps the alpha it reached while coming in,
        /// and the glow pulses instead.
        /// </summary>
        void UpdateShow(float gt)
        {
            if (active)
            {
                sPos.Update(gt);
                sTPos.Update(gt);
                glowPulser.Update(gt);
            }
        }

        void GoOut()
        {
            // isOut switches the trail factor in Draw from 1 - Distance to Distance.
            isOut = true;
            sFade = new SSpriteFade(bar, Vector2.Zero, 0, 0.85F, timeOut);
            sFade.StartBack();
            sTPos = null;
            sTPos = sTPosOut;
            sTPos.Start();
        }

        public void Update(float gt)
        {
            scene.Update(gt);
            if (scene.IsFinished)
            {
                active = false;
            }
        }

        void Show()
        {
            show = true;
        }

        public void Draw()
        {
            if (show)
            {
                Color alpha = bar.SpriteColor;
                alpha.A = sFade.FadeByte;
                
                if (!OnlyText)
                {
                    rect.X = (int)sPos.Position.X;
                    rect.Y = (int)sPos.Position.Y;
                    batch.Begin(SpriteBlendMode.AlphaBlend);
                    batch.Draw(bar.Diffuse, rect, alpha);
                    batch.End();
                }
                
                batch.BeginFont(false);
                if (textAnim)
                {
                    for (int i = 1; i <= 5; i++)
                    {
                        // Ghost copies i = 1..5 get alpha i × 35 times the factor; at a factor of
                        // 0.5 copy 5 gets 87, and its offset shrinks from -30 to -15.
                        fontColor.A = (byte)(i * 35 * (isOut ? sTPos.Distance : 1 - sTPos.Distance));
                        batch.DrawString(font, sPos.Position + sTPos.Position + (blurOffsets[i - 1] * (isOut ? sTPos.Distance : 1 - sTPos.Distance)), text, fontColor, fontScale, ShaderSpriteBatch.Align.Center);
                    }
                    fontColor.A = 255;
                    batch.DrawString(font, sPos.Position + sTPos.Position, text, fontColor, fontScale, ShaderSpriteBatch.Align.Center);
                }
                else
                {
                    // Without the animation the text fades with the bar and sits at the bar's
                    // centre offset.
                    fontColor.A = alpha.A;
                    batch.DrawString(font, sPos.Position + Origin, text, fontColor, fontScale, ShaderSpriteBatch.Align.Center);
                }
                batch.End();
                DrawGlow();
            }
        }

        public void DrawGlow()
        {
            if (show)
            {
                Color alpha = bar.SpriteColor;
                alpha.A = glowPulser.pulserColor.R;
                if (!OnlyText)
                {
                    batch.Begin(SpriteBlendMode.Additive);
                    batch.Draw(bar.Glow, rect, alpha);
                    batch.End();
                }
            }
        }
    }
}
