/*
 * Holds one floating text label: its font, text, color, scale, position, optional parent object
 * and glow flag. The three constructors differ only in whether glow and velocity take their
 * defaults of false and zero. Update first counts down a start delay, then spends the lifetime
 * while moving the label by its velocity. It turns Active off when the lifetime runs out or the
 * parent becomes inactive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class Message
    {
        public string Text;
        /// <summary>
        /// When Parent is set, MessagePool draws this as an offset from the parent's position
        /// rather than as a screen position.
        /// </summary>
        public Vector2 Position;
        public bool    Active;
        public GameObject Parent;

        public float LifeTime;
        public float StartDelay;

        public Color TextColor;
        public SpriteFont Font;

        public float Scale;
        public Vector2 Velocity;
        public bool      Glow = false;

        public Message(SpriteFont font, string text, Vector2 pos, GameObject parent, float lifeTime, float startDelay, Color color,float scale)
        {
            Init(font, text, pos, parent, lifeTime, startDelay, color, scale,false,Vector2.Zero);
        }

        public Message(SpriteFont font, string text, Vector2 pos, GameObject parent, float lifeTime, float startDelay, Color color, float scale,bool glow)
        {
            Init(font, text, pos, parent, lifeTime, startDelay, color, scale, glow,Vector2.Zero);
        }

        public Message(SpriteFont font, string text, Vector2 pos, GameObject parent, float lifeTime, float startDelay, Color color, float scale, bool glow, Vector2 velocity)
        {
            Init(font, text, pos, parent, lifeTime, startDelay, color, scale, glow,velocity);
        }


        private void Init(SpriteFont font, string text, Vector2 pos, GameObject parent, float lifeTime, float startDelay, Color color, float scale, bool glow,Vector2 velocity)
        {
            Font = font;
            Text = text;
            Position = pos;
            Parent = parent;

            LifeTime = lifeTime;
            StartDelay = startDelay;
            TextColor = color;
            Active = true;
            Scale = scale;
            Velocity = velocity;
            this.Glow = glow;
        }


        /// <summary>
        /// gt is the elapsed time for the frame, in the same units as LifeTime and StartDelay.
        /// </summary>
        public void Update(float gt)
        {

            
            // A label tied to an object dies with it, even if its lifetime has not run out.
            if (Parent != null)
            {
                if (Parent.Active == false)
                {
                    Active = false;
                }
            }

            // This is checked before the countdown below, so a label whose lifetime drops below
            // zero in this call stays Active until the next call.
            if (LifeTime < 0)
            {
                Active = false;
            }

            if (StartDelay >= 0)
            {
                StartDelay -= gt;
            }
            // This is not an else: the call in which the delay drops below zero also starts the
            // lifetime and the movement. For example, StartDelay 0 with gt 0.016 becomes -0.016,
            // and the label moves in that same call.
            if (StartDelay < 0)
            {

                if (LifeTime >= 0)
                {
                    LifeTime -= gt;
                    Position += (Velocity * gt);
                }
                
            }
        }
    }
}
