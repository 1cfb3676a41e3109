/*
 * Provides the shared base for play states. Initialize builds the particle systems, the water and
 * warp effects and the fade shader. OnStart hooks particle handlers onto game events, and OnEnd
 * removes them again. Update advances fish, particles, effects and the water colour each frame.
 * The event handlers turn a fish's position, scale and width into bursts of stars, bubbles or DNA
 * particles. SpawnFish and SpawnFishAquarium add one fish, or one school, to the global fish pool
 * per successful call, with sizes chosen by RandomSize. Map, WaterColor and both resolve textures
 * are static, so every play state shares them and only the first Initialize creates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace FishHunter
{
    public class StatePlayCommon : StateSoundControl
    {
        /// <summary>
        /// Static and created lazily in Initialize, so every play state reuses one water map.
        /// </summary>
        protected static WaterMap Map = null;

        /// <summary>
        /// Public and static so other code can read the shared water tint; it is created once and
        /// ticked in Update.
        /// </summary>
        public static Pulser WaterColor = null;

        protected static FishSprites sprites;
        protected float SpawnTimer = 0f;
        protected SRandom random;

        protected BloodParticleSystem blood;
        protected BubbleParticleSystem bubbleParticle;
        protected BoneParticleSystem bones; 
        protected StarParticleSystem stars;
        protected DnaParticleSystem dnaParticles;
        /// <summary>
        /// View and projection used by every particle system; they are set in Initialize and pushed
        /// to each system before its update.
        /// </summary>
        protected Matrix viewParticles;
        protected Matrix projectionParticles;
        protected Controller b;
        protected Bubbles bubbles;
        protected DNA dna;

        protected int MaxFish;
        protected float minSize, maxSize;

        /// <summary>
        /// Screen-sized resolve targets, static so they are allocated once for the game rather than
        /// per state.
        /// </summary>
        protected static ResolveTexture2D backbuffer;
        protected static ResolveTexture2D warpMask;
        protected EffectWater effect;
        protected EffectWater warpEffect;
        protected Sprite warp;

        protected NavigationBar d;
        Effect faderEffect;
        bool HideMessages = false;
        protected int plantType;

        public StatePlayCommon()
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            // Built only once: later Initialize calls of any play state keep the running pulser
            // and its current phase.
            if (WaterColor == null)
            {
                WaterColor = new Pulser();
                WaterColor.addColor(new Color(208, 190, 88));
                WaterColor.addColor(new Color(208, 190, 88));
                WaterColor.addColor(Color.SeaShell);
                WaterColor.addColor(Color.SeaShell);
                WaterColor.setSpeed(120.0f); 
                WaterColor.start();
            }

            if ( Map == null )
            {
                Map = new WaterMap();
            }

            // Sprites is static, so each Initialize re-points it at the pool's shared sprite set.
            sprites = GameObjectPool.Sprites;

            random = new SRandom();

            // Particle systems are per instance and rebuilt on each Initialize, unlike the static
            // textures below.
            blood = new BloodParticleSystem(GameObjectPool.Game, Config.content);
            blood.Initialize();


            bubbleParticle = new BubbleParticleSystem(GameObjectPool.Game, Config.content);
            bubbleParticle.Initialize();

            stars = new StarParticleSystem(GameObjectPool.Game, Config.content);
            stars.Initialize();

            bones = new BoneParticleSystem(GameObjectPool.Game, Config.content);
            bones.Initialize();

            dnaParticles = new DnaParticleSystem(GameObjectPool.Game, Config.content);
            dnaParticles.Initialize();

            // The translation is zero, so the view is just a camera at z = 315 looking at the
            // origin with Y up; the projection uses a 45 degree field of view, a square aspect and
            // depth 1 to 10000.
            viewParticles = Matrix.CreateTranslation(0f, 0f, 0f) * Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, 315f), new Vector3(0f, 0f, 0f), Vector3.Up);
            projectionParticles = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1f, 1f, 10000f);

            dna = new DNA();

            bubbles = new Bubbles();

            if (backbuffer == null)
            {
                // The backbuffer and warpMask textures match the screen size and surface format so
                // ResolveBackBuffer can copy into them.
                backbuffer = new ResolveTexture2D(Config.device, Config.ScreenWidth, Config.ScreenHeight, 1, Config.surfaceFormat);
            }

            if (warpMask == null)
            {
                warpMask = new ResolveTexture2D(Config.device, Config.ScreenWidth, Config.ScreenHeight, 1, Config.surfaceFormat);
            }


            effect = new EffectWater(200.0f, 6.0f, 0.001f, 1.5f);

            warpEffect = new EffectWater(900.0f, 46.0f, 0.0005f, 1.0f);

            warp = new Sprite(Config.content, "warp", null, Color.White);

            faderEffect = Config.content.Load<Effect>("shaders/HDFadeMask");
        }

        public override void OnStart()
        {
            base.OnStart();

            // Reset on every start so messages from a previous session do not carry over.
            MessagePool.Reset();

            sprites.InitEvents();

            // Each handler registered here must have a matching ClearHandlers in OnEnd; otherwise
            // restarting the state would stack duplicate handlers. DNA_GET and DNA_EVOLVE both use
            // DnaGetParticlesEvent.
            Events.Add(new Event(Event.EventType.PLAYER_GROW_PARTICLES, new Event.EventCallParam(GrowEvent)));
            Events.Add(new Event(Event.EventType.FART, new Event.EventCallParam(FartEvent)));
            Events.Add(new Event(Event.EventType.MAX_SPEED, new Event.EventCallParam(SpeedBubblesEvent)));
            Events.Add(new Event(Event.EventType.TURN, new Event.EventCallParam(TurnBubblesEvent)));
            Events.Add(new Event(Event.EventType.PLAYER_SPAWN, new Event.EventCallParam(SpawnEvent)));
            Events.Add(new Event(Event.EventType.DNA_GET, new Event.EventCallParam(DnaGetParticlesEvent)));
            Events.Add(new Event(Event.EventType.DNA_EVOLVE, new Event.EventCallParam(DnaGetParticlesEvent)));
            Events.Add(new Event(Event.EventType.BUBBLE_GET, new Event.EventCallParam(BubbleGetParticlesEvent)));
            // Picks one of the plant variants for this session each time the state starts.
            plantType = random.Next(3);
        }

        public override void OnEnd()
        {
            base.OnEnd();

            // Clears every handler for these event types, including any registered by code outside
            // this class.
            Events.ClearHandlers( Event.EventType.PLAYER_GROW_PARTICLES );
            Events.ClearHandlers( Event.EventType.FART);            
            Events.ClearHandlers( Event.EventType.MAX_SPEED);
            Events.ClearHandlers( Event.EventType.TURN);
            Events.ClearHandlers( Event.EventType.PLAYER_SPAWN);
            Events.ClearHandlers( Event.EventType.DNA_GET);
            Events.ClearHandlers( Event.EventType.DNA_EVOLVE);
            Events.ClearHandlers( Event.EventType.BUBBLE_GET);

        }

        protected void GrowEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            // Only POSITION is checked; SCALE and FISH_WIDTH must also be present or the
            // dictionary lookup throws. FISH_WIDTH is stored boxed as a float, so it is unboxed as
            // float and then truncated to int.
            if (paramList != null && paramList.ContainsKey(Events.PARAM_TYPE.POSITION ) )
            {
                Vector2 pos = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                float scale = (float)(paramList[Events.PARAM_TYPE.SCALE]);
                int width = (int)(float)paramList[Events.PARAM_TYPE.FISH_WIDTH];

                for ( int i = 0; i < 1; i++)
                {
                    // The particle goes within the fish's width horizontally and 15 units
                    // vertically, scaled by the fish's scale: width 60 and scale 0.5 give x from
                    // -15 to 14.5 and y from -7.5 to 7. The result is then mapped into particle
                    // space.
                    Vector3 partPos = Utils.calcParticlePos(pos + new Vector2(random.Next(width) - width/2, random.Next(30) - 15)*scale);
                    stars.AddParticle( partPos, new Vector3(0f, (float)random.NextDouble()*0.2f, 0.0f));
                }
            }
        }

        protected void SpawnEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            if (paramList != null && paramList.ContainsKey(Events.PARAM_TYPE.POSITION))
            {
                Vector2 pos = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                float scale = (float)(paramList[Events.PARAM_TYPE.SCALE]);
                int width = (int)(float)paramList[Events.PARAM_TYPE.FISH_WIDTH];

                for (int i = 0; i < 1; i++)
                {
                    Vector3 partPos = Utils.calcParticlePos(pos + new Vector2(random.Next(width) - width/2, random.Next(30) - 15)*scale);
                    // Spawning emits one bubble per event at the same kind of spread, with a small
                    // upward drift.
                    bubbleParticle.AddParticle(partPos, new Vector3(0f, (float)random.NextDouble() * 0.2f, 0.0f));
                }
            }
        }

        protected void DnaGetParticlesEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            if (paramList != null && paramList.ContainsKey(Events.PARAM_TYPE.POSITION))
            {
                Vector2 pos = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                float scale = (float)(paramList[Events.PARAM_TYPE.SCALE]);
                int width = (int)(float)paramList[Events.PARAM_TYPE.FISH_WIDTH];

                for (int i = 0; i < 15; i++)
                {
                    // Emits 15 particles. The vertical spread is a third of the width rather than
                    // a fixed 30: width 60 gives y from -10 to 9 before scaling.
                    Vector3 partPos = Utils.calcParticlePos(pos + new Vector2(random.Next(width) - width / 2, random.Next(width / 3) - width / 6) * scale);
                    dnaParticles.AddParticle(partPos, new Vector3(0f, (float)random.NextDouble() * 0.2f, 0.0f));
                }
            }
        }

        protected void BubbleGetParticlesEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            if (paramList != null && paramList.ContainsKey(Events.PARAM_TYPE.POSITION))
            {
                Vector2 pos = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                float scale = (float)(paramList[Events.PARAM_TYPE.SCALE]);
                // Enlarges the spread by 30 percent compared with the DNA burst and emits 20
                // bubbles instead of 15.
                scale *= 1.3f;
                int width = (int)(float)paramList[Events.PARAM_TYPE.FISH_WIDTH];

                for (int i = 0; i < 20; i++)
                {
                    Vector3 partPos = Utils.calcParticlePos(pos + new Vector2(random.Next(width) - width / 2, random.Next(width / 3) - width / 6) * scale);
                    bubbleParticle.AddParticle(partPos, new Vector3(0f, (float)random.NextDouble() * 0.2f, 0.0f));
                }
            }
        }

        protected void FartEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            if (paramList != null && paramList.ContainsKey(Events.PARAM_TYPE.POSITION))
            {
                Vector2 pos = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                float scale = (float)(paramList[Events.PARAM_TYPE.SCALE]);
                int width = (int)(float)paramList[Events.PARAM_TYPE.FISH_WIDTH];
                // DIR is the fish's facing sign. It is multiplied into the horizontal velocity so
                // the 35 bubbles stream to one side at up to 35 units.
                int dir = (int)paramList[Events.PARAM_TYPE.DIR];

                for (int i = 0; i < 35; i++)
                {
                    // The x offset is never negative here, so the burst starts on one side of the
                    // fish and spans the first third of its width.
                    Vector3 partPos = Utils.calcParticlePos(pos + new Vector2(random.Next(width / 3), random.Next(30) - 15) * scale);
                    bubbleParticle.AddParticle(partPos, new Vector3((float)random.NextDouble() * 35f * dir, (float)random.NextDouble() * 0.2f, 0.0f));
                }
            }
        }

        protected void SpeedBubblesEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            if (paramList != null && paramList.ContainsKey(Events.PARAM_TYPE.POSITION))
            {
                Vector2 pos = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                float scale = (float)(paramList[Events.PARAM_TYPE.SCALE]);
                int width = (int)(float)paramList[Events.PARAM_TYPE.FISH_WIDTH];
                int dir = (int)paramList[Events.PARAM_TYPE.DIR];
                
                // Fires on every max-speed event but emits a bubble only when random.Next(6)
                // yields 1, which thins the trail to occasional bubbles behind the fish.
                if ( random.Next(6) == 1)
                {
                    Vector3 partPos = Utils.calcParticlePos(pos + new Vector2(0, random.Next(30) - 15) * scale);
                    bubbleParticle.AddParticle(partPos, new Vector3(0.1f*dir, (float)random.NextDouble() * 0.2f, 0.0f));
                }
            }
        }

        protected void TurnBubblesEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            if (paramList != null && paramList.ContainsKey(Events.PARAM_TYPE.POSITION))
            {
                Vector2 pos = (Vector2)paramList[Events.PARAM_TYPE.POSITION];
                float scale = (float)(paramList[Events.PARAM_TYPE.SCALE]);
                int width = (int)(float)paramList[Events.PARAM_TYPE.FISH_WIDTH];
                int dir = (int)paramList[Events.PARAM_TYPE.DIR];

                // Emits one bubble within 15 units of the fish on each axis, with a larger upward
                // speed than the other handlers.
                Vector3 partPos = Utils.calcParticlePos(pos + new Vector2(random.Next(30) - 15, random.Next(30) - 15) * scale);
                bubbleParticle.AddParticle(partPos, new Vector3(0, (float)random.NextDouble(), 0.0f));
            }
        }

        /// <summary>
        /// Does nothing unless the pool is below _maxFish and SpawnTimer is negative; this method
        /// does not change SpawnTimer. Otherwise it adds one fish, or one school, of a random
        /// species.
        /// </summary>
        public void SpawnFish( int _maxFish, Player p, float _minSize, float _maxSize, float sizeRatio = 0.8f, float predatorRatio = 0.4f )
        {
            if (GameObjectPool.fishPool.Count < _maxFish && SpawnTimer < 0)
            {
                float size = 0f;
                FishSprites.SpeciesType type = sprites.RandomSpecies();

                if (type == FishSprites.SpeciesType.ANGEL)
                {
                    // Angels ignore the caller's range and player size; their sizes use fixed
                    // bounds 0.7 to 1.2 around 0.95, split evenly.
                    size = RandomSize(0.7f, 1.2f, 0.95f, 0.5f);
                    GameObjectPool.fishPool.Add(sprites.SpawnFish(type, size, 1.0f));
                }
                else if (type != FishSprites.SpeciesType.SHARK)
                {
                    size = RandomSize(_minSize, _maxSize, p.Size, sizeRatio);

                    // Small killi, below size 0.35, form a school only when random.Next(10) yields
                    // 5.
                    if (type == FishSprites.SpeciesType.GulfKilli && size < 0.35f && random.Next(10)==5)
                    {
                        Fish mainFish = sprites.SpawnFish(type, size, 1.0f);
                        int nFish = random.Next(6) + 6;

                        for ( int i = 0; i < nFish; i++ )
                        {
                            // Cosine and sine take two separate random angles, so each axis lies
                            // in -1 to 1 independently rather than on a circle. The offset is then
                            // scaled by 35*(size/0.2): size 0.2 allows up to 35 units per axis and
                            // size 0.3 up to 52.5.
                            Vector2 pos = new Vector2((float)Math.Cos(random.NextDouble()*2.0f*Math.PI), (float)Math.Sin(random.NextDouble()*2.0f*Math.PI));
                            pos *= 35f * (size / 0.2f);
                            Fish f = sprites.SpawnFish(type, size, 1.0f);
                            // Followers copy the leader's layer, motion and looks, so the school
                            // moves and appears as one group.
                            f.Layer = 0;
                            f.Position = mainFish.Position + pos;
                            f.Speed = mainFish.Speed;
                            f.SetTurn(mainFish.Turn);
                            f.Body = mainFish.Body;
                            f.Head = mainFish.Head;
                            f.Tail = mainFish.Tail;
                            f.ColorIndex = mainFish.ColorIndex;
                            f.FeaturesIndex = mainFish.FeaturesIndex;
                            f.BodyColor = mainFish.BodyColor;
                            GameObjectPool.fishPool.Add(f);
                        }

                        // The leader is added to the pool after its followers.
                        mainFish.Layer = 0;
                        GameObjectPool.fishPool.Add(mainFish);
                    }
                    else
                    {
                        Fish f = sprites.SpawnFish(type, size, 1.0f);

                        // A fish becomes a predator only if it is larger than the player, the
                        // player is at least level 3 and a predatorRatio draw passes. Sharks below
                        // need level 8.
                        if (f.GetRealSize > p.GetRealSize && p.GetLevel >= 3 && random.NextDouble() < predatorRatio)
                        {
                            f.MakePredator(p);
                        }

                        GameObjectPool.fishPool.Add(f);
                    }
                }
                else if (type == FishSprites.SpeciesType.SHARK)
                {
                    size = RandomSize(_minSize, _maxSize, p.Size, sizeRatio);

                    Fish f = sprites.SpawnFish(type, size, 1.0f);

                    if (f.GetRealSize > p.GetRealSize && p.GetLevel >= 8 && random.NextDouble() < predatorRatio)
                    {
                        f.MakePredator(p);
                    }

                    GameObjectPool.fishPool.Add(f);
                }
            }
        }

        /// <summary>
        /// Works like SpawnFish, but the reference size is given directly as pSize and no fish is
        /// ever made a predator, so it needs no Player.
        /// </summary>
        public void SpawnFishAquarium( int _maxFish, float pSize, float _minSize, float _maxSize, float sizeRatio, float predatorRatio )
        {
            if (GameObjectPool.fishPool.Count < _maxFish && SpawnTimer < 0)
            {
                float size = 0f;
                FishSprites.SpeciesType type = sprites.RandomSpecies();

                if (type == FishSprites.SpeciesType.ANGEL)
                {
                    size = RandomSize(0.7f, 1.2f, 0.95f, 0.5f);
                    GameObjectPool.fishPool.Add(sprites.SpawnFish(type, size, 1.0f));
                }
                else if (type != FishSprites.SpeciesType.SHARK)
                {
                    size = RandomSize(_minSize, _maxSize, pSize, sizeRatio);

                    if (type == FishSprites.SpeciesType.GulfKilli && size < 0.35f && random.Next(10) == 5)
                    {
                        Fish mainFish = sprites.SpawnFish(type, size, 1.0f);
                        int nFish = random.Next(6) + 6;

                        for (int i = 0; i < nFish; i++)
                        {
                            Vector2 pos = new Vector2((float)Math.Cos(random.NextDouble() * 2.0f * Math.PI), (float)Math.Sin(random.NextDouble() * 2.0f * Math.PI));
                            pos *= 35f * (size / 0.2f);
                            Fish f = sprites.SpawnFish(type, size, 1.0f);
                            f.Layer = 0;
                            f.Position = mainFish.Position + pos;
                            f.Speed = mainFish.Speed;
                            f.SetTurn(mainFish.Turn);
                            f.Body = mainFish.Body;
                            f.Head = mainFish.Head;
                            f.Tail = mainFish.Tail;
                            f.ColorIndex = mainFish.ColorIndex;
                            f.FeaturesIndex = mainFish.FeaturesIndex;
                            f.BodyColor = mainFish.BodyColor;
                            GameObjectPool.fishPool.Add(f);
                        }

                        mainFish.Layer = 0;
                        GameObjectPool.fishPool.Add(mainFish);
                    }
                    else
                    {
                        Fish f = sprites.SpawnFish(type, size, 1.0f);

                        GameObjectPool.fishPool.Add(f);
                    }
                }
                else if (type == FishSprites.SpeciesType.SHARK)
                {
                    size = RandomSize(_minSize, _maxSize, pSize, sizeRatio);

                    Fish f = sprites.SpawnFish(type, size, 1.0f);

                    GameObjectPool.fishPool.Add(f);
                }
            }
        }

        protected void DisableMessages()
        {
            HideMessages = true;
        }

        protected void EnableMessages()
        {
            HideMessages = false;
        }

        /// <summary>
        /// Builds a feedback trail in warpMask. The device is cleared first, then last frame's mask
        /// is drawn through the fade shader with blending off, then a warp sprite is added per
        /// live, active player. Finally the result is resolved back into warpMask for the next
        /// frame. Because this clears and resolves the back buffer, it must run before the scene
        /// itself is drawn.
        /// </summary>
        protected void MakeWarp(ShaderSpriteBatch batch, Player[] player)
        {
            Config.device.Clear(Color.TransparentWhite);

            batch.Begin(SpriteBlendMode.None, faderEffect);

            batch.Draw(warpMask, Vector2.Zero, new Color(255, 255, 255, 255));

            batch.End(faderEffect);

            batch.Begin( SpriteBlendMode.Additive );

            for (int i = 0; i < player.Length; i++)
            {

                if (player[i] != null && !player[i].isDeath && player[i].Active)
                {
                    // Alpha grows with speed and is clamped into a byte: SpeedFactor 1.5 gives 192
                    // and 2.5 gives 320, clamped to 255.
                    byte alpha = (byte)MathHelper.Clamp(128 * player[i].SpeedFactor, 0, 255);
                    // The sprite is scaled by size times speed and mirrored when the player faces
                    // left (Dir of -1).
                    batch.Draw(warp.Diffuse, player[i].Position, warp.Rect, new Color((byte)255, (byte)255, (byte)255, alpha), 0f, warp.Origin, player[i].Size * player[i].SpeedFactor, player[i].Dir == -1 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                }
            }

            batch.End();

            Config.device.ResolveBackBuffer(warpMask);
        }

        /// <summary>
        /// With probability sizeRatio the size lies between _minSize and refSize, otherwise between
        /// refSize and _maxSize. With min 0.2, ref 0.5, max 1.0 and ratio 0.8, a draw of 0.5 in the
        /// lower branch gives 0.35, and in the upper branch 0.75.
        /// </summary>
        protected float RandomSize(float _minSize, float _maxSize, float refSize, float sizeRatio)
        {
            float size = 0f;
            
            if ( random.NextDouble() < sizeRatio )
            {
                size = (float)random.NextDouble() * (refSize - _minSize) + _minSize;
            }
            else
            {
                size = (float)random.NextDouble() * (_maxSize - refSize) + refSize;
            }

            return size;
        }

        /// <summary>
        /// Counts the other living players that this player outranks: a lower level, or at an equal
        /// level a type this player can eat.
        /// </summary>
        public void AssignSizeMarkers( Player p, Player[] _plys )
        {
            int nSmallerFish = 0;

            for ( int i = 0; i < _plys.Length; i++ )
            {
                // Null, inactive and dead players are skipped, and so is p itself, matched by
                // player index.
                if (_plys[i] != null 
                    && _plys[i].Active 
                    && !_plys[i].isDeath 
                    && p.PlyIndx != _plys[i].PlyIndx )
                {
                    if ( _plys[i].GetLevel < p.GetLevel )
                    {
                        nSmallerFish++;
                    }
                    else if ( _plys[i].GetLevel == p.GetLevel && CanIEatYou(_plys[i].playerFish, p.playerFish ) )
                    {
                        nSmallerFish++;
                    }
                }
            }

            // The final count is handed to the player, for example 2 when two rivals are smaller.
            p.AssignSizeMarker(nSmallerFish);
        }

        /// <summary>
        /// Returns the largest real size among live, active players, or 0 when none qualify.
        /// </summary>
        public float GetMaxPlayerSize( Player [] _plys )
        {
            float size = 0f;

            for ( int i = 0; i < _plys.Length; i++ )
            {
                if (_plys[i] != null && _plys[i].Active && !_plys[i].isDeath && _plys[i].GetRealSize > size)
                {
                    size = _plys[i].GetRealSize;
                }
            }

            return size;
        }

        public bool CanIEatYou( Fish you, Fish me )
        {
            // A fish can eat another only when the other's type value is strictly lower; equal
            // types cannot eat each other.
            if ( you.type < me.type )
            {
                return true;
            }

            return false;
        }

        public override void Update(float gt)
        {
            base.Update(gt);

            effect.Update(gt);
            warpEffect.Update(gt);

            // Each fish is updated first, so one that turns inactive during its own update is
            // removed in the same frame. The i-- keeps the loop from skipping the element that
            // shifts into slot i.
            for (int i = 0; i < GameObjectPool.fishPool.Count; i++)
            {
                GameObjectPool.fishPool[i].Update(gt);

                if (!GameObjectPool.fishPool[i].Active)
                {
                    GameObjectPool.fishPool.RemoveAt(i);
                    i--;
                }
            }

            sprites.Update(gt);

            bubbles.Update(gt);

            dna.Update(gt);
            
            MessagePool.Update(gt);

            Map.Update(gt);


            // The camera is set on each particle system before its update, so all five share the
            // view built in Initialize.
            blood.SetCamera(viewParticles, projectionParticles);
            blood.Update(gt);

            bubbleParticle.SetCamera(viewParticles, projectionParticles);
            bubbleParticle.Update(gt);

            stars.SetCamera(viewParticles, projectionParticles);
            stars.Update(gt);

            bones.SetCamera(viewParticles, projectionParticles);
            bones.Update(gt);

            dnaParticles.SetCamera(viewParticles, projectionParticles);
            dnaParticles.Update(gt);

            WaterColor.Update(gt);
        }

        public override void Draw() { }
    }
}
