// Stand-in for the XNA 3.1 graphics members that MonoGame (the XNA 4.0 API) no longer has:
// SpriteBlendMode, SaveStateMode, SpriteBatch.Begin(SpriteBlendMode ...), ResolveTexture2D with
// GraphicsDevice.ResolveBackBuffer, GraphicsDevice.RenderState, Effect.Begin/End/CommitChanges,
// EffectPass.Begin/End and Color.TransparentBlack/TransparentWhite, each done on MonoGame.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }

    public enum SaveStateMode
    {
        None,
        SaveState,
    }

    /// <summary>
    /// A texture that receives a copy of the back buffer through GraphicsDevice.ResolveBackBuffer.
    /// </summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice device, int width, int height, int mipLevels, SurfaceFormat format)
            : base(device, width, height, false, format)
        {
        }
    }

    /// <summary>
    /// XNA 3.1 device render state; MonoGame keeps that state in BlendState and friends instead.
    /// </summary>
    public class RenderState
    {
    }

    public static class Xna31GraphicsExtensions
    {
        private static readonly RenderState renderState = new RenderState();
        private static Color[] resolveBuffer = new Color[0];

        /// <summary>
        /// XNA 3.1 blending: None is opaque, AlphaBlend is SourceAlpha/InverseSourceAlpha and
        /// Additive is SourceAlpha/One, on colours that are not premultiplied.
        /// </summary>
        public static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            switch (blendMode)
            {
                case SpriteBlendMode.AlphaBlend:
                    return BlendState.NonPremultiplied;
                case SpriteBlendMode.Additive:
                    return BlendState.Additive;
                default:
                    return BlendState.Opaque;
            }
        }

        public static void Begin(this SpriteBatch batch, SpriteBlendMode blendMode)
        {
            batch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
        }

        public static void Begin(this SpriteBatch batch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            batch.Begin(sortMode, ToBlendState(blendMode));
        }

        /// <summary>
        /// Copies what has been drawn to the back buffer so far into the texture.
        /// </summary>
        public static void ResolveBackBuffer(this GraphicsDevice device, ResolveTexture2D texture)
        {
            int width = Math.Min(texture.Width, device.PresentationParameters.BackBufferWidth);
            int height = Math.Min(texture.Height, device.PresentationParameters.BackBufferHeight);
            Rectangle rect = new Rectangle(0, 0, width, height);
            if (resolveBuffer.Length < width * height)
            {
                resolveBuffer = new Color[width * height];
            }
            device.GetBackBufferData(rect, resolveBuffer, 0, width * height);
            texture.SetData(0, rect, resolveBuffer, 0, width * height);
        }

        public static void Begin(this Effect effect)
        {
        }

        public static void End(this Effect effect)
        {
        }

        /// <summary>
        /// MonoGame sends parameter values when a pass is applied, so there is nothing to commit.
        /// </summary>
        public static void CommitChanges(this Effect effect)
        {
        }

        public static void Begin(this EffectPass pass)
        {
            pass.Apply();
        }

        public static void End(this EffectPass pass)
        {
        }

        extension(GraphicsDevice device)
        {
            public RenderState RenderState => renderState;
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public static class Xna31ColorExtensions
    {
        extension(Color)
        {
            public static Color TransparentBlack => new Color(0, 0, 0, 0);

            public static Color TransparentWhite => new Color(255, 255, 255, 0);
        }
    }
}
