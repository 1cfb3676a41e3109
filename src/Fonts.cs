/*
 * Loads the game's shared fonts from Config.content into static fields, so Config.content must be
 * set before Initialize runs; four of the five names point to the same MenuFont asset.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class Fonts
    {
        public static SpriteFont Text;
        public static SpriteFont InfoBar;
        public static SpriteFont Points;

        public static SpriteFont MenuFont;
        public static SpriteFont DbgText;

        public static void Initialize()
        {
            Text = Config.content.Load<SpriteFont>("Fonts/MenuFont");
            InfoBar = Config.content.Load<SpriteFont>("Fonts/MenuFont");
            Points = Config.content.Load<SpriteFont>("Fonts/MenuFont");
            MenuFont = Config.content.Load<SpriteFont>("Fonts/MenuFont");
            DbgText = Config.content.Load<SpriteFont>("Fonts/Prototype24");
        }
    }
}
