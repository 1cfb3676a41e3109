/*
 * Manages DNA pickups that sink from just above a given point. Add places one at a fixed scale and
 * downward speed, Update moves each down with a sine sway and drops it once it passes
 * Config.ScreenHeight, and DnaEat reacts to a player touching one. On contact the pickup is moved
 * to y 820 and either DNA_EVOLVE or DNA_GET is raised, the latter carrying the fish the DNA came
 * from. Draw renders each pickup twice with additive blending, the second copy pulsing with the
 * glow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FishHunter
{
    public class DNA
    {
        Sprite texture;
        
        SRandom random;
        float timer;

        /// <summary>
        /// Stored by value in the list, so changes go through a local copy written back with
        /// list[i]; fish is the source sent with DNA_GET.
        /// </summary>
        public struct Dna
        {
            public Vector2 Position;
            public float Scale;
            public Vector2 Speed;
            public Fish fish;
        }

        List<Dna> list;
        Pulser glow;

        public DNA()
        {
            list = new List<Dna>();
            texture = new Sprite(Config.content, "DNA", null, Color.White);
            random = new SRandom();

            glow = new Pulser();
            glow.addColor(new Color(0, 0, 0));
            glow.addColor(new Color(255, 0, 0));
            glow.setSpeed(1);
            glow.start();
        }
        /// <summary>
        /// Add a dna slightly above position that belongs to a fish.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="size"></param>
        /// <param name="f"></param>        
        public void Add(Vector2 position, float size, Fish f)
        {
            Dna dna = new Dna();
            // Starts 25 units above the given point.
            dna.Position = position + new Vector2(0, -25);
            dna.Scale = 0.35F;
            dna.fish = f;
            // Positive y is down the screen, so pickups sink 35 units per unit of gt.
            dna.Speed = new Vector2(0, 35);
            list.Add(dna);
        }

        /// <summary>
        /// Checks dna eat from the player or the head
        /// </summary>
        public void DnaEat(Player p,bool evolve)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Dna d = list[i];
                // Same test as for bubbles: head or body within scale times texture width, which
                // is 0.35 of the width here.
                if (Vector2.Distance(p.headPosition, d.Position) < d.Scale * texture.Diffuse.Width ||
                    Vector2.Distance(p.Position, d.Position) < d.Scale * texture.Diffuse.Width)
                {
                    // Moved to y 820 rather than removed so the indexes stay valid; Update removes
                    // it once its y exceeds Config.ScreenHeight.
                    d.Position.Y = 820F;
                    list[i] = d;

                    //Send the dna event to all modules. The real evolves and only evolves are managed by the event.
                    if (evolve)
                    {
                        // DNA_EVOLVE carries only the player's data.
                        Dictionary<Events.PARAM_TYPE, object> dispatchlist = new Dictionary<Events.PARAM_TYPE, object>();
                        dispatchlist.Add(Events.PARAM_TYPE.POSITION, p.Position);
                        dispatchlist.Add(Events.PARAM_TYPE.SCALE, p.Size);
                        dispatchlist.Add(Events.PARAM_TYPE.FISH_WIDTH, p.playerFish.GetWidth);
                        dispatchlist.Add(Events.PARAM_TYPE.DIR, p.Dir);
                        dispatchlist.Add(Events.PARAM_TYPE.INDEX, p.PlyIndx);
                        Events.RaiseEvent(Event.EventType.DNA_EVOLVE, dispatchlist);
                    }
                    else
                    {
                        Dictionary<Events.PARAM_TYPE, object> dispatchlist = new Dictionary<Events.PARAM_TYPE, object>();
                        // Only DNA_GET tells handlers which fish the DNA came from.
                        dispatchlist.Add( Events.PARAM_TYPE.FISH, d.fish);
                        dispatchlist.Add(Events.PARAM_TYPE.POSITION, p.Position);
                        dispatchlist.Add(Events.PARAM_TYPE.SCALE, p.Size);
                        dispatchlist.Add(Events.PARAM_TYPE.FISH_WIDTH, p.playerFish.GetWidth);
                        dispatchlist.Add(Events.PARAM_TYPE.DIR, p.Dir);
                        dispatchlist.Add(Events.PARAM_TYPE.INDEX, p.PlyIndx);
                        Events.RaiseEvent(Event.EventType.DNA_GET, dispatchlist);
                    }
                    // The sound plays on each pickup, whichever event was raised.
                    GameObjectPool.Audio.PlaySound("dnaeat");
                }
            }
        }

        public void Update(float gt)
        {
            glow.Update(gt);
            for (int i = 0; i < list.Count; i++)
            {
                Dna d = list[i];
                // Sway is added per call, not scaled by gt, with a phase taken from height over
                // scale.
                d.Position +=
                    d.Speed * gt +
                    new Vector2((float)Math.Sin(d.Position.Y / d.Scale / 50), 0);
                list[i] = d;
                if (d.Position.Y > Config.ScreenHeight)
                {
                    // Removed past the bottom edge; i-- rechecks the element that moved into slot
                    // i.
                    list.RemoveAt(i);
                    i--;
                }
            }            
        }

        public void Draw(ShaderSpriteBatch batch)
        {
            Color c = Color.White;
            // The glow's red channel becomes the alpha of the second, pulsing copy.
            c.A = glow.pulserColor.R;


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
