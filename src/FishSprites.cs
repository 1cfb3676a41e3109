/*
 * Holds the sprite layout of every fish species and variant, tracks DNA and unlock progress, tests
 * fish against each other at pixel level, and draws fish in several shader passes. The constructor
 * loads the textures and shaders, cuts the shape texture into head, body and tail cells per
 * variant, and copies the collision texture into a color array. Update refills the spatial
 * clusters from the CollRect each layer-0 fish got at its last draw. checkCollision then narrows
 * candidates by cluster, by rectangle overlap and finally by opaque pixels. DNA pickups arrive
 * through the handler that InitEvents registers, and Save and Load persist progress as six binary
 * records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace FishHunter
{
    public class FishSprites
    {
        /// <summary>
        /// Static guard set at the end of the constructor, so a second construction in the same
        /// process throws; the shown code never clears it.
        /// </summary>
        private static bool instance = false;

        /// <summary>
        /// Values are the keys of the species dictionary and are written as ints by Save, so
        /// renumbering members changes which species Load maps a stored record to. GulfKilli is an
        /// alias with the same value as NORMAL.
        /// </summary>
        public enum SpeciesType
        {
            NORMAL = 0,     //0.
            NORMAL2,        //1.
            PIRANHIA,       //2.
            ANGEL,          //3.
            SHARK,          //4.
            HERO,            //5.
            GulfKilli = NORMAL,
        };
        /// <summary>
        /// Tuning and progress for one variant of a species. CreateSpecies makes one per variant,
        /// DNAGetEvent fills DnaCollected up to DnaAmount and clears Locked when full, and Save and
        /// Load persist only DnaCollected and Locked.
        /// </summary>
        public class SpeciesParams
        {
            public int DnaCollected;
            public int DnaAmount;
            public int Accel;
            public float Agility;
            public float FatFactor;
            public int Speed;
            public int SpeedRange;
            public bool Locked;
            public int SizeInPixels;
        };
        /// <summary>
        /// heads, bodies, tails, param, eaten and collUVRect are parallel lists with one entry per
        /// variant, all filled in the same CreateSpecies loop, so a fish's Head, Body or Tail index
        /// must be below their common count. Locked gates the whole species and is separate from
        /// each variant's own Locked.
        /// </summary>
        public class Species
        {
            public SpeciesType type;
            /// <summary>
            /// Width of one variant cell in the shape texture, head plus body plus tail; variant
            /// i's cell starts at x = i * Width.
            /// </summary>
            public int Width;
            public int Height;
            public int HeadSize;
            public int BodySize;
            public int TailSize;
            public List<Body> heads;
            public List<Body> bodies;
            public List<Body> tails;
            public List<SpeciesParams> param;
            /// <summary>
            /// Per-variant counter raised only by FishEaten; Save does not store it.
            /// </summary>
            public List<int> eaten;
            /// <summary>
            /// Source rectangles in the collision map, one per variant, each being the variant's
            /// full cell with every coordinate halved.
            /// </summary>
            public List<Rectangle> collUVRect;
            public bool Locked;
            public Species()
            {
                heads = new List<Body>();
                bodies = new List<Body>();
                tails = new List<Body>();
                param = new List<SpeciesParams>();
                eaten = new List<int>();
                collUVRect = new List<Rectangle>();
            }
        };
        /// <summary>
        /// Source rectangle of one part in the shape texture in pixels, plus its top-left corner in
        /// 0..1 texture coordinates, which the shader receives as UVShape, UVColor or UVSpot.
        /// </summary>
        public struct Body
        {
            public Rectangle Rect;
            public Vector2 UV;
        };
        /// <summary>
        /// The color, spot, glow and eye maps are sampled with the same rectangles or UVs as
        /// shapeMap, so all of them must share its cell layout and size.
        /// </summary>
        Texture2D shapeMap;
        Texture2D colorMap;
        Texture2D spotMap;
        Texture2D eyeMap;
        Texture2D debug;
        Texture2D glowMap;
        private Effect fishRender;
        Sprite shadow;
        /// <summary>
        /// Scratch position overwritten by every DrawFishShadow call.
        /// </summary>
        private Vector2 shadowPos = Vector2.Zero;
        Sprite sign;
        Pulser signPulser = null;

        //--- COLLISION

        Color[] collMap;
        /// <summary>
        /// Row stride for collMap: the collision pixel at (x, y) sits at index y * collMapWidth +
        /// x.
        /// </summary>
        int collMapWidth;

        /// <summary>
        /// Filled once in the constructor for all six enum members; every lookup indexes it
        /// directly, so a type with no entry throws KeyNotFoundException.
        /// </summary>
        Dictionary<SpeciesType, Species> species;

        private SRandom random;
        /// <summary>
        /// Screen rectangle left by the most recent DrawFish call. DrawFishPool copies it into each
        /// fish right after drawing that fish, so at any moment it belongs to whichever fish was
        /// drawn last.
        /// </summary>
        public Rectangle CollRect;
        /// <summary>
        /// Spatial buckets that Update refills and checkCollision queries by rectangle.
        /// </summary>
        private Clusters clusters;

        public FishSprites()
        {
            // check if it is already created on the scene
            if (instance == true)
            {
                throw new Exception("FishSprites already created!");
            }

            fishRender = Config.content.Load<Effect>("shaders/HDFish");
            shapeMap = Config.content.Load<Texture2D>("Sprites/Fishes_shape");
            glowMap = Config.content.Load<Texture2D>("Sprites/Fishes_glow");
            colorMap = Config.content.Load<Texture2D>("Sprites/Fishes_color");
            spotMap = Config.content.Load<Texture2D>("Sprites/Fishes_spots");
            eyeMap = Config.content.Load<Texture2D>("Sprites/Fishes_eyes");
            debug = Config.content.Load<Texture2D>("DebugLine");
            shadow = new Sprite(Config.content, "shadow", null, Color.White);

            species = new Dictionary<SpeciesType, Species>();

            sign = new Sprite(Config.content, "exclamation", null, Color.White);


            //-------------COLLISION STUFF

            Texture2D collTexture = Config.content.Load<Texture2D>("Sprites/Fishes_collision");
            // Sized width times height so GetData copies the whole collision texture into a
            // row-major array that pixelCollision reads without touching the GPU.
            collMap = new Color[collTexture.Width * collTexture.Height];
            collTexture.GetData(collMap);
            collMapWidth = collTexture.Width;


            // Only NORMAL's first variant starts open: NORMAL is created unlocked and its variants
            // 1 to 3 are locked below, while NORMAL's species flag keeps its default of false.
            bool locked = true; //LOCK EVERYTHING
            float moveSpeedFactor = 2.5f; //MOVE SPEED FACTOR

            // Arguments in order: row offsetY, row height, variant count, head, body and tail
            // widths, base DNA, acceleration, agility, fat factor, base speed, speed range, lock
            // and size. NORMAL's cells are 50 + 130 + 70 = 250 wide, so its four variants sit at x
            // 0, 250, 500 and 750 of row 0 and need 5, 10, 15 and 20 DNA.
            species.Add(SpeciesType.NORMAL, CreateSpecies(0, 110, 4, 50, 130, 70, 5, 125, 1.2f * moveSpeedFactor, 1.0f, 80, 75, false, 55));
            species.Add(SpeciesType.NORMAL2, CreateSpecies(115, 115, 2, 50, 130, 70, 10, 150, 1.7f * moveSpeedFactor, 0.8f, 95, 70, locked, 49));
            species.Add(SpeciesType.PIRANHIA, CreateSpecies(340, 115, 1, 50, 90, 40, 30, 175, 2.1f * moveSpeedFactor, 0.66f, 110, 70, locked, 50));
            species.Add(SpeciesType.ANGEL, CreateSpecies(455, 115, 1, 30, 40, 70, 30, 195, 2.0f * moveSpeedFactor, 0.1f, 50, 50, locked, 45));
            species.Add(SpeciesType.SHARK, CreateSpecies(225, 115, 3, 80, 155, 65, 20, 200, 2.4f * moveSpeedFactor, 0.7f, 120, 75, locked, 44));
            // HERO has one variant that needs 500 DNA; DNAGetEvent also sends it pickups for
            // variants that are already full and unlocked.
            species.Add(SpeciesType.HERO, CreateSpecies(570, 115, 1, 80, 160, 60, 500, 300, 2.9f * moveSpeedFactor, 0.6f, 130, 75, locked, 51));

            species[SpeciesType.NORMAL].param[1].Locked = locked;
            species[SpeciesType.NORMAL].param[2].Locked = locked;
            species[SpeciesType.NORMAL].param[3].Locked = locked;

            species[SpeciesType.NORMAL2].Locked = locked;
            species[SpeciesType.PIRANHIA].Locked = locked;
            species[SpeciesType.ANGEL].Locked = locked;
            species[SpeciesType.SHARK].Locked = locked;
            species[SpeciesType.HERO].Locked = locked;

            // Textures are bound to the fish shader once here; DrawFish only changes UV offsets
            // and colors per part.
            fishRender.Parameters["Texture1"].SetValue(shapeMap);
            fishRender.Parameters["Texture2"].SetValue(colorMap);
            fishRender.Parameters["Texture3"].SetValue(spotMap);
            fishRender.CommitChanges();
            random = new SRandom();

            clusters = new Clusters(4, 4, 320, 180);
            CollRect = new Rectangle();

            stroke = Config.content.Load<Effect>("shaders/HDStroke");
            stroke.Parameters["Texture"].SetValue(shapeMap);
            stroke.Parameters["SampleOffsets"].SetValue(Utils.generateOffsets(0.00078125f, 0.0013888889f, 15));
            stroke.Parameters["SampleWeights"].SetValue(Utils.generateWeights(1.5f, 15));
            stroke.CommitChanges();

            // DrawPredatorSign uses the pulser's red channel as the sign's alpha, so the sign
            // moves between the black and red entries, whose red values are 0 and 255.
            signPulser = new Pulser();
            signPulser.addColor(new Color(0, 0, 0));
            signPulser.addColor(new Color(255, 0, 0));
            signPulser.setSpeed(0.25f);
            signPulser.start();

            //-------------

            // set a flag that this is already created
            instance = true;
        
        }

        /// <summary>
        /// Must be called after construction, or DNA pickups never reach DNAGetEvent.
        /// </summary>
        public void InitEvents()
        {
            Events.Add(new Event(Event.EventType.DNA_GET, DNAGetEvent));
        }

        /// <summary>
        /// Handles one DNA pickup for the variant given by the fish's type and Body. It raises that
        /// variant's count until it is full, unlocks the variant when the count reaches DnaAmount,
        /// and passes pickups for an already full, unlocked variant on to HERO. Once every variant
        /// of a species is unlocked, it unlocks the next species in the chain NORMAL, NORMAL2,
        /// PIRANHIA, ANGEL, SHARK, HERO. A null list or one without a FISH entry is ignored.
        /// </summary>
        public void DNAGetEvent(Dictionary<Events.PARAM_TYPE, Object> paramList)
        {
            if (paramList != null)
            {
                if (paramList.ContainsKey(Events.PARAM_TYPE.FISH)) // get the dna item
                {
                    Fish fish = (Fish)paramList[Events.PARAM_TYPE.FISH];


                    // A full variant skips the count message. Example: NORMAL variant 1 at 9 of 10
                    // goes to 10, shows DNA 10/10 and reaches the unlock check below in the same
                    // call; the clamp keeps the count at or below DnaAmount.
                    if (species[fish.type].param[fish.Body].DnaCollected < species[fish.type].param[fish.Body].DnaAmount)
                    {
                        species[fish.type].param[fish.Body].DnaCollected = (int)MathHelper.Clamp(species[fish.type].param[fish.Body].DnaCollected + 1, 0, species[fish.type].param[fish.Body].DnaAmount);
                        string t = "DNA " + species[fish.type].param[fish.Body].DnaCollected + "/" + species[fish.type].param[fish.Body].DnaAmount;
                        MessagePool.AddInfoBar(960,
                              t,
                              new Vector2(160, Config.SafeAreaBottom - 128),
                              new Vector2(160, Config.SafeAreaBottom - 128),
                              0.5f,
                              Color.White,
                              true,
                              0f,
                              true);
                    }
                    // True both for the pickup that fills the variant and for every later pickup
                    // of an already full one.
                    if (species[fish.type].param[fish.Body].DnaCollected == species[fish.type].param[fish.Body].DnaAmount)
                    {
                        if (species[fish.type].param[fish.Body].Locked)
                        {
                            species[fish.type].param[fish.Body].Locked = false;

                            MessagePool.AddInfoBar(960,
                              "NEW FISH UNLOCKED !",
                              new Vector2(160, Config.SafeAreaBottom - 128),
                              new Vector2(160, Config.SafeAreaBottom - 128),
                              0.5f,
                              Color.White,
                              true,
                              0f,
                              true);

                            GameObjectPool.Audio.PlaySound("unlock");

                        }

                        else if (species[SpeciesType.HERO].Locked && species[SpeciesType.HERO].param[0].DnaCollected < species[SpeciesType.HERO].param[0].DnaAmount)
                        {
                            // The same Fish object is retyped to HERO variant 0 and the handler
                            // runs again. The recursion adds one to HERO's count, so it ends.
                            // Because the fish is changed in place, the species check below then
                            // tests HERO, and the caller's fish keeps the new type and Body.
                            fish.type = SpeciesType.HERO;
                            fish.Body = 0;
                            paramList[Events.PARAM_TYPE.FISH] = fish;
                            DNAGetEvent(paramList);
                        }
                    }

                    // The species counts as complete only when none of its variants is locked.
                    bool speciesUnlocked = true;
                    for(int i = 0; i < species[fish.type].param.Count; i++)
                    {
                        if (species[fish.type].param[i].Locked)
                        {
                            speciesUnlocked = false;

                        }
                    }

                    if (speciesUnlocked)
                    {
                        bool goodMsg = false;
                        
                        // Each complete species opens the next one. HERO has no case, so
                        // completing it opens nothing. goodMsg is set only if the next species was
                        // still locked, so later pickups after completion do not repeat the
                        // message or the sound.
                        switch (fish.type)
                        {
                            case SpeciesType.NORMAL:
                                if (species[SpeciesType.NORMAL2].Locked) goodMsg = true;
                                species[SpeciesType.NORMAL2].Locked = false;
                                break;
                            case SpeciesType.NORMAL2:
                                if (species[SpeciesType.PIRANHIA].Locked) goodMsg = true;
                                species[SpeciesType.PIRANHIA].Locked = false;
                                break;
                            case SpeciesType.PIRANHIA:
                                if (species[SpeciesType.ANGEL].Locked) goodMsg = true;
                                species[SpeciesType.ANGEL].Locked = false;
                                break;
                            case SpeciesType.ANGEL:
                                if (species[SpeciesType.SHARK].Locked) goodMsg = true;
                                species[SpeciesType.SHARK].Locked = false;
                                break;
                            case SpeciesType.SHARK:
                                if (species[SpeciesType.HERO].Locked) goodMsg = true;
                                species[SpeciesType.HERO].Locked = false;
                                break;

                        }

                        if (goodMsg)
                        {
                            MessagePool.AddInfoBar(960,
                              "NEW SPECIES UNLOCKED !",
                              new Vector2(160, Config.SafeAreaBottom - 128),
                              new Vector2(160, Config.SafeAreaBottom - 128),
                              0.5f,
                              Color.White,
                              true,
                               2.5f,
                               true);

                            GameObjectPool.Audio.PlaySound("unlock");
                        
                        }
                    }
                }

            }

        }

        public Species GetSpecies(SpeciesType type)
        {
            return species[type];
        }

        /// <summary>
        /// Indexed by the fish's Body, the same index that DNAGetEvent, FishEaten and DnaEaten use
        /// for progress.
        /// </summary>
        public SpeciesParams GetFishParams(Fish f)
        {
            return species[f.type].param[f.Body];

        }

        /// <summary>
        /// If Next(100) returns 0 to 99, rolls map to 0–34 NORMAL, 35–69 NORMAL2, 70–89 PIRANHIA,
        /// 90–97 SHARK and 98–99 ANGEL. A roll that lands on a locked species falls through to
        /// NORMAL, so while only NORMAL is open every result is NORMAL. HERO is never returned.
        /// </summary>
        public SpeciesType RandomSpecies()
        {
            int s = random.Next(100);
            if (s < 35)
            {
                
                if (!species[SpeciesType.NORMAL].Locked)
                {

                    return SpeciesType.NORMAL;
                }
            }
            else if (s < 70) 
            {
                if (!species[SpeciesType.NORMAL2].Locked)
                {
                    return SpeciesType.NORMAL2;
                }
            }
            else if (s < 90)
            {
                if (!species[SpeciesType.PIRANHIA].Locked)
                {
                    return SpeciesType.PIRANHIA;
                }
            }
            else if (s < 98)
            {
                if (!species[SpeciesType.SHARK].Locked)
                {
                    return SpeciesType.SHARK;
                }
            }
            else if (s < 100) 
            {
                if (!species[SpeciesType.ANGEL].Locked)
                {
                    return SpeciesType.ANGEL;
                }
            }

                return SpeciesType.NORMAL;
        }

        /// <summary>
        /// Returns a variant index below the species' variant count, which SpawnFish uses for every
        /// part choice Fish makes from it.
        /// </summary>
        public int RandomFish(SpeciesType t)
        {
            return random.Next(species[t].bodies.Count);
        }
        /// <summary>
        /// Body must be a valid variant index, or the list indexer throws.
        /// </summary>
        public void FishEaten(Fish f)
        {
            species[f.type].eaten[f.Body]++;
        }
        /// <summary>
        /// Raises DnaCollected with no upper bound and no unlock check, unlike DNAGetEvent, which
        /// clamps to DnaAmount.
        /// </summary>
        public void DnaEaten(Fish f)
        {
            species[f.type].param[f.Body].DnaCollected ++;
        }

        /// <summary>
        /// Picks a scale and a variant, then hands both, with the species layout, to the Fish
        /// constructor. If Next(n) returns 0 to n − 1, NORMAL gets scales 0.5 to 1.4 in steps of
        /// 0.1 and the other species get 0.6 to 1.0.
        /// </summary>
        public Fish SpawnFish(SpeciesType _type, float size, float bodyLength)
        {
            float scale = 1.0f;
            if (_type == SpeciesType.NORMAL)
            {
                scale = random.Next(10) * 0.1f + 0.5f;
            }
            else
            {
                scale = random.Next(5) * 0.1f + 0.6f;
            }

            return new Fish(_type, GetSpecies(_type), RandomFish(_type), size, scale);
        }
        Effect stroke;

        /// <summary>
        /// Lays count variants side by side in one texture row starting at offsetY: head at i *
        /// Width, body right after the head, tail right after the body. DnaAmount is baseDna * (i +
        /// 1), FatFactor drops by 0.05 per variant, and Speed rises 2.5% per variant before the
        /// 0.75 factor. Example, NORMAL variant 1: head at x 250, body at 300, tail at 430, DNA 10,
        /// Speed (80 + 2) * 0.75 = 61.5, truncated to 61.
        /// </summary>
        public Species CreateSpecies(int offsetY, int height, int count, int headSize, int bodySize, int tailSize, int baseDna, int baseAccel, float baseAgility, float baseFatFactor, int baseSpeed, int speedRange, bool locked, float _sizeInPixels)
        {
            Species r = new Species();
            r.Width = headSize + bodySize + tailSize;
            r.Height = height;
            r.HeadSize = headSize;
            r.BodySize = bodySize;
            r.TailSize = tailSize;
            
            // Divides by shapeMap's size to turn pixels into 0..1 coordinates, so the color and
            // spot maps need the same size for these UVs to reach the same cells.
            Vector2 uvFactor = new Vector2(1.0f / shapeMap.Width, 1.0f / shapeMap.Height);
            for (int i = 0; i < count; i++)
            {
                r.heads.Add(MakeBody(i * r.Width, offsetY, r.HeadSize, r.Height, uvFactor));
                r.bodies.Add(MakeBody(i * r.Width + r.HeadSize, offsetY, r.BodySize, r.Height, uvFactor));
                r.tails.Add(MakeBody(i * r.Width + r.HeadSize + r.BodySize, offsetY, r.TailSize, r.Height, uvFactor));

                SpeciesParams param = new SpeciesParams();
                param.DnaCollected = 0;
                param.DnaAmount = (baseDna + baseDna * i);
                param.Accel = baseAccel;
                param.Agility = baseAgility;
                param.FatFactor = baseFatFactor - 0.05f * i;

                float MOVEFACTOR = 0.75f;
                param.Speed = (int)((baseSpeed + (baseSpeed * 0.025f * i)) * MOVEFACTOR); //px per sec
                // Does not depend on the variant; NORMAL's 75 becomes 56.25, truncated to 56.
                param.SpeedRange = (int)(speedRange * MOVEFACTOR); //px per sec
                param.Locked = locked;
                param.SizeInPixels = (int)(_sizeInPixels);

                
                r.param.Add(param);

                r.eaten.Add(0);

                //------------COLL-----------
                Rectangle rect = new Rectangle(i * r.Width, offsetY, headSize + bodySize + tailSize, height);

                // Halving matches the half-resolution collision texture, with integer division
                // rounding odd values down; NORMAL variant 1's cell (250, 0, 250, 110) becomes
                // (125, 0, 125, 55).
                rect.Width = rect.Width / 2;
                rect.Height = rect.Height / 2;
                rect.X = rect.X / 2;
                rect.Y = rect.Y / 2;
                r.collUVRect.Add(rect);

            }
            return r;
        }

        /// <summary>
        /// UV holds only the part's top-left corner; the part's size comes from Rect.
        /// </summary>
        public Body MakeBody(int x, int y, int w, int h, Vector2 uvFactor)
        {

            return new Body()
            {
                Rect = new Rectangle(
                        x,
                        y,
                        w,
                        h
                ),
                UV = new Vector2(x, y) * uvFactor

            };
        }

        /// <summary>
        /// Clears the clusters and refills them with layer-0 fish only, so fish on other layers are
        /// never returned by checkCollision. Each fish is bucketed by the CollRect copied at its
        /// last draw, so the buckets reflect where fish were last drawn.
        /// </summary>
        public void Update(float gt)
        {
            signPulser.Update(gt);
            clusters.resetClusters();
            for (int i = 0; i < GameObjectPool.fishPool.Count; i++)
            {
                if (GameObjectPool.fishPool[i].Layer == 0)
                {
                    clusters.putIntoCluster(GameObjectPool.fishPool[i], GameObjectPool.fishPool[i].CollRect);
                }
            }
        }
        /// <summary>
        /// Scratch field overwritten by every checkCollision call.
        /// </summary>
        Fish tmpFish;
        /// <summary>
        /// Tests the fish against every object in each cluster that overlaps its CollRect, and
        /// returns the first one whose opaque pixels meet its own, or null. Every object in a
        /// cluster must be a Fish, because each one is cast. A fish stored in several clusters can
        /// be tested more than once.
        /// </summary>
        public Fish checkCollision(Fish fish)
        {
            tmpFish = null;
            foreach (Cluster cluster in clusters.getClusters(fish.CollRect))
            {
                for (int i = 0; i < cluster.objects.Count; i++)
                {

                    tmpFish = (Fish)cluster.objects[i];

                    tmpFish = checkCollisionFish2Fish(fish, tmpFish);

                    if (tmpFish != null)
                    {
                        return tmpFish; //return fish Collision & Stop check!
                    }
                }
            }

            return null; //nothing
        }
        /// <summary>
        /// Maps the screen overlap of two CollRects into each fish's cell of the collision map and
        /// compares pixels. For each fish it takes the overlap's offset inside that fish's
        /// rectangle, undoes its Scale and Turn, halves the result, mirrors it if the fish faces
        /// left, and adds the cell origin. Returns f on a pixel hit, else null.
        /// </summary>
        public Fish checkCollisionFish2Fish(Fish fish, Fish f)
        {
            // RectColl reports overlap only when a corner of its first argument lies strictly
            // inside the second, so the swapped call catches the case where the first rectangle
            // contains the second. A cross-shaped overlap with no corner inside either rectangle
            // gives zero both ways and counts as no hit.
            Rectangle rect1 = RectColl(f.CollRect, fish.CollRect);
            if (rect1.Width == 0 && rect1.Height == 0)
            {
                rect1 = RectColl(fish.CollRect, f.CollRect);
            }
            if (rect1.Width > 0 && rect1.Height > 0)
            {
                Rectangle rectColl1 = rect1;
                Rectangle rectColl2 = rect1;

                // The cell is chosen by Head, because collUVRect has one entry per variant and
                // covers the full head-body-tail width of that variant.
                Rectangle rectUV1 = GetSpecies(fish.type).collUVRect[fish.Head];
                Rectangle rectUV2 = GetSpecies(f.type).collUVRect[f.Head];

                // Offsets of the overlap inside each fish's screen rectangle, still in screen
                // pixels.
                rectColl1.X = Math.Abs(rectColl1.X - fish.CollRect.X);
                rectColl1.Y = Math.Abs(rectColl1.Y - fish.CollRect.Y);
                rectColl2.X = Math.Abs(rectColl2.X - f.CollRect.X);
                rectColl2.Y = Math.Abs(rectColl2.Y - f.CollRect.Y);
                // Dividing by Scale and Turn turns screen widths into texture pixels, and Math.Abs
                // keeps them positive when Turn is negative. Example: a 30-wide overlap on a fish
                // with Scale 1.5 and Turn 1 becomes 20 texture pixels, and 10 after the halving
                // below.
                rectColl1.Width = (int)Math.Abs(rectColl1.Width / fish.Scale / fish.Turn);
                rectColl1.Height = (int)(rectColl1.Height / fish.Scale);
                rectColl2.Width = (int)Math.Abs(rectColl2.Width / f.Scale / f.Turn);
                rectColl2.Height = (int)(rectColl2.Height / f.Scale);
                // The offsets inside each fish are also unscaled and then halved to match the
                // half-resolution collision map, the same halving that CreateSpecies applies to
                // collUVRect.
                rectColl1.X = (int)Math.Abs(rectColl1.X / fish.Scale / fish.Turn) / 2;
                rectColl1.Y = (int)(rectColl1.Y / fish.Scale) / 2;
                rectColl2.X = (int)Math.Abs(rectColl2.X / f.Scale / f.Turn) / 2;
                rectColl2.Y = (int)(rectColl2.Y / f.Scale) / 2;
                rectColl1.Width = (rectColl1.Width/2);
                rectColl1.Height = (rectColl1.Height/2);
                rectColl2.Width = (rectColl2.Width/2);
                rectColl2.Height = (rectColl2.Height/2);
                //if flipped...
                if (fish.Dir == -1)
                {
                    // A left-facing fish is drawn flipped, so its offset is mirrored inside the
                    // cell to about cell width minus offset minus width. Example: a 125-wide cell,
                    // offset 10 and width 20 give deltaRight 10 − 62 = −52, and X = 10 − (−104 +
                    // 20) = 94.
                    int deltaRight = rectColl1.X - rectUV1.Width / 2;
                    rectColl1.X = rectColl1.X - (2 * deltaRight + rectColl1.Width);
                    rectColl1.X = Math.Abs(rectColl1.X);

                }
                if (f.Dir == -1)
                {
                    // Same mirroring for the second fish, using its own cell width.
                    int deltaRight = rectColl2.X - rectUV2.Width / 2;
                    rectColl2.X = rectColl2.X - (2 * deltaRight + rectColl2.Width);
                    rectColl2.X = Math.Abs(rectColl2.X);

                }

                // Cell origins turn the in-cell offsets into absolute positions in collMap.
                rectColl1.X = rectColl1.X + rectUV1.X;
                rectColl1.Y = rectColl1.Y + rectUV1.Y;
                rectColl2.X = rectColl2.X + rectUV2.X;
                rectColl2.Y = rectColl2.Y + rectUV2.Y;

                float scaleFactor = f.Scale / fish.Scale;
                // The moving fish is passed first, so its pixels are walked one by one and the
                // other fish's pixels are sampled by size ratio.
                if (pixelCollision(rectColl1, rectUV1, rectColl2, rectUV2, scaleFactor))
                {
                    //GAMEOVER
                    return f;
                }
            }
            return null;
        }
        /// <summary>
        /// Walks every pixel of rect1 in collMap and samples the matching pixel of rect2, scaled by
        /// the ratio of their sizes, and returns true on the first pair where both are opaque.
        /// Example: rect1 20 wide and rect2 30 wide give ratioX 1.5, so column 4 is compared with
        /// column 6. An empty rect1 runs no iterations and returns false. Both rectangles must lie
        /// inside the map, because indexes are not checked against its length.
        /// </summary>
        private bool pixelCollision(Rectangle rect1, Rectangle uvRect1, Rectangle rect2, Rectangle uvRect2, float scaleFactor)
        {
            float ratioX = (float)rect2.Width / rect1.Width;
            float ratioY = (float)rect2.Height / rect1.Height;

            for (int i1 = 0; i1 < rect1.Height; i1++)
            {
                for (int j1 = 0; j1 < rect1.Width; j1++)
                {
                    int origin1 = 0;
                    int origin2 = 0;
                    //----------DETECTION USING SCALE WITH rect1:rect2---------
                    origin1 += (rect1.Y * collMapWidth + rect1.X);
                    origin2 += (rect2.Y * collMapWidth + rect2.X);

                    //----------DETECTION USING UVS WITH uvRect1:uvRect2---------
                    origin1 += (i1 * collMapWidth + j1);
                    // The row is truncated before it is multiplied by the stride, so the sample
                    // stays on a whole row; the outer cast then drops the column's fraction.
                    origin2 += (int)((int)(i1 * ratioY) * collMapWidth + j1 * ratioX);
                    Color player = collMap[origin1];
                    Color enemy = collMap[origin2];
                    // Alpha must be exactly 255 in both samples, so partly transparent edge pixels
                    // never count.
                    if (enemy.A == 255 && player.A == 255)
                    {
                        return true; // pixel is not transparent
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the intersection of r1 and r2 when at least one corner of r1 lies strictly
        /// inside r2, else an all-zero rectangle. Example: r1 (0, 0, 10, 10) and r2 (5, 5, 10, 10)
        /// have r1's bottom-right (10, 10) inside, giving (5, 5, 5, 5). Shared edges do not count,
        /// because every test is strict.
        /// </summary>
        private Rectangle RectColl(Rectangle r1, Rectangle r2)
        {
            Rectangle collRect = new Rectangle(0, 0, 0, 0);
            bool tl = false;
            bool tr = false;
            bool bl = false;
            bool br = false;
            if ((r1.X > r2.X && r1.X < r2.Right)
                    && (r1.Y > r2.Y && r1.Y < r2.Bottom))//collision a topleft
            {
                tl = true;
            }

            if ((r1.Right > r2.X && r1.Right < r2.Right)
                    && (r1.Y > r2.Y && r1.Y < r2.Bottom))//collision a topright
            {
                tr = true;
            }

            if ((r1.X > r2.X && r1.X < r2.Right)
                    && (r1.Bottom > r2.Y && r1.Bottom < r2.Bottom))//collision a bottomleft
            {
                bl = true;
            }

            if ((r1.Right > r2.X && r1.Right < r2.Right)
                        && (r1.Bottom > r2.Y && r1.Bottom < r2.Bottom))//collision a bottomright
            {
                br = true;
            }

            if (tl || tr || bl || br)
            {
                collRect.X = Math.Max(r1.X, r2.X);
                collRect.Y = Math.Max(r1.Y, r2.Y);
                int right = Math.Min(r1.Right, r2.Right);
                int bottom = Math.Min(r1.Bottom, r2.Bottom);

                collRect.Width = right - collRect.X;
                collRect.Height = bottom - collRect.Y;
            }
            return collRect;
        }

        /// <summary>
        /// Places a part at pos and stretches its source size by scale on both axes and by
        /// bodyLength horizontally; DrawFish passes turn, or bodyLength * turn, as bodyLength.
        /// Casts truncate, so a 130-wide body at scale 1.2 and length 1 ends up 156 wide.
        /// </summary>
        private Rectangle Scale(Vector2 pos, Rectangle src, float scale, float bodyLength)
        {
            Rectangle r = src;
            r.X = (int)(pos.X);
            r.Y = (int)(pos.Y);
            r.Width = (int)(src.Width * bodyLength * scale);
            r.Height = (int)(src.Height * scale);
            return r;

        }
        /// <summary>
        /// Tint per fish layer, passed to the shader as EnvColor, so Layer must be 0 to 3. Layer 0
        /// is plain white, and layers 1 to 3 get darker, partly transparent blue-green tints.
        /// </summary>
        static Color[] layerColor = new Color[] { Color.White, new Color(10, 70, 85, 190), new Color(5, 60, 75, 170), new Color(0, 20, 30, 170) };

        /// <summary>
        /// Sorts the caller's list in place and draws all shadows first, so every fish covers every
        /// shadow. It then draws each fish and copies the resulting CollRect into it. Only fish
        /// with PredatorDelay below zero are drawn here; those above zero get a sign from
        /// DrawPredatorSign, and a fish at exactly zero gets neither.
        /// </summary>
        public void DrawFishPool(ShaderSpriteBatch batch, ref List<Fish> fishPool)
        {
            fishPool.Sort(new CmpFishLayer());

            
            for (int i = 0; i < fishPool.Count; i++)
            {
                if (fishPool[i].PredatorDelay < 0)
                {

                    DrawFishShadow(batch, fishPool[i]);
                }
            }
            for (int i = 0; i < fishPool.Count; i++)
            {
                if (fishPool[i].PredatorDelay < 0)
                {
                    DrawFish(batch, fishPool[i], false);
                    // Must follow the DrawFish call directly, because the next draw overwrites
                    // CollRect; Update and checkCollision read the copied value.
                    fishPool[i].CollRect = CollRect;
                }
            }
        }

        /// <summary>
        /// Marks each fish whose PredatorDelay is above zero, clamped 16 pixels inside the safe
        /// area so a fish outside the screen is still marked.
        /// </summary>
        public void DrawPredatorSign(ShaderSpriteBatch batch, ref List<Fish> fishPool)
        {
            Color col = Color.White;
            col.A = signPulser.pulserColor.R;
            batch.Begin(SpriteBlendMode.Additive);
            for (int i = 0; i < fishPool.Count; i++)
            {
                if (fishPool[i].PredatorDelay > 0)
                {
                    Vector2 pos = fishPool[i].Position;
                    pos.X = MathHelper.Clamp(pos.X, Config.SafeAreaLeft + 16, Config.SafeAreaRight - 16);
                    pos.Y = MathHelper.Clamp(pos.Y, Config.SafeAreaTop + 16, Config.SafeAreaBottom - 16);
                    batch.Draw(sign.Diffuse,
                                    pos,
                                    sign.Rect,
                                    col,
                                    0,
                                    sign.Origin,
                                    0.85f,
                                    SpriteEffects.None,
                                    0);
                }
                
            }
            batch.End();
        }

        /// <summary>
        /// Shadow Y goes from 532.8 at the top of the screen to 722.8 at the bottom, lifted by 50
        /// per layer, and alpha goes from 0 to 150 the same way. Example: a layer-0 fish halfway
        /// down gets alpha 75 and Y 627.8. The color of the shared shadow sprite is overwritten on
        /// every call.
        /// </summary>
        public void DrawFishShadow(ShaderSpriteBatch batch, Fish f)
        {
            shadow.SpriteColor.A = (byte)(150.0f * f.Position.Y / Config.ScreenHeight);
            shadowPos.X = f.Position.X;
            shadowPos.Y = 190.0f * (f.Position.Y / Config.ScreenHeight) + 532.8f;
            shadowPos.Y -= f.Layer * 50;
            batch.Begin(SpriteBlendMode.Additive);

            batch.Draw(shadow.Diffuse,
                                shadowPos,
                                shadow.Rect,
                                shadow.SpriteColor,
                                0,
                                shadow.Origin,
                                f.Scale,
                                SpriteEffects.None,
                                0);
            batch.End();
        }
        /// <summary>
        /// Draws with the fish's layer tint and no glow.
        /// </summary>
        public void DrawFish(ShaderSpriteBatch batch, Fish f, bool flip)
        {
            DrawFish(batch,
                     f.GetPos,
                     f.type,
                     f.Head,
                     f.Body,
                     f.Tail,
                     f.ColorIndex,
                     f.FeaturesIndex,
                     f.Scale,
                     f.BodyLength,
                     f.BodyColor,
                     f.GetTailMove(),
                     f.Dir,
                     flip,
                     f.Turn,
                     layerColor[f.Layer],
                     false,
                     Color.White);
        }
        /// <summary>
        /// Same as DrawFish, with an optional glow of the given color under each part.
        /// </summary>
        public void DrawFishGlowed(ShaderSpriteBatch batch, Fish f, bool flip, bool glow, Color glowColor)
        {
            DrawFish(batch,
                     f.GetPos,
                     f.type,
                     f.Head,
                     f.Body,
                     f.Tail,
                     f.ColorIndex,
                     f.FeaturesIndex,
                     f.Scale,
                     f.BodyLength,
                     f.BodyColor,
                     f.GetTailMove(),
                     f.Dir,
                     flip,
                     f.Turn,
                     layerColor[f.Layer],
                     glow,
                     glowColor);
        }

        /// <summary>
        /// Uses the given environment color in place of the layer tint.
        /// </summary>
        public void DrawFish(ShaderSpriteBatch batch, Fish f, bool flip, Color envColor)
        {
            DrawFish(batch,
                     f.GetPos,
                     f.type,
                     f.Head,
                     f.Body,
                     f.Tail,
                     f.ColorIndex,
                     f.FeaturesIndex,
                     f.Scale,
                     f.BodyLength,
                     f.BodyColor,
                     f.GetTailMove(),
                     f.Dir,
                     flip,
                     f.Turn,
                     envColor,
                     false,
                     Color.White);
        }

        /// <summary>
        /// Draws head, body and tail as separate shader passes, each placed against the previous
        /// part, then draws the eyes over the head and leaves the fish's screen rectangle in
        /// CollRect. color and spot choose which variant's cell of the color and spot maps to
        /// sample, so they must be valid variant indexes, like head, body and tail. dir must be 1
        /// (facing right) or −1 (facing left) for the parts to be placed.
        /// </summary>
        public void DrawFish(ShaderSpriteBatch batch, Vector2 pos, SpeciesType type, int head, int body, int tail, int color, int spot, float scale, float bodyLength, Color bodyColor, float tailMove, float dir, bool flip, float turn, Color envColor, bool glow, Color glowColor)
        {

            turn = Math.Abs(turn);
            Vector2 origin = pos;

            Species s = species[type];

            SpriteEffects spriteEffect = SpriteEffects.None;

            if (dir == -1)
            {
                spriteEffect = SpriteEffects.FlipHorizontally;
                dir = -1;
            }

            if (flip)
            {
                spriteEffect = spriteEffect | SpriteEffects.FlipVertically;
            }
            float spriteWidth = (s.HeadSize + s.BodySize * bodyLength + s.TailSize) * scale * turn;

            ///DRAW
            Vector2 centerOfRotation = Vector2.Zero;
            centerOfRotation.Y = s.Height / 2.0f;
            // Example: NORMAL at scale 1, bodyLength 1 and turn 1 is 250 wide. Facing right, pos.X
            // moves 125 left to the fish's left end; facing left, it moves 125 right and then back
            // by the 50-wide head, so the head ends at the right end and the other parts are
            // placed leftwards.
            pos.X -= (spriteWidth / 2) * dir;
            if (dir == -1) pos.X -= s.HeadSize * scale * turn;
            origin = pos;

            // The tail swing also narrows the head and tail: tailMove 0.6 lowers the width factor
            // by 0.05. spriteWidth and the start point were computed before this change, so the
            // drawn fish can come out slightly shorter than the centred width.
            turn = turn - (1.0f - tailMove) / 8.0f;

            //DRAW HEAD
            Rectangle r = Scale(pos, s.heads[head].Rect, scale, turn);
            fishRender.Parameters["UVShape"].SetValue(s.heads[head].UV);
            fishRender.Parameters["UVColor"].SetValue(s.heads[color].UV);
            fishRender.Parameters["UVSpot"].SetValue(s.heads[spot].UV);
            fishRender.Parameters["BodyColor"].SetValue(bodyColor.ToVector4());
            fishRender.Parameters["EnvColor"].SetValue(envColor.ToVector4());
            fishRender.CommitChanges();

            
            // Glow goes under the part with alpha blending and is drawn twice, so the two copies
            // stack into a stronger glow.
            if(glow)
            {
                batch.Begin(SpriteBlendMode.AlphaBlend);
                batch.Draw(glowMap,
                                r,
                                s.heads[head].Rect,
                                glowColor,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
                batch.Draw(glowMap,
                                r,
                                s.heads[head].Rect,
                                glowColor,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
                batch.End();

            }
            batch.Begin(SpriteBlendMode.Additive, fishRender);

            batch.Draw(shapeMap,
                                r,
                                s.heads[head].Rect,
                                Color.White,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
            batch.End(fishRender);
            
            // Starts as the head's screen rectangle and is widened once the tail is placed.
            CollRect = r;
            //DRAW BODY

            if (dir == 1)
                r = Scale(new Vector2(r.X + r.Width, r.Y), s.bodies[body].Rect, scale, bodyLength * turn);

            // Facing left, the body is laid to the left of the head and ends at the head's X.
            if (dir == -1)
            {
                r = Scale(new Vector2(r.X, r.Y), s.bodies[body].Rect, scale, bodyLength * turn);
                r.X -= r.Width;
            }
            fishRender.Parameters["UVShape"].SetValue(s.bodies[body].UV);
            fishRender.Parameters["UVColor"].SetValue(s.bodies[color].UV);
            fishRender.Parameters["UVSpot"].SetValue(s.bodies[spot].UV);
            fishRender.CommitChanges();
            if (glow)
            {
                batch.Begin(SpriteBlendMode.AlphaBlend);
                batch.Draw(glowMap,
                                r,
                                s.bodies[body].Rect,
                                glowColor,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
                batch.Draw(glowMap,
                                r,
                                s.bodies[body].Rect,
                                glowColor,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
                batch.End();

            }
            batch.Begin(SpriteBlendMode.Additive, fishRender);
            
            batch.Draw(shapeMap,
                                r,
                                s.bodies[body].Rect,
                                Color.White,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
            batch.End(fishRender);

            //DRAW TAIL

            if (dir == 1)
                r = Scale(new Vector2(r.X + r.Width, r.Y), s.tails[tail].Rect, scale, turn);
            // Facing left, the tail starts one scaled tail width to the left of the body's X.
            if (dir == -1)
                r = Scale(new Vector2(r.X - s.TailSize * scale * turn, r.Y), s.tails[tail].Rect, scale, turn);

            // tailMove narrows the tail. Facing left, X moves right by the lost width plus one
            // pixel so the tail stays joined to the body. Example: a 70-wide tail with tailMove
            // 0.8 becomes 56 wide and moves 15 pixels right.
            if (dir == -1)
            {
                int save = r.Width;
                r.Width = (int)(r.Width * tailMove);
                r.X += (save - r.Width + 1);
            }
            else
            {
                r.Width = (int)(r.Width * tailMove);
            }
            fishRender.Parameters["UVShape"].SetValue(s.tails[tail].UV);
            fishRender.Parameters["UVColor"].SetValue(s.tails[color].UV);
            fishRender.Parameters["UVSpot"].SetValue(s.tails[spot].UV);
            fishRender.CommitChanges();
            if (glow)
            {
                batch.Begin(SpriteBlendMode.AlphaBlend);
                batch.Draw(glowMap,
                                r,
                                s.tails[tail].Rect,
                                glowColor,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
                batch.Draw(glowMap,
                                r,
                                s.tails[tail].Rect,
                                glowColor,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
                batch.End();

            }
            batch.Begin(SpriteBlendMode.Additive, fishRender);
            batch.Draw(shapeMap,
                                r,
                                s.tails[tail].Rect,
                                Color.White,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
            batch.End(fishRender);
            
            //END DRAW
            //COLL
            if (dir == 1) CollRect.Width = (r.X - CollRect.X) + r.Width;
            // Widens CollRect to span from the head to the tail's far end: facing right up to the
            // tail's right edge, facing left from the tail's X to the head's right edge.
            if (dir == -1)
            {
                CollRect.Width = Math.Abs(CollRect.X - r.X + CollRect.Width);
                CollRect.X = r.X;
            }
            // Parts are drawn around an origin at half the source height, so the collision box is
            // moved up by half its height to line up with them.
            CollRect.Y -= CollRect.Height / 2;


            //EYES
            batch.SetGlobalSFX(null);
            // Eyes reuse the head's rectangle at the head's start point with the adjusted turn, so
            // they sit exactly over the head drawn above.
            r = Scale(origin, s.heads[head].Rect, scale, turn);
            batch.Begin(SpriteBlendMode.Additive);
            batch.Draw(eyeMap,
                                r,
                                s.heads[head].Rect,
                                Color.White,
                                0,
                                centerOfRotation,
                                spriteEffect,
                                0);
            batch.End();

            ///END EYES

        }


        /// <summary>
        /// Draws the fish as one gray sprite centred on pos. Every variant of a species has the
        /// same part widths, so the summed source width always covers the full head, body and tail
        /// cell of the Head variant.
        /// </summary>
        public void DrawFishShape(ShaderSpriteBatch batch, Fish f, Vector2 pos, float scale)
        {

            FishSprites.Species s = GetSpecies(f.type);
            Rectangle fullRect = s.heads[f.Head].Rect;
            fullRect.Width += s.bodies[f.Body].Rect.Width;
            fullRect.Width += s.tails[f.Tail].Rect.Width;

            Vector2 centerOfRotation = new Vector2(fullRect.Width / 2, fullRect.Height / 2);
            batch.Begin(SpriteBlendMode.Additive);
            batch.Draw(shapeMap,
                                 pos,
                                 fullRect,
                                 Color.Gray,
                                 0,
                                 centerOfRotation,
                                 scale,
                                 SpriteEffects.None,
                                 0);
            batch.End();
        }

        /// <summary>
        /// Writes the six species in enum order, each as int type, int variant count and bool
        /// species lock, then an int DnaCollected and a bool Locked per variant. With 4-byte ints
        /// and 1-byte bools, NORMAL's record is 4 + 4 + 1 + 4 × 5 = 29 bytes and the whole save is
        /// 114 bytes.
        /// </summary>
        public void Save(Stream s)
        {
            BinaryWriter b = new BinaryWriter(s);

            Write(b, FishSprites.SpeciesType.NORMAL);
            Write(b, FishSprites.SpeciesType.NORMAL2);
            Write(b, FishSprites.SpeciesType.PIRANHIA);
            Write(b, FishSprites.SpeciesType.ANGEL);
            Write(b, FishSprites.SpeciesType.SHARK);
            Write(b, FishSprites.SpeciesType.HERO);
        }

        private void Write(BinaryWriter w, FishSprites.SpeciesType t)
        {
            w.Write((int)t);
            w.Write(species[t].bodies.Count);
            w.Write(species[t].Locked);

            for (int j = 0; j < species[t].bodies.Count; j++)
            {
                w.Write(species[t].param[j].DnaCollected);
                w.Write(species[t].param[j].Locked);
            }
        }

        /// <summary>
        /// Reads exactly six records in the layout Save writes. Each record names its own species,
        /// so the order of records in the stream does not matter. A stream that is too short makes
        /// BinaryReader throw after the earlier records have already been applied.
        /// </summary>
        public void Load(Stream s)
        {
            BinaryReader r = new BinaryReader(s);
            Load(r);
            Load(r);
            Load(r);
            Load(r);
            Load(r);
            Load(r);
        }
        private void Load(BinaryReader r)
        {
            FishSprites.SpeciesType t = (FishSprites.SpeciesType)r.ReadInt32();
            // The stored count drives the loop and indexes param directly, so it must not exceed
            // the species' current variant count. eaten and the tuning fields keep their
            // constructor values.
            int bodiesCount = r.ReadInt32();
            species[t].Locked = r.ReadBoolean();
            for (int j = 0; j < bodiesCount; j++)
            {
                species[t].param[j].DnaCollected = r.ReadInt32();
                species[t].param[j].Locked = r.ReadBoolean();
            }
        }
    }
}
