/*
 * Spawns, moves, collects and draws the bubbles that rise through the water. Update moves each
 * bubble up by its speed plus a sideways sine sway, drops it once it passes above y -64, and on a
 * countdown adds a free bubble at a random x. BubbleEat gives air to a player touching a free
 * bubble, parks that bubble above the screen so the next Update drops it, and raises BUBBLE_GET.
 * Bubbles made by the PLAYER_GROW handler are flagged as the player's, and BubbleEat skips them,
 * so they only rise and draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FishHunter
{
    public class Bubbles
    {
        Sprite texture;
        SRandom random;
        /// <summary>
        /// Countdown in gt units to the next free bubble; it starts at zero, so the first Update
        /// with a positive gt spawns one at once.
        /// </summary>
        float timer;

        /// <summary>
        /// Value type: the list stores copies, so every change reads list[i], edits the local and
        /// writes it back.
        /// </summary>
        public struct Bubble
        {
            public Vector2 Position;
            public float Scale;
            public Vector2 Speed;
            public bool PlayerBubble;
        }

        List<Bubble> list;
        Pulser glow;

        public Bubbles()
        {
            list = new List<Bubble>();
            texture = new Sprite(Config.content, "bubble", null, Color.White);
            random = new SRandom();

            Events.Add(new Event(Event.EventType.PLAYER_GROW, GrowBubbles));
            glow = new Pulser();
            glow.addColor(new Color(0, 0, 0));
            glow.addColor(new Color(255, 0, 0));
            glow.setSpeed(1);
            glow.start();
        }

        /// <summary>
        /// Add a bubble in a random position, of random size, free bubble.
        /// </summary>        
        public void AddBubble()
        {
            AddBubble(new Vector2(random.Next(Config.ScreenWidth), 784F), 0, false);
        }

        /// <summary>
        /// Add a bubble in position, of size scale. If playerBubble is true, it's assigned to a player
        /// </summary>
        /// <param name="position"></param>
        /// <param name="size"></param>
        /// <param name="playerBubble"></param>        
        public void AddBubble(Vector2 position, float size, bool playerBubble)
        {
            Bubble bubb = new Bubble();
            bubb.Position = position;
            // Zero is the marker for a random scale from random.NextDouble; any other size is used
            // as given.
            if (size == 0)
                bubb.Scale = (float)random.NextDouble();
            else
                bubb.Scale = size;            
            // Bigger bubbles rise faster: scale 0.5 gives a speed of -300 and scale 0.1 gives
            // -220, negative being up the screen.
            bubb.Speed = new Vector2(0, (-200-200*bubb.Scale));
            bubb.PlayerBubble = playerBubble;
            list.Add(bubb);
        }

        private void GrowBubbles(Dictionary<Events.PARAM_TYPE, object> paramList)
        {
            Vector2 position = Vector2.Zero;
            for (int i = 0; i < 15; i++)
            {
                // Re-read on every pass so the offsets scatter around the event position instead
                // of adding up; a missing POSITION key throws KeyNotFoundException.
                position = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                position.X += random.Next(40) - 20;
                position.Y += random.Next(20)-10;
                // Fifteen small bubbles of scale 0.1, flagged as the player's so BubbleEat ignores
                // them.
                AddBubble(position, .1F, true);
            }


        }

        /// <summary>
        /// Checks bubble eat from the player or the head
        /// </summary>
        public void BubbleEat(Player p)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Bubble b = list[i];
                if (!b.PlayerBubble)
                {
                    // Hit when head or body is closer than scale times the texture width; a width
                    // of 64 at scale 0.5 gives a radius of 32.
                    if (Vector2.Distance(p.headPosition, b.Position) < b.Scale * texture.Diffuse.Width ||
                        Vector2.Distance(p.Position, b.Position) < b.Scale * texture.Diffuse.Width)
                    {
                        p.AddAir(b.Scale * .95F);
                        // Moved past the -64 cutoff instead of removed, so loop indexes stay
                        // valid; Update then moves it further up and removes it.
                        b.Position.Y = -100;
                        list[i] = b;

                        //Notification
                        Dictionary<Events.PARAM_TYPE, object> dispatchlist = new Dictionary<Events.PARAM_TYPE, object>();                        
                        dispatchlist.Add(Events.PARAM_TYPE.POSITION, p.Position);
                        dispatchlist.Add(Events.PARAM_TYPE.SCALE, p.Size);
                        dispatchlist.Add(Events.PARAM_TYPE.FISH_WIDTH, p.playerFish.GetWidth);
                        dispatchlist.Add(Events.PARAM_TYPE.DIR, p.Dir);
                        dispatchlist.Add(Events.PARAM_TYPE.INDEX, p.PlyIndx);
                        Events.RaiseEvent(Event.EventType.BUBBLE_GET, dispatchlist);
                        GameObjectPool.Audio.PlaySound("bubbleeat", 0.5F);
                        
                    }
                }
            }
        }

        public void Update(float gt)
        {
            glow.Update(gt);
            for (int i = 0; i < list.Count; i++)
            {
                Bubble b = list[i];
                // The sway is added per call, not scaled by gt, and its phase is height divided by
                // scale, so each size sways at its own rate.
                b.Position +=
                    b.Speed * gt +
                    new Vector2((float)Math.Sin(b.Position.Y / b.Scale / 50), 0);
                list[i] = b;
                if (b.Position.Y < - 64)
                {
                    // i-- makes the next pass check the bubble that shifted into this slot.
                    list.RemoveAt(i);
                    i--;
                }
            }
            timer -= gt;
            if (timer < 0)
            {
                timer = (float)random.NextDouble();
                AddBubble();
            }

        }

        public void Draw(ShaderSpriteBatch batch)
        {
            Color c = Color.White;
            c.A = glow.pulserColor.R;


            // Additive pass: a plain white copy plus a copy whose alpha follows the pulser's red
            // channel, so bubbles brighten and dim together.
            batch.Begin(SpriteBlendMode.Additive);
            for (int i = 0; i < list.Count; i++)
            {
                batch.Draw(texture.Diffuse,
                    list[i].Position,
                    texture.Rect,
                    Color.White,
                    0F,
                    texture.Origin,
                    list[i].Scale,
                    SpriteEffects.None,
                    0);

                batch.Draw(texture.Diffuse,
                    list[i].Position,
                    texture.Rect,
                    c,
                    0F,
                    texture.Origin,
                    list[i].Scale,
                    SpriteEffects.None,
                    0);
            }
            batch.End();
        }
    }
}
