/*
 * Models one swimming fish and the random source it draws from. The five-argument constructor
 * places a fish at a random height on the left or right screen edge facing inward, picks its
 * colour and speed, and normalises Scale so the species sprite maps to 55 pixels. Each Update
 * moves the fish sideways, drives a tail Pulser, advances a turn begun by TurnFish, and clears
 * Active once the fish has fully left the screen ahead of it. MakePredator switches a fish to
 * chasing a player and raising MAX_SPEED events. SRandom serves values from a static table of 5000
 * doubles shared by all instances.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace FishHunter
{
    public class Fish : GameObject
    {
        /// <summary>
        /// Shared by every fish; the five-argument constructor creates it the first time it runs.
        /// </summary>
        private static SRandom random = null;
        /// <summary>
        /// Palette the five-argument constructor picks BodyColor from at random.
        /// </summary>
        public static Color[] colors = new Color[] {
            Color.White, Color.Orange, Color.Gold, Color.Red, Color.Green,
            Color.Lime, Color.LimeGreen, Color.LightYellow, Color.Yellow, Color.Violet,
            Color.Wheat, Color.Cyan, Color.Crimson, Color.Goldenrod, Color.DarkGreen,
            Color.DarkCyan, Color.DarkOliveGreen, Color.DarkRed, Color.DarkTurquoise, Color.Turquoise
        };
        public FishSprites.SpeciesType type;
        public int Head;
        public int Body;
        public int Tail;
        public float Scale;
        public float BodyLength;
        public Color BodyColor;
        public int ColorIndex;
        public int FeaturesIndex;

        public float Speed;
        int MaxSpeed;

        float FishHeight;
        float FishWidth;
        /// <summary>
        /// Heading factor in -1..1: its sign is the travel direction (negative moves left) and its
        /// size scales horizontal speed, so a fish slows through a turn.
        /// </summary>
        float turnDir;
        float _turn;
        /// <summary>
        /// Turn rate in heading units per second, clamped to 0..4 in Update; at 0 a turn started by
        /// TurnFish never completes.
        /// </summary>
        public float TurnAgility;

        public bool Active;
        public bool isTurning;

        public int Layer;
        public float LayerMod;

        bool predator;
        Player target;
        public float PredatorDelay;

        Pulser tailMove;

        #region Collision

        public Rectangle CollRect;
        /// <summary>
        /// Species sprite size; Scale, SetScale and GetRealSize convert through the factor
        /// 55/sizeInPixels.
        /// </summary>
        int sizeInPixels;

        #endregion

        #region Constructors

        public Fish(FishSprites.SpeciesType _type, FishSprites.Species s, int fishIndex, float scale,
            float bodyLength, int color, int spot, Color c)
        {
            type = _type;
            Scale = scale;
            isTurning = false;
            turnDir = -1.0f;
            Speed = 0;
            TurnAgility = 0;
            BodyLength = bodyLength;
            BodyColor = c;
            ColorIndex = color;
            FeaturesIndex = spot;

            Head = fishIndex;
            Body = fishIndex;
            Tail = fishIndex;

            Active = true;
            FishWidth = (s.HeadSize * scale) + (s.BodySize * BodyLength * scale) + (s.TailSize * scale);
            FishHeight = s.Height * scale;

            Layer = 0;
            LayerMod = (float)random.NextDouble();
            tailMove = new Pulser();
            tailMove.addColor(new Color(150, 0, 0));
            tailMove.addColor(new Color(255, 0, 0));
            tailMove.setSpeed(75.0f / (Math.Abs(Speed)) * scale);
            tailMove.start();
        }

        public Fish(FishSprites.SpeciesType _type, FishSprites.Species s, int fishIndex, float scale, float bodyLength)
        {
            if (random == null)
                random = new SRandom();

            type = _type;
            Scale = scale;
            // The result is discarded; the call only advances the shared table index by one.
            random.Next(100);

            Layer = 0;
            LayerMod = (float)random.NextDouble();
            Scale = Scale / (Layer + 1);
            // Half the time the fish enters at the right edge heading left, otherwise at the left
            // edge heading right; with Layer 0 the Y range is 75..644.
            if (random.Next(2) == 0)
            {
                Position = new Vector2(Config.ScreenWidth, random.Next((570 - Layer * 90)) + 75 + Layer * 45);
                isTurning = false;
                turnDir = -1.0f;
            }
            else
            {
                Position = new Vector2(0, random.Next((570 - Layer * 90)) + 75 + Layer * 45);
                isTurning = false;
                turnDir = 1.0f;
            }
            BodyLength = bodyLength;
            BodyColor = colors[random.Next(colors.Length)];

            if(type != FishSprites.SpeciesType.SHARK)
            {
                ColorIndex = fishIndex;
                FeaturesIndex = fishIndex;

                Head = fishIndex;
                Body = fishIndex;
                Tail = fishIndex;
            }
            else
            {
                if (fishIndex > 0)
                    BodyColor = Color.WhiteSmoke;
                ColorIndex = fishIndex;
                FeaturesIndex = fishIndex;

                Head = fishIndex;
                Body = fishIndex;
                Tail = fishIndex;
            }

            FishSprites.SpeciesParams p = s.param[fishIndex];

            // Normalises the drawn size: a species whose sprite is 110 pixels, given scale 1, gets
            // Scale 0.5 and so draws at 55 pixels.
            float ratio = 55.0f / p.SizeInPixels;
            sizeInPixels = p.SizeInPixels;
            Scale = (scale) * ratio;

            Active = true;
            FishWidth = (s.HeadSize * scale) + (s.BodySize * BodyLength * scale) + (s.TailSize * scale);
            FishHeight = s.Height * scale;

            // Next returns 0..SpeedRange-1, so with Speed 40 and SpeedRange 20 the fish gets
            // 40..59 while MaxSpeed is 60.
            Speed = p.Speed + random.Next(p.SpeedRange);
            MaxSpeed = p.SpeedRange + p.Speed;
            tailMove = new Pulser();
            tailMove.addColor(new Color(150, 0, 0));
            tailMove.addColor(new Color(255, 0, 0));
            tailMove.setSpeed(75.0f/(Math.Abs(Speed))*scale);
            tailMove.start();
        }
        #endregion

        #region Get/Set

        public Vector2 GetPos { get { return Position; } }
        /// <summary>
        /// 1 while heading left or at zero, -1 while heading right.
        /// </summary>
        public int Dir { get { return (turnDir > 0) ? -1 : 1; } }
        public float Turn { get { return turnDir; } }
        public float GetWidth { get { return FishWidth; } }
        public float GetHeight { get { return FishHeight; } }
        public void SetTurn(float dir) { turnDir = dir; }
        public void SetScale(float v) { Scale = v * (55.0f / sizeInPixels); }
        /// <summary>
        /// Inverts SetScale: after SetScale(v) this returns v.
        /// </summary>
        public float GetRealSize { get { return sizeInPixels * Scale / 55.0f; } }
        #endregion

        /// <summary>
        /// Calls during a running turn are ignored. Only a heading of exactly 1 starts a leftward
        /// turn; any other value, including -1, turns toward +1.
        /// </summary>
        public void TurnFish()
        {
            if (!isTurning)
            {
                isTurning = true;
                if (turnDir == 1)
                {
                    _turn = -1f;
                }
                else
                {
                    _turn = +1;
                }
            }
        }

        public float GetTailMove()
        {
            // Red channel of the tail pulser's current colour, scaled to 0..1; the constructors
            // add colours with red 150 and 255.
            return tailMove.pulserColorV3.X/255.0f;
        }

        /// <summary>
        /// Moves the fish to the target's height at full speed in layer 0; the chase in Update
        /// starts once the 1.5 second delay runs out.
        /// </summary>
        public void MakePredator(Player _target)
        {
            target = _target;
            predator = true;
            Speed = MaxSpeed;
            PredatorDelay = 1.5f;
            Position.Y = _target.Position.Y;
            Layer = 0;
            
            GameObjectPool.Audio.PlaySound("incoming");
        }

        public void Update(float gt)
        {
            // Counts down on every call, predator or not.
            PredatorDelay-=gt;

            // While a predator waits out its delay neither branch moves it. Once chasing, it
            // closes in vertically at 0.55 of Speed and moves horizontally at 4 times Speed,
            // against 1.3 for a normal fish.
            if (predator && target!=null && PredatorDelay < 0)
            {
                float tdir = 1;
                if ((target.Position.Y - Position.Y) < 0)
                    tdir = -1;

                Position.Y += Speed * gt * 0.55f * tdir;
                Position.X += Speed * gt * turnDir*4.0f;
                Dictionary<Events.PARAM_TYPE, Object> d = new Dictionary<Events.PARAM_TYPE, object>();
                d.Add(Events.PARAM_TYPE.POSITION, Position);
                d.Add (Events.PARAM_TYPE.SCALE, Scale);
                d.Add(Events.PARAM_TYPE.FISH_WIDTH, GetWidth);
                d.Add(Events.PARAM_TYPE.DIR,Dir);
                Events.RaiseEvent(Event.EventType.MAX_SPEED, d);

            }
            else
                if (!predator)
                    Position.X += Speed * gt * turnDir*1.3f;


            // && binds tighter than ||, so the fish is deactivated only past the edge it is
            // heading for; heading left with width 80, that is once X drops below -80.
            if (turnDir < 0 && Position.X + GetWidth < 0 ||
                turnDir > 0 && Position.X - GetWidth > Config.ScreenWidth)
                Active = false;

            tailMove.Update(gt);
            // The pulser speed is recomputed each frame from the current Speed and Scale, falling
            // as Speed rises.
            tailMove.setSpeed(100.0f / (Math.Abs(Speed)) * Scale);
            
            if (Active && isTurning)
            {
                turnDir += _turn * gt * MathHelper.Clamp(TurnAgility, 0f, 4f);
                
                // Headings inside -0.1..0.1 jump to 0.1 in the turn direction. With agility 2, a
                // turn from -1 takes about 0.45 s to reach -0.1, jumps to 0.1, then about 0.45 s
                // more to reach 1.
                if (turnDir > 0 && turnDir < 0.1f)
                    turnDir = 0.1f * _turn;

                if (turnDir > -0.1f && turnDir < 0)
                    turnDir = 0.1f * _turn;

                // Reaching either end clamps the heading to exactly 1 or -1 and ends the turn.
                if (turnDir > 1)
                {
                    turnDir = 1;
                    isTurning = false;
                }

                if (turnDir < -1)
                {
                    turnDir = -1;
                    isTurning = false;
                }
            }
        }
    }

    public class SRandom
    {
        int doubleIndex;
        /// <summary>
        /// Filled once by the first SRandom created and shared by all later ones.
        /// </summary>
        static double[] doubleList;

        public SRandom()
        {
            Random rnd = new Random();
            if (doubleList == null)
            {
                doubleList = new double[5000];
                for (int i = 0; i < 5000; i++)
                    doubleList[i] = rnd.NextDouble();
            }
            // Each instance starts at its own random offset in the shared table.
            doubleIndex = rnd.Next(5000);
            rnd = null;
        }

        public double NextDouble()
        {
            double r = doubleList[doubleIndex];
            doubleIndex++;
            // Wraps so the sequence repeats every 5000 draws.
            if (doubleIndex >= doubleList.Length)
                doubleIndex = 0;
            return r;
        }

        public int Next(int i)
        {
            // NextDouble is in [0,1), so the result is 0..i-1; Next(2) yields 0 or 1.
            return (int)(i * NextDouble());
        }
    }
}
