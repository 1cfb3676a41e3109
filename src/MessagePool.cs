/*
 * Static registry for on-screen messages and info bars. Initialize must run after MessageFont is
 * assigned and before any other member, because it creates the lists and throws if the font is
 * missing. Update advances live items and removes inactive ones. Draw and DrawGlow render the
 * messages whose start delay has passed. The helper methods build preset rising labels for
 * experience, abilities and scores.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class MessagePool
    {

        private static SRandom random;
        private static List<Message> messages;
        private static List<InfoBar> infoBars;

        /// <summary>
        /// This scratch vector is shared by Draw and DrawGlow to hold each message's computed
        /// screen position.
        /// </summary>
        private static Vector2 position;

        public static SpriteFont MessageFont;
        public static void Initialize()
        {
            random      = new SRandom();
            messages    = new List<Message>();
            infoBars    = new List<InfoBar>();
            position    = Vector2.Zero;

            // The check comes after the lists are created, so a failed Initialize still leaves
            // usable empty lists.
            if(MessageFont == null)
            {
                throw new System.Exception("MessageFont is not loaded !");
            }
        }

        public static void Add(Message m)
        {
            messages.Add(m);
        }

        /// <summary>
        /// The info bar starts showing its message immediately and is also returned, so the caller
        /// can pause, resume or retext it later.
        /// </summary>
        public static InfoBar AddInfoBar(int Width,string message, Vector2 startpos, Vector2 endpos, float time, Color _fontcolor, bool _textAnim = true, float _delay = 0f, bool onlyText = false)
        {
            
            InfoBar info = new InfoBar(Width, onlyText);
            info.ShowMessage(message, startpos, endpos, time, _fontcolor,_textAnim,_delay);
            infoBars.Add(info);
            return info;
        }

        public static void Reset()
        {
            infoBars.Clear();
            messages.Clear();
        }

        public static void Update(float gt)
        {
            // Removing at i and stepping i back keeps the element after it from being skipped. A
            // message that turns inactive during its own Update is removed on the next call, so
            // Draw, which does not test Active, can still show it for one more frame.
            for (int i = 0; i < messages.Count; i++)
            {
                if (messages[i].Active == false)
                {
                    messages.RemoveAt(i);
                    i--;
                }
                else
                {
                    messages[i].Update(gt);
                }
            }

            for (int i = 0; i < infoBars.Count; i++)
            {
                if (infoBars[i].IsActive == false)
                {
                    infoBars.RemoveAt(i);
                    i--;
                }
                else
                {
                    infoBars[i].Update(gt);
                }
            }


            
        }
        /// <summary>
        /// This draws only the glowing messages, placed the same way as in Draw. Neither method
        /// begins or ends the batch, so the caller must wrap them.
        /// </summary>
        public static void DrawGlow(ShaderSpriteBatch batch, Vector2 offset)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                if (messages[i].StartDelay < 0 && messages[i].Glow)
                {
                    if (messages[i].Parent != null)
                    {
                        // A parented message follows its parent. With the parent at (100,200) and
                        // an offset of (0,-40), it draws at (100,160) before the camera offset is
                        // subtracted.
                        position = messages[i].Parent.Position + messages[i].Position;
                    }
                    else
                    {
                        position = messages[i].Position;
                    }
                    position -= offset;


                    batch.DrawString(messages[i].Font, position, messages[i].Text, messages[i].TextColor, messages[i].Scale,
                        ShaderSpriteBatch.Align.ALIGN_CENTER);
                }
            }
           
        }

        public static void Draw(ShaderSpriteBatch batch, Vector2 offset)
        {


            for (int i = 0; i < messages.Count; i++)
            {

                if (messages[i].StartDelay < 0)
                {
                    if (messages[i].Parent != null)
                    {
                        position = messages[i].Parent.Position + messages[i].Position;
                    }
                    else
                    {
                        position = messages[i].Position;
                    }
                    position -= offset;

                    
                    batch.DrawString(messages[i].Font, position, messages[i].Text, messages[i].TextColor,messages[i].Scale, 
                        ShaderSpriteBatch.Align.ALIGN_CENTER);
                }
            }

        }

        /// <summary>
        /// Info bars draw themselves and take no batch, so this can be called outside a begun
        /// batch.
        /// </summary>
        public static void DrawInfoBars()
        {
            for (int i = 0; i < infoBars.Count; i++)
            {
                infoBars[i].Draw();
            }
        }

  
        public static void PlayerExperience(GameObject ply, int exp)
        {
            Vector2 pos = ply.Position;
            // The label is spread sideways around the player and slightly downward, so repeated
            // gains do not sit exactly on top of each other.
            pos.X += (random.Next(50) - 25);
            pos.Y += (random.Next(20));

            // A lifetime of 0.6 at a vertical velocity of -150 lifts the label about 90 pixels
            // before it deactivates.
            Add(new Message(MessageFont, "+" + exp + " XP",
                        pos, null, 0.6f, 0, new Color(0,175,255), 0.8f
                        , true, new Vector2(0, -150)));
        }

        public static void Ability(Vector2 pos, string ability)
        {
            Add(new Message(MessageFont, ability, pos, null,
                        0.6f, 0, Color.LimeGreen, 1.0f, true,new Vector2(0,-150)));
        }
        public static void ShowScore(Vector2 pos, string score)
        {
            // The random start delay staggers several score labels. A lifetime of 1.0 at -150
            // lifts each label about 150 pixels.
            Add(new Message(MessageFont, score, pos, null, 1.0f, (float)random.NextDouble(), Color.Gold, 0.6f, true, new Vector2(0, -150)));
        }

    }

}
