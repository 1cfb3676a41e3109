/*
 * Draws a horizontal bar whose lit part is Value/MaxValue of its width, over the same texture
 * tinted with a background colour, with an optional frame sprite on top and an optional additive
 * glow around the frame. A Pulser's red channel drives the glow's alpha: the GlowType chooses its
 * colour sequence and the GlowOn mode chooses which change of Value starts it during Update.
 * Update compares Value with the value kept from the previous Update and then clamps it to
 * 0..MaxValue, so it belongs after Value is changed each frame and before Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FishHunter
{
    public class HPBar
    {
        Sprite hpBar;
        Sprite frameBar;
        Color foreColor;
        Color backColor;
        Color frameColor;

        Pulser glowPulser;
        GlowType glowType;
        GlowOn glowOn;

        Rectangle position;
        public float Width;
        public float Height;

        public float MaxValue;
        public float Value;
        /// <summary>
        /// Value as clamped by the previous Update, for the INCREASE and DECREASE triggers.
        /// </summary>
        float LastValue;

        Rectangle srcRect;

        public enum GlowType
        { 
            NO_GLOW,
            PULSE,
            FADEOFF,
            FADEIN
        }

        public enum GlowOn
        {
            INCREASE,
            DECREASE,
            MIN,
            MAX,
            MANUAL,
            ALWAYS
        }

        /// <summary>
        /// Bar with no glow; GlowStart does nothing for it.
        /// </summary>
        public HPBar(ContentManager content, String barName, String frameName,Color _foreColor, Color _backColor, Color _frameColor, float _maxValue)
        {
            init(content, barName, frameName , null , GlowType.NO_GLOW, GlowOn.MANUAL , 1.0f,1.0f,
                _foreColor, _backColor, _frameColor, _maxValue);
        }

        public HPBar(ContentManager content, String barName, String frameName, 
            String glowName, GlowType _glowType, GlowOn _glowOn, 
            float glowSpeed ,float glowStrength,
            Color _foreColor, Color _backColor, Color _frameColor, float _maxValue)
        {
            init(content, barName, frameName, glowName, _glowType, _glowOn,glowSpeed , glowStrength ,
                _foreColor, _backColor, _frameColor, _maxValue);
        }

        void init(ContentManager content, String barName, String frameName,
            String glowName, GlowType _glowType, GlowOn _glowOn, float glowSpeed, float glowStrength,
            Color _foreColor, Color _backColor, Color _frameColor, float _maxValue)
        {
            // One texture serves both the background and the fill. The glow texture belongs to the
            // frame sprite, so without a frame no glow is drawn.
            hpBar = new Sprite(content, barName, null, Color.White);
            frameBar = null;
            if (frameName != null)
            {
                frameBar = new Sprite(content, frameName, glowName, Color.White);
                frameBar.Origin = Vector2.Zero;
            }
            
            hpBar.Origin = Vector2.Zero;

            foreColor = _foreColor;
            backColor = _backColor;
            frameColor = _frameColor;

            MaxValue = _maxValue;
            Value = 0;
            
            // Bar size defaults to the texture size; the public Width and Height may be changed
            // afterwards.
            position = new Rectangle(0, 0, hpBar.Diffuse.Width, hpBar.Diffuse.Height);
            Width = hpBar.Diffuse.Width;
            Height = hpBar.Diffuse.Height;

            glowType = _glowType;
            glowOn = _glowOn;
            glowPulser = new Pulser();
            // Strength 0..1 becomes the peak red value; 0.5 gives 127 and anything above 1 gives
            // 255.
            byte a = (byte)MathHelper.Clamp(255.0f * glowStrength, 0, 255.0f);
            
            // PULSE rises and falls, FADEOFF falls and FADEIN rises; none of them loops unless
            // GlowOn is ALWAYS.
            if (glowType == GlowType.PULSE)
            {
                glowPulser.addColor(new Color(0, 0, 0));
                glowPulser.addColor(new Color(a, 0, 0));
                glowPulser.addColor(new Color(0, 0, 0));
                glowPulser.loop = false;
            }
            else if (glowType == GlowType.FADEOFF)
            {
                glowPulser.addColor(new Color(a, 0, 0));
                glowPulser.addColor(new Color(0, 0, 0));
                glowPulser.loop = false;
            }
            else if (glowType == GlowType.FADEIN)
            {
                glowPulser.addColor(new Color(0, 0, 0));
                glowPulser.addColor(new Color(a, 0, 0));
                glowPulser.loop = false;
            }
            if (glowType != GlowType.NO_GLOW)
            {
                glowPulser.setSpeed(glowSpeed);
                // An ALWAYS glow loops from construction and needs no trigger.
                if (glowOn == GlowOn.ALWAYS)
                {
                    glowPulser.loop = true;
                    glowPulser.start();
                }
            }
        }

        /// <summary>
        /// A pulse is restarted only after the previous one finished, so triggers on consecutive
        /// frames do not keep resetting it; fades restart on every call.
        /// </summary>
        public void GlowStart()
        {
            if (glowType == GlowType.NO_GLOW)
                return;
            if (glowType == GlowType.PULSE)
            {
                if (glowPulser.Finished)
                    glowPulser.start();
            }
            else
                glowPulser.start();
        }

        /// <summary>
        /// Lets the current cycle end instead of looping; an ALWAYS glow keeps looping.
        /// </summary>
        public void GlowStop()
        {
            if (glowOn != GlowOn.ALWAYS)
                glowPulser.loop = false;
        }

        public void Update(float gt)
        {
            if (glowType != GlowType.NO_GLOW)
            {
                // MANUAL and ALWAYS have no case here; a MANUAL glow starts only when GlowStart is
                // called.
                switch (glowOn)
                {
                    case GlowOn.INCREASE:
                        {
                            // Runs before the clamp: at MaxValue 100, setting Value to 120 fires
                            // INCREASE even though the bar is clamped back to 100 below.
                            if (LastValue < Value)
                                GlowStart();
                        } break;
                     case GlowOn.DECREASE:
                        {
                            if (LastValue > Value)
                                GlowStart();
                        } break;
                     case GlowOn.MIN:
                        {
                            if (Value <= 0)
                                GlowStart();
                        } break;
                    case GlowOn.MAX:
                        {
                            if (Value >= MaxValue)
                                GlowStart();
                        } break;
                }
                
                glowPulser.Update(gt);
            }

            if (Value < 0)
                Value = 0;
            if (Value > MaxValue)
                Value = MaxValue;

            LastValue = Value;
        }

        public void Draw(ShaderSpriteBatch spriteBatch, Vector2 pos)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            position.X = (int)pos.X;
            position.Y = (int)pos.Y;
            position.Height = (int)Height;
            position.Width = (int)Width;
            spriteBatch.Draw(hpBar.Diffuse, position, hpBar.Rect,
                backColor, 0.0f, hpBar.Origin, SpriteEffects.None, 0);

            // Fill width is proportional: Value 30 of MaxValue 120 on a 200-pixel bar gives 50
            // pixels. The source rectangle is cut to the same width, so while Width matches the
            // texture the fill is cropped rather than squeezed.
            position.Width = (int)((Value / MaxValue) * Width);
             srcRect = hpBar.Rect;
            srcRect.Width = position.Width;
            spriteBatch.Draw(hpBar.Diffuse, position, srcRect,
                foreColor, 0.0f, hpBar.Origin, SpriteEffects.None, 0);
            // Restores full width for the frame drawn next.
            position.Width = (int)Width;

            if (frameBar != null)
                spriteBatch.Draw(frameBar.Diffuse, position, frameBar.Rect,
                    frameColor, 0.0f, frameBar.Origin, SpriteEffects.None, 0);

            spriteBatch.End();

            // The glow is drawn additively in its own batch, 8 pixels larger than the bar on every
            // side, tinted with frameColor and using the pulser's red value as alpha.
            spriteBatch.Begin(SpriteBlendMode.Additive);
            if (glowType != GlowType.NO_GLOW)
            {
                Color c = frameColor;
               
                c.A = glowPulser.pulserColor.R;
             
                position.X = (int)(pos.X - 8);
                position.Y = (int)(pos.Y - 8);
                position.Height = (int)(Height + 16);
                position.Width = (int)(Width + 16);

                if(frameBar != null)
                    spriteBatch.Draw(frameBar.Glow, position, frameBar.GlowRect, c,
                        0.0f, Vector2.Zero, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }
    }
}
