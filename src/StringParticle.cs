/*
 * Manages short-lived text particles. Each has a position, fill and glow colours, a font and a
 * countdown, and its scale follows a Pulser seeded with three values. Update counts lifetimes down
 * and drops expired particles. Draw and DrawGlow render the same list, one with the fill colour
 * and one with the glow colour, shifted by a given offset.
 */
namespace FishHunter
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    public class StringParticle
    {
        private class Particle
        {
            public Vector2 position;
            /// <summary>
            /// Only the X channel of the pulser's colour is read, as the draw scale.
            /// </summary>
            public Pulser scale;

            public Color color;
            public Color glowColor;
            public SpriteFont font;

            public float lifeTime;
            public float time;
            public string text;
        }

        bool useOffset = true;
        List<Particle> particles = new List<Particle>();

        Vector2 shadow = new Vector2(1, 1);

        public StringParticle()
        {
        }

        public void addParticle(Vector2 pos, Color c, Color glow, 
                                string s, float _lifeTime, 
                                float _scaleMin, float _scaleMed, float _scaleMax,
                                SpriteFont _font)
        {
            Particle p = new Particle();
            p.position = pos;
            p.color = c;
            p.glowColor = glow;
            p.text = s;

            p.lifeTime = _lifeTime;
            p.time = _lifeTime;

            // The three scales go into the pulser as the X of its colour keys, with lifeTime
            // passed as its speed.
            p.scale = new Pulser();
            p.scale.addColor(new Vector3(_scaleMin, 0, 0));
            p.scale.addColor(new Vector3(_scaleMed, 0, 0));
            p.scale.addColor(new Vector3(_scaleMax, 0, 0));
            p.scale.setSpeed(_lifeTime);
            p.scale.start();
            p.font = _font;
            particles.Add(p);

        }

        public void setUseOffset(bool f)
        {
            useOffset = f;
        }

        public void DrawGlow(ShaderSpriteBatch batch, Vector2 offset)
        {
            batch.BeginFont();
            for (int i = 0; i < particles.Count; ++i)
            {
                // Positions are shifted by subtracting offset, and each particle is drawn in its
                // own font at its current pulser scale.
                print(batch, particles[i].position - offset, particles[i].text,
                        particles[i].glowColor,
                        particles[i].scale.pulserColorV3.X, particles[i].font);
            }
            batch.End();
        }
        
        public void Draw(ShaderSpriteBatch batch, Vector2 offset)
        {
            batch.BeginFont();
            for (int i = 0; i < particles.Count; ++i)
            {
                print(batch, particles[i].position - offset, particles[i].text, 
                        particles[i].color,
                        particles[i].scale.pulserColorV3.X, particles[i].font);
            }
            batch.End();
        }

        public void Update(float gt)
        {
            // Removing at i and stepping i back keeps the loop from skipping the element that
            // slides into the removed slot. A particle is removed only on the Update after its
            // time has gone below zero.
            for (int i = 0; i < particles.Count; i++)
            {
                if (particles[i].time < 0)
                {
                    particles.RemoveAt(i);
                    i--;
                }
                else
                {
                    particles[i].time -= gt;
                    particles[i].scale.Update(gt);
                }
            }
        }

        /// <summary>
        /// Non-breaking spaces are shown as commas. The origin at half the measured size centres
        /// the text on pos, so scaling grows it around that point.
        /// </summary>
        private void print(ShaderSpriteBatch spriteBatch, Vector2 pos, string s, 
                            Color c, float scale, SpriteFont font)
        {
            s = s.Replace('\u00A0', ',');
            
            Vector2 size = font.MeasureString(s);
            spriteBatch.DrawString(font, s, pos, c,
                                    0, new Vector2(size.X/2, size.Y/2) , scale
                                    ,SpriteEffects.None, 0);
            
        }
    }
}
