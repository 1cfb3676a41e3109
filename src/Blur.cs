/*
 * Produces a blurred copy of the screen, or of a given texture, with a two-pass separable Gaussian
 * shader and then draws that result full-screen. Generate first resolves the source into
 * screenTexture, shrunk to the width×height size. It then blurs horizontally into blurTexHoriz and
 * vertically back into blurTexHoriz. Render only draws blurTexHoriz, so it shows whatever the last
 * Generate produced. Generate clears and overwrites the back buffer, so the caller has to redraw
 * the scene afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace FishHunter
{
    public class Blur
    {
        private Effect blur;
        GraphicsDevice device;
        ShaderSpriteBatch spriteBatch;
        /// <summary>
        /// One texel in texture coordinates for a screen-sized texture; the resolve targets are
        /// screen-sized even though only their top-left width×height region holds image data.
        /// </summary>
        Vector2 factor;
        Rectangle destRect;
        Rectangle srcRect;
        ResolveTexture2D blurTexHoriz;
        ResolveTexture2D screenTexture;
        Texture2D pixel;
        int Width;
        int Height;

        public Blur(GraphicsDevice _device, ShaderSpriteBatch _spriteBatch, ContentManager content, float width, float height)
        {
            device = _device;
            spriteBatch = _spriteBatch;
            
            factor = new Vector2(1f / Config.ScreenWidth, 1f / Config.ScreenHeight);

            // destRect and srcRect are the same rectangle: the reduced area the source is shrunk
            // into, which each pass then samples again.
            destRect = new Rectangle(0, 0, (int)width, (int)height);
            srcRect = new Rectangle(0, 0, (int)width, (int)height);

            screenTexture = new ResolveTexture2D(device, Config.ScreenWidth, Config.ScreenHeight, 0, Config.surfaceFormat);
            blurTexHoriz = new ResolveTexture2D(device, Config.ScreenWidth, Config.ScreenHeight, 0, Config.surfaceFormat);
            blur = content.Load<Effect>("shaders/GaussianBlur");
            pixel = content.Load<Texture2D>("pixel");
            
            Width = (int)width;
            Height = (int)height;
        }

        public void Generate(Texture2D texture, float blurAmount)
        {
            bool horiz = true;
            bool vertical = true;

            // With no texture, the current back buffer is captured first so it can be redrawn
            // shrunk into destRect.
            if (texture == null)
                device.ResolveBackBuffer(screenTexture);

            //draw rect to resolve           
            device.Clear(Color.Black);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            texture = texture == null ? screenTexture : texture;
            spriteBatch.Draw(texture, destRect, Config.ScreenRectangle, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
            spriteBatch.End();
            // After this resolve, screenTexture holds the source scaled into destRect on black.
            device.ResolveBackBuffer(screenTexture);
            
            if (horiz)
            {
                device.Clear(Color.Black);
                blur.Parameters["Texture"].SetValue(screenTexture);
                // The technique is only selected here; the vertical pass relies on it still being
                // current.
                blur.CurrentTechnique = blur.Techniques["GaussianBlur"];
                blur.Parameters["SampleOffsets"].SetValue(generateOffsets(factor.X, 0, 15));
                blur.Parameters["SampleWeights"].SetValue(generateWeights(blurAmount, 15));
                
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                blur.Begin();
                blur.CurrentTechnique.Passes[0].Begin();
                spriteBatch.Draw(texture, destRect, srcRect, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
                blur.CurrentTechnique.Passes[0].End();
                blur.End();
                spriteBatch.End();
                device.ResolveBackBuffer(blurTexHoriz);
            }            

            if (vertical)
            {                                
                device.Clear(Color.Black);
                blur.Parameters["Texture"].SetValue(blurTexHoriz);
                blur.Parameters["SampleOffsets"].SetValue(generateOffsets(0, factor.Y, 15));
                blur.Parameters["SampleWeights"].SetValue(generateWeights(blurAmount, 15));
                blur.CommitChanges();

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                blur.Begin();
                blur.CurrentTechnique.Passes[0].Begin();
                spriteBatch.Draw(blurTexHoriz, destRect, srcRect, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);
                blur.CurrentTechnique.Passes[0].End();
                blur.End();
                spriteBatch.End();
                // The vertical result overwrites blurTexHoriz, which is the texture Render reads.
                device.ResolveBackBuffer(blurTexHoriz);
            }
        }

        public void Render(ShaderSpriteBatch batch, Color color)
        {                        
            // Stretches the blurred destRect region back over the whole screen; batch must already
            // be between Begin and End.
            batch.Draw(blurTexHoriz, Config.ScreenRectangle, destRect, color, 0, Vector2.Zero, SpriteEffects.None, 0);
        }
        
        private Vector2[] generateOffsets(float dx, float dy, int sampleCount)
        {
            // sampleCount must be odd, because index i*2+2 stays in range only then; a count of 4
            // would write index 4 and throw. With 15, i runs from 0 to 6 and delta from 1.5 to
            // 13.5 texels, each stored as a plus/minus pair.
            Vector2[] offsets = new Vector2[sampleCount];

            offsets[0] = new Vector2(0);

            for (int i = 0; i < sampleCount / 2; i++)
            {
                float delta = i * 2 + 1.5f;
                Vector2 vOffset = new Vector2(dx, dy) * delta;
                
                offsets[i * 2 + 1] = vOffset;
                offsets[i * 2 + 2] = -vOffset;
            }
            
            return offsets;
        }
        private float[]  generateWeights(float blurAmount, int sampleCount)
        {            
            float[] weights = new float[sampleCount];
        
            // The first sample always has a zero offset.
            weights[0] = ComputeGaussian(0, blurAmount);
            float totalWeights = weights[0];
        
            // Weight pairs use n = 1..7 for 15 samples, following the same plus/minus layout as
            // generateOffsets.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                float weight = ComputeGaussian(i + 1, blurAmount);                

                weights[i * 2 + 1] = weight;                
                weights[i * 2 + 2] = weight;
                totalWeights += weight * 2;
            }
            
            // Normalising makes the weights sum to 1, so the blur keeps brightness and the
            // constant front factor of ComputeGaussian cancels out. For blurAmount 1 the
            // exponentials sum to about 2.507 over all 15 samples, so weights[0] ends near 0.399.
            for (int i = 0; i < weights.Length; i++)
            {
                weights[i] /= totalWeights;
            }
        
            return weights;
        }

        /// <summary>
        /// A blurAmount of zero divides by zero and yields NaN weights, and a negative one gives
        /// NaN from the square root. Larger values flatten the curve and move weight to the farther
        /// samples.
        /// </summary>
        private float ComputeGaussian(float n, float blurAmount)
        {
            float theta = blurAmount;
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
            Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
}
