/*
 * Fades a sprite's alpha linearly between fadeMin and fadeMax over a fixed time, up from fadeMin
 * or down from fadeMax, and draws the sprite at a fixed position with that alpha. Update advances
 * by elapsed seconds and stops on the target value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace FishHunter
{
    public class SSpriteFade
    {
        public enum Direction {FORWARD, BACKWARD};

        Vector2 pos;
        float fadeVal;
        float fadeMin;
        float fadeMax;
        float time;
        Boolean finished;
        Boolean started;
        float fadeDir;
        Direction dir;
        Sprite sprite;
        Color color;

        public SSpriteFade(Sprite _sprite, Vector2 _position, float _fadeMin, float _fadeMax, float _time)
        {
            dir = Direction.FORWARD;
            pos = _position;
            time = _time;
            fadeMax = _fadeMax;
            fadeMin = _fadeMin;
            fadeDir = fadeMax - fadeMin;
            // Change per second: fading 0 to 1 over 0.5 seconds gives 2.
            fadeDir /= time;
            fadeVal = fadeMin;
            sprite = _sprite;
            // Tint captured once; later changes to the sprite's colour are not seen, and Draw
            // replaces only its alpha.
            color = sprite.SpriteColor;
        }

        public void Start()
        {
            Start(Direction.FORWARD);
        }
        public void StartBack()
        {
            Start(Direction.BACKWARD);
         }
        /// <summary>
        /// Restarts from the endpoint matching the direction, even mid-fade.
        /// </summary>
        public void Start(Direction _dir)
        {
            if (_dir == Direction.FORWARD)
                fadeVal = fadeMin;
            else if (_dir == Direction.BACKWARD)
                fadeVal = fadeMax;
            dir = _dir;
           

            started = true;
            finished = false;
        }

        public void Stop()
        {
            started = false;
        }

        public float Fade { get { return fadeVal; } }
        /// <summary>
        /// Maps 0..1 to 0..255, truncating; 0.5 gives 127.
        /// </summary>
        public byte FadeByte { get { return (byte)(255 * fadeVal); } }

        public void Update(float gt)
        {
            if (!finished && started)
            {
                if (dir == Direction.FORWARD)
                {
                    fadeVal += fadeDir * gt;
                    // Clamps to fadeMax on reaching it and stops until the next Start.
                    if (fadeVal >= fadeMax)
                    {
                        fadeVal = fadeMax;
                        finished = true;
                        started = false;
                    }
                }
                else if (dir == Direction.BACKWARD)
                {
                    fadeVal -= fadeDir * gt;
                    if (fadeVal<=fadeMin)
                    {
                        fadeVal = fadeMin;
                        finished = true;
                        started = false;
                    }
                }  
            }
        }

        /// <summary>
        /// With separateBatch the sprite gets its own alpha-blended batch; otherwise it is drawn
        /// into a batch the caller has already begun.
        /// </summary>
        public void Draw(ShaderSpriteBatch batch,Boolean separateBatch)
        {
            if(separateBatch) 
                batch.Begin(SpriteBlendMode.AlphaBlend);
            color.A = FadeByte;
            batch.Draw(sprite.Diffuse, pos, color);
            if(separateBatch)
                batch.End();
        }
    }
}
