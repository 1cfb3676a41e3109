using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    /// <summary>
    /// A texture with an optional glow texture, its full source rectangles, a centred origin and a
    /// tint. SpriteColor is a field so callers can change one channel in place.
    /// </summary>
    public class Sprite
    {
        public Texture2D Diffuse;
        public Texture2D Glow;
        public Rectangle Rect;
        public Rectangle GlowRect;
        public Vector2 Origin;
        public Color SpriteColor;

        /// <summary>
        /// glowName may be null, which leaves Glow null and GlowRect empty.
        /// </summary>
        public Sprite(ContentManager content, string name, string glowName, Color color)
        {
            Diffuse = content.Load<Texture2D>(name);
            Rect = new Rectangle(0, 0, Diffuse.Width, Diffuse.Height);

            if (glowName != null)
            {
                Glow = content.Load<Texture2D>(glowName);
                GlowRect = new Rectangle(0, 0, Glow.Width, Glow.Height);
            }

            Origin = new Vector2(Diffuse.Width / 2.0f, Diffuse.Height / 2.0f);
            SpriteColor = color;
        }
    }
}
