/*
 * Renders a full-screen texture through the HDWater shader to give it a rippling underwater look
 * with caustic light. Update advances three animation values by elapsed seconds: a rotation angle,
 * a wave offset that bounces back and forth, and a steadily growing horizontal wave. Each Draw
 * overload copies these, with the fixed strength and scale, into the shader before drawing. One
 * Draw uses the current back buffer as its distortion source; the other two take an explicit
 * distortion mask, caustic settings, a tint and a blend mode. Every Draw also sends a 15-tap
 * mirrored Gaussian blur kernel, rebuilt on each call by generateOffsets and generateWeights.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace FishHunter {
	public class EffectWater
    {
        private Effect effect;
        private float Angle;
        private float Strength;
        private float Speed;
        private float Scale;

        float WaveSpeed;
        float WaveOffset;

        float HorizontalWave;
        
        Texture2D WaterMap;

        /// <summary>
        /// Screen-sized copy of the back buffer; the first Draw overload fills it and sends it as
        /// the distortion texture.
        /// </summary>
        ResolveTexture2D distortionMap;

        public EffectWater(float _strength, float _speed, float _scale, float _waveSpeed)
        {
            Strength = _strength;
            Speed = _speed;
            Scale = _scale;

            WaveSpeed = _waveSpeed;
            WaveOffset = 0;

            // Content and device come from the Config statics, so those must be set before an
            // instance is built, as GameEngine.Initialize does.
            effect = Config.content.Load<Effect>("shaders/HDWater");
            distortionMap = new ResolveTexture2D(Config.device, 
                                                                Config.ScreenWidth, Config.ScreenHeight, 
                                                                0, Config.surfaceFormat);
            this.WaterMap = Config.content.Load<Texture2D>("Maps/caustic");
        }

        public void Update(float gt)
        {
            // Angle grows without bound at Speed per second; nothing wraps it.
            Angle += gt * Speed;
            // WaveOffset bounces between about 0 and 1 by turning WaveSpeed back once it leaves
            // that range; it can overshoot by one frame's step.
            if (WaveOffset > 1) WaveSpeed = -Math.Abs(WaveSpeed);
            if (WaveOffset < 0) WaveSpeed = Math.Abs(WaveSpeed);
            WaveOffset += gt * WaveSpeed;

            // HorizontalWave rises at a fixed 0.5 per second whatever the constructor arguments
            // are.
            HorizontalWave += gt * 0.5f;
        }

        public void Draw(ShaderSpriteBatch spriteBatch, Texture2D sceneTexture2D, Vector2 Position)
        {
            // Whatever was drawn to the back buffer before this call is captured here and becomes
            // DistortTexture, so callers must render the distortion source first. The clear then
            // leaves the scene drawn below as the only visible image.
            Config.device.ResolveBackBuffer(distortionMap); 
            Config.device.Clear(Color.TransparentBlack);    // cear backbuffer as the next rendering will be 
            // done with the scene texture.

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            effect.Begin();
           
            effect.Parameters["Strength"].SetValue(Strength);
            effect.Parameters["Angle"].SetValue(Angle);
            effect.Parameters["Scale"].SetValue(Scale);

            effect.Parameters["Texture"].SetValue(sceneTexture2D);
            effect.Parameters["DistortTexture"].SetValue(distortionMap);

            effect.Parameters["WaveOffset"].SetValue(WaveOffset);

            effect.Parameters["Water"].SetValue(WaterMap);
            effect.Parameters["HorizontalWave"].SetValue(HorizontalWave);

            // dx is 0 and dy is one texel of the scene height, so the blur taps run vertically
            // only.
            effect.Parameters["SampleOffsets"].SetValue(generateOffsets(0, 1.0f / sceneTexture2D.Height, 15));
            effect.Parameters["SampleWeights"].SetValue(generateWeights(2.0f, 15));

            effect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(sceneTexture2D, Config.ScreenRectangle, Color.White);
            effect.CurrentTechnique.Passes["Pass0"].End();

            
            
            effect.End();

            spriteBatch.End();

        }

        public void Draw(ShaderSpriteBatch spriteBatch, Texture2D distortMask, Texture2D sceneTexture2D, 
            Vector2 Position, Color color, float causticStrength, float causticDensity = 1.0f)
        {
            // Forwards with alpha blending as the default blend mode.
            this.Draw(spriteBatch, distortMask,sceneTexture2D, Position,color,
                            causticStrength,causticDensity, SpriteBlendMode.AlphaBlend);        
        }

        public void Draw(ShaderSpriteBatch spriteBatch, Texture2D distortMask, Texture2D sceneTexture2D, 
                            Vector2 Position, Color color, float causticStrength, float causticDensity,
                            SpriteBlendMode blend)
        {
            
            effect.Parameters["Strength"].SetValue(Strength);
            effect.Parameters["Angle"].SetValue(Angle);
            effect.Parameters["Scale"].SetValue(Scale);

            effect.Parameters["Texture"].SetValue(sceneTexture2D);
            effect.Parameters["DistortTexture"].SetValue(distortMask);

            effect.Parameters["WaveOffset"].SetValue(WaveOffset);

            effect.Parameters["Water"].SetValue(WaterMap);

            effect.Parameters["CausticStrength"].SetValue(causticStrength);
            effect.Parameters["CausticDensity"].SetValue(causticDensity);
         

            effect.Parameters["HorizontalWave"].SetValue(HorizontalWave);

            effect.Parameters["SampleOffsets"].SetValue(generateOffsets(0, 1.0f / sceneTexture2D.Height, 15));
            effect.Parameters["SampleWeights"].SetValue(generateWeights(2.0f, 15));

            effect.Parameters["Color"].SetValue(color.ToVector3());
            
            // Unlike the first overload, the effect is handed to the ShaderSpriteBatch, with no
            // explicit effect or pass Begin/End calls here.
            spriteBatch.Begin(blend, effect);

            spriteBatch.Draw(sceneTexture2D, Config.ScreenRectangle, color);
           
            
            spriteBatch.End(effect);
        }

        /// <summary>
        /// Builds symmetric tap offsets: index 0 is the centre, and each loop step writes a +/-
        /// pair into the next odd and even slots. sampleCount must be odd, because with an even
        /// count the last pair lands one slot past the array end. For 15 taps, i runs from 0 to 6
        /// and delta goes 1.5, 3.5, ... 13.5 texels.
        /// </summary>
        private Vector2[] generateOffsets(float dx, float dy, int sampleCount)
        {
            Vector2[] offsets = new Vector2[sampleCount];
            // To make the math a little bit cleaner we'll make the centre offset zero
            offsets[0] = new Vector2(0);
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // since we can only sample between pixels, we'll ping-pong back and forth
                // so we don't push the centre too far in either direction
                float delta = i * 2 + 1.5f;

                Vector2 offset = new Vector2(dx, dy) * delta;
            
                // apply the offset in both directions to produce a mirrored filter.
                offsets[i * 2 + 1] = offset;
                offsets[i * 2 + 2] = -offset;

            }
            
            return offsets;
        }

        /// <summary>
        /// Gives both taps of each mirrored pair the same Gaussian value, then divides by the
        /// running total so the weights sum to 1. With blurAmount 2, the centre gets G(0) ≈ 0.282
        /// and the first pair gets G(1) ≈ 0.249 each before normalisation.
        /// </summary>
        private float[] generateWeights(float blurAmount, int sampleCount)
        {
            float[] weights = new float[sampleCount];
            weights[0] = ComputeGaussian(0, blurAmount);

            float totalWeights = weights[0];
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // compute uniform weight
                float weight = ComputeGaussian(i + 1, blurAmount);

                weights[i * 2 + 1] = weight;
                weights[i * 2 + 2] = weight;

                totalWeights += weight * 2;
            }
            // normalization
            for (int i = 0; i < weights.Length; i++) {
                weights[i] /= totalWeights;            
            }
            return weights;
        }

        /// <summary>
        /// The leading constant factor cancels out in generateWeights' normalisation, so only the
        /// exponential shape affects the final weights.
        /// </summary>
        private float ComputeGaussian(float n, float blurAmount) {
            float theta = blurAmount;
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }
	}
}
