/*
 * Wraps one shared SpriteBatch so that sprites pass through a sprite shader and an optional global
 * effect, and text through the global effect only. Begin and BeginFont each close any open batch
 * first, start the SpriteBatch and then begin the effects in order; End ends them in reverse order
 * before ending the SpriteBatch. The SpriteBatch, shader, global effect and started flag are
 * static, so every instance shares one batch state. DrawString also handles alignment flags and an
 * optional drop shadow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    /// <summary>
    /// ShaderSpriteBatch class
    /// </summary>
    public class ShaderSpriteBatch
    {
        /// <summary>
        /// Alignment flags
        /// </summary>
        [Flags]
        public enum Align : short
        {
            /// <summary>
            /// Each basic value is its own bit, so a horizontal and a vertical flag combine with |;
            /// the later names are aliases of these bits.
            /// </summary>
            LEFT = 1,
            RIGHT = 2,
            CENTER = 4,
            TOP = 8,
            BOTTOM = 16,
            MIDDLE = 32,
            ALIGN_LEFT = LEFT, AlignLeft = LEFT, Left = LEFT,
            ALIGN_RIGHT = RIGHT, Right = RIGHT,
            ALIGN_CENTER = CENTER, Center = CENTER,
            AlignTop = TOP, VCenter = MIDDLE,
            TopLeft = TOP | LEFT, TopRight = TOP | RIGHT, BottomRight = BOTTOM | RIGHT
        }

        /// <summary>
        /// Static, so a batch opened through one instance is closed by Begin or BeginFont on any
        /// other instance.
        /// </summary>
        private static bool started = false;
        private static Effect shader = null;
        private static Effect sfx = null;

        private static SpriteBatch batch = null;
        private static EffectParameter txtSize = null;

        private Color shadowColor;
        /// <summary>
        /// True while the open batch came from BeginFont, which never begins the sprite shader; End
        /// reads it to decide whether to end the shader.
        /// </summary>
        private bool isFont = false;
        /// <summary>
        /// Set only by BeginFont, and Begin does not reset it, so shadows stay on until the next
        /// BeginFont call.
        /// </summary>
        private bool fontshadow = false;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="device">GraphicsDevice to use</param>
        /// <param name="content">ContentManager to use</param>
        public ShaderSpriteBatch(GraphicsDevice device, ContentManager content)
        {
            // Only the first instance creates the SpriteBatch and loads the shader; later devices
            // and content managers are not used for them. Every construction sets ViewportSize
            // again from Config's screen size.
            if (batch == null)
            {
                batch = new SpriteBatch(device);
            }
            if (shader == null)
            {
                shader = content.Load<Effect>("SpriteShader");
            }
            shadowColor = Color.Black;
            Vector2 viewport = new Vector2(Config.ScreenWidth, Config.ScreenHeight);
            shader.Parameters["ViewportSize"].SetValue(viewport);
        }

        /// <summary>
        /// The global effect and its TextureSize parameter stay set across batches until the next
        /// call; a null effect, or one without the parameter, clears txtSize.
        /// </summary>
        public void SetGlobalSFX(Effect _sfx)
        {
            sfx = _sfx;
            txtSize = null;
            if (sfx != null)
                if (sfx.Parameters["TextureSize"] != null)
                    txtSize = sfx.Parameters["TextureSize"];
        }

        public Effect GetGlobalSFX()
        {
            return sfx;
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public void BeginFont()
        {
            BeginFont(false);
        }

        public void BeginFont(bool drawShadow)
        {
            BeginFont(drawShadow, SpriteBlendMode.AlphaBlend);
        }

        public void BeginFont(bool drawShadow, SpriteBlendMode blend)
        {
            fontshadow = drawShadow;
            // The previous batch is closed before isFont changes, so End still sees which kind of
            // batch it is closing.
            if (started)
                End();
            started = true;
            batch.Begin(blend);
            if (sfx != null)
            {
                sfx.Begin();
                sfx.CurrentTechnique.Passes[0].Begin();
            }
            isFont = true;
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public void Begin(SpriteBlendMode blendMode, Effect _sfx)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None, _sfx);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            Begin(blendMode, sortMode, stateMode, null);
        }

        /// <summary>
        /// Effects begin in the order sprite shader, global effect, then the per-call effect; End
        /// ends them in the reverse order.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Effect _sfx)
        {
            // End(null) does not know about a per-call effect from the previous Begin, so a batch
            // opened with one should be closed with End(thatEffect).
            if (started)
                End(null);
            started = true;
            batch.Begin(blendMode, sortMode, stateMode);
            shader.Begin();
            shader.CurrentTechnique.Passes[0].Begin();
            if (sfx != null)
            {
                sfx.Begin();
                sfx.CurrentTechnique.Passes[0].Begin();
            }
            if (_sfx != null)
            {
                _sfx.Begin();
                _sfx.CurrentTechnique.Passes[0].Begin();
            }
            isFont = false;
        }

        /// <summary>
        /// When the global effect has a TextureSize parameter, it gets this texture's size in
        /// pixels before the sprite is queued; the same step is repeated in each Draw overload.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 pos, Color color)
        {
            if (txtSize != null)
            {
                txtSize.SetValue(new Vector2(texture.Width, texture.Height));
            }
            batch.Draw(texture, pos, color);
        }

        public void Draw(Texture2D texture, Rectangle dstRect, Color color)
        {
            if (txtSize != null)
            {
                txtSize.SetValue(new Vector2(texture.Width, texture.Height));
            }
            batch.Draw(texture, dstRect, new Rectangle(0, 0, texture.Width, texture.Height), color);
        }

        public void Draw(Texture2D texture, Rectangle dstRect, Rectangle srcRect, Color color, float rotation, Vector2 origin, SpriteEffects effect, int layerDepth)
        {
            if (txtSize != null)
            {
                txtSize.SetValue(new Vector2(texture.Width, texture.Height));
            }
            batch.Draw(texture, dstRect, srcRect, color, rotation, origin, effect, layerDepth);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle srcRect, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effect = SpriteEffects.None, int layerDepth = 0)
        {
            if (txtSize != null)
            {
                txtSize.SetValue(new Vector2(texture.Width, texture.Height));
            }
            batch.Draw(texture, position, srcRect, color, rotation, origin, scale, effect, layerDepth);
        }

        public void DrawString(SpriteFont font, Vector2 pos, string s, Color c, float scale)
        {
            DrawString(font, pos, s, c, Color.Black, scale, Align.LEFT);
        }

        public void DrawString(SpriteFont font, Vector2 pos, string s, Color c, float scale, Align align)
        {
            DrawString(font, pos, s, c, Color.Black, scale, align);
        }

        public void DrawString(SpriteFont font, Vector2 pos, string s, Color c, Color cShadow, float scale, Align align)
        {
            // Every non-breaking space in the text is drawn as a comma.
            s = s.Replace('\u00A0', ',');
            Vector2 size = font.MeasureString(s);
            // The origin starts at the text's centre, which is the result for CENTER or MIDDLE.
            // For a string measuring 100 by 30 drawn with CENTER and TOP, the origin is (50, 0).
            Vector2 origin = new Vector2(size.X / 2, size.Y / 2);
            if ((align & Align.CENTER) == Align.CENTER) 
            {
                origin = new Vector2(size.X / 2, size.Y / 2);
            }
            if ((align & Align.LEFT) == Align.LEFT)
            {
                origin.X = 0;
            }
            // RIGHT is checked after LEFT, so it wins if both flags are set; BOTTOM likewise wins
            // over TOP.
            if ((align & Align.RIGHT) == Align.RIGHT)
            {
                origin.X = size.X;
            }
            if ((align & Align.TOP) == Align.TOP)
            {
                origin.Y = 0;
            }
            if ((align & Align.BOTTOM) == Align.BOTTOM)
            {
                origin.Y = size.Y;
            }
            // The shadow is drawn first, 2 pixels right and down, with the text colour's alpha, so
            // the text lies on top of it.
            if (fontshadow)
            {
                cShadow.A = c.A;
                batch.DrawString(font, s, pos + new Vector2(2, 2), cShadow, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
            }
            batch.DrawString(font, s, pos, c, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
        }

        public void DrawString(SpriteFont font, string s, Vector2 pos, Color c, float rotation, Vector2 origin, float scale, SpriteEffects effects, int layerDepth)
        {
            s = s.Replace('\u00A0', ',');
            batch.DrawString(font, s, pos, c, rotation, origin, scale, effects, layerDepth);
        }

        public void End()
        {
            End(null);
        }

        /// <summary>
        /// Ends the per-call effect, then the global effect, then the sprite shader (skipped for
        /// font batches), and finally the SpriteBatch. The global effect ended here is whichever
        /// one is current, so it should be changed only while no batch is open.
        /// </summary>
        public void End(Effect _sfx)
        {
            started = false;
            if (_sfx != null)
            {
                _sfx.CurrentTechnique.Passes[0].End();
                _sfx.End();
            }
            if (sfx != null)
            {
                sfx.CurrentTechnique.Passes[0].End();
                sfx.End();
            }
            if (!isFont)
            {
                shader.CurrentTechnique.Passes[0].End();
                shader.End();
            }
            batch.End();
        }

        public void DrawScreen(Texture2D texture)
        {
            DrawScreen(texture, Color.White);
        }
        /// <summary>
        /// Uses the inner SpriteBatch directly, with no shader or effect, and does not check or set
        /// started, so it should be called with no batch open.
        /// </summary>
        public void DrawScreen(Texture2D texture, Color c)
        {
            batch.Begin(SpriteBlendMode.AlphaBlend);
            batch.Draw(texture, Vector2.Zero, c);
            batch.End();
        }
    }
}
