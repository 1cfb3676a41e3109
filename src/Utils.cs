/*
 * Static helpers for graphics work: a weighted colour intensity and a pass that makes dark texels
 * transparent, conversions from screen coordinates and offsets into a particle space about 130
 * units either side of zero, listing an enum's values by reflection, and building matching
 * Gaussian blur offset and weight arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    class Utils
    {
        public static float Intensity(Color c)
        {
            Vector3 col = c.ToVector3();
            // Weights sum to 1.005, so white gives slightly above 1.
            return (col.X * 0.219f) + (col.Y * 0.699f) + (col.Z * 0.087f);
        }



        public static void MakeTransparent(ref Texture2D texture)
        {
            MakeTransparent(ref texture, 0);
        }

        /// <summary>
        /// Pure black always loses its alpha. With a threshold, texels dimmer than it get alpha in
        /// proportion: threshold 0.5 and intensity 0.25 give alpha 127. The texture is rewritten in
        /// place.
        /// </summary>
        public static void MakeTransparent(ref Texture2D texture, float intensityThreshold)
        {
            Color[] c = new Color[texture.Width * texture.Height];
            float i;

            texture.GetData<Color>(c);

            for (int j = 0; j < c.Length; j++)
            {
                if (c[j] == Color.Black)
                    c[j].A = 0;
                if(intensityThreshold > 0)
                {
                    i = Intensity(c[j]);
                    if(i < intensityThreshold)
                        c[j].A = (byte)MathHelper.Lerp(0f,255f, i/intensityThreshold);
                }
            }
            texture.SetData<Color>(c);
        }

        public static Vector2 calcParticlePos(int x, int y)
        {
            Vector2 pos = Vector2.Zero;
            Vector2 m = Vector2.Zero;
            m.X = 0.203125f; //26/128
            m.Y = 0.3611111f;// 26/72
            // Scales and shifts so that (640, 360) maps to (0, 0) and (0, 0) maps to (-130, 130);
            // Y is negated so up is positive.
            pos.X = x * m.X -130;
            pos.Y = y * m.Y -130;
            pos.Y = pos.Y * -1;
            return pos;
        }

        public static Vector3 calcParticlePos(Vector2 pos)
        {
            Vector2 p = calcParticlePos((int)pos.X, (int)pos.Y);
            return new Vector3(p.X, p.Y, 0);
        }

        public static Vector2 calcParticleOffset(Vector2 mapOffset)
        {
            Vector2 offset = Vector2.Zero;
            offset.X = Config.ScreenWidth;
            // Converts a map offset into the same scale: an X offset equal to the screen width
            // becomes 130, and Y is negated.
            offset.X = mapOffset.X / offset.X;
            offset.X = 130.0f * offset.X;

            offset.Y = Config.ScreenHeight;
            offset.Y = mapOffset.Y / offset.Y;
            offset.Y = 130.0f * offset.Y*-1;

            return offset;
        }

        public static List<T> GetEnumValues<T>()
        {
            Type t = typeof(T);
            List<T> values = new List<T>();
            // Public static fields of an enum type are exactly its members; any other T throws.
            if (t.IsEnum)
            {
                System.Reflection.FieldInfo[] fInfo = t.GetFields(System.Reflection.BindingFlags.Static |
                System.Reflection.BindingFlags.Public);

                foreach (System.Reflection.FieldInfo fi in fInfo)
                {
                    values.Add((T)fi.GetValue(null));
                }
            }
            else
            {
                throw new ArgumentException("The argument must of type Enum or of a type derived from Enum", "T");
            }

            return values;
        }

        public static Vector2[] generateOffsets(float dx, float dy, int sampleCount)
        {
            Vector2[] offsets = new Vector2[sampleCount];

            offsets[0] = new Vector2(0);
            // Index 0 is the centre; each loop fills a plus and minus pair at the next two
            // indices. With dx 0.01, dy 0 and 5 samples the X offsets are 0, 0.015, -0.015, 0.035,
            // -0.035.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                float sample = (i * 2) + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sample;

                offsets[i * 2 + 1] = delta;
                offsets[i * 2 + 2] = -delta;
            }
            return offsets;
        }

        public static float[] generateWeights(float blurAmount, int sampleCount)
        {
            float[] weights = new float[sampleCount];

            weights[0] = ComputeGaussian(0, blurAmount);
            float totalWeights = weights[0];

            // Weights use the same layout as generateOffsets, with distance i+1 for pair i, and
            // are then divided by their total so they sum to 1.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                float weight = ComputeGaussian(i + 1, blurAmount);
                weights[i * 2 + 1] = weight;
                weights[i * 2 + 2] = weight;
                totalWeights += weight * 2;
            }

            for (int i = 0; i < weights.Length; i++)
            {
                weights[i] /= totalWeights;
            }
            return weights;
        }

        private static float ComputeGaussian(float n, float blurAmount)

        {
            float theta = blurAmount;

            // The leading factor cancels once generateWeights normalises, so only the exponent
            // shapes the weights.
            return (float)(
                (1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                Math.Exp(-(n * n) / (2 * theta * theta))
                );
        }

    }
}
