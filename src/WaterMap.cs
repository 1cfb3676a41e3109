/*
 * Loads the wreck map texture, its water mask and three plant layers, and draws them all through
 * one water effect that Update must advance each frame. The map and the plants share the mask. The
 * Color overloads tint the output, and the no-color Draw uses a light grey.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class WaterMap
    {
        private Texture2D map;
        private Texture2D mask;
        private Texture2D[] plants;

        private EffectWater waterEffect;

        public WaterMap()
        {
            map   = Config.content.Load<Texture2D>("Maps/Map_wreck");
            // There are three plant variants; DrawPlants chooses one by index.
            plants = new Texture2D[3];
            plants[0] = Config.content.Load<Texture2D>("Maps/Water_Plants");
            plants[1] = Config.content.Load<Texture2D>("Maps/Water_Plants2");
            plants[2] = Config.content.Load<Texture2D>("Maps/Water_Plants3");



            mask   = Config.content.Load<Texture2D>("Maps/WaterMask");
            waterEffect = new EffectWater(100, 3, 0.001f, 1.0f);
        }

        /// <summary>
        /// The mask and the map are exposed so the match state can composite its back buffer and
        /// warp through them.
        /// </summary>
        public Texture2D GetMask
        {
            get { return mask; } 
        }
        public Texture2D GetMap
        {
            get { return map; }
        }

        public void Draw(ShaderSpriteBatch batch)
        {
            Draw(batch, new Color(200,200,200,255)); 
        }
        public void Draw(ShaderSpriteBatch batch,Color c)
        {
            waterEffect.Draw(batch, mask, map, Vector2.Zero, c,0.0f,1.0f);
        }
        public void DrawPlants(ShaderSpriteBatch batch,Color c,int plant)
        {
            // plant must be 0, 1 or 2; any other value indexes outside the plants array.
            waterEffect.Draw(batch, mask, plants[plant], Vector2.Zero, c, 0.5f, 1.0f);
        }

        public void Update(float gt)
        {
            waterEffect.Update(gt);
        }
    }
}
