using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class Config
    {
        public const int ScreenWidth                 = 1280;
        public const int ScreenHeight                = 720;

        public const bool FullScreen                 = true;

        // Variables to be set with using percent margin (in this project aspect - 16:9)
        public static float AspectRatio;

        public static int ScreenCenterX, ScreenCenterY;
        public static Vector2 ScreenCenter;

        public static int SafeAreaLeft, SafeAreaTop, SafeAreaBottom,
                           SafeAreaRight, SafeAreaWidth, SafeAreaHeight;

        public static Rectangle ScreenRectangle;

        public static GraphicsDevice device;
        public static ContentManager content;
        public static RenderState renderState;
        public static SurfaceFormat surfaceFormat;

        /// <summary>
        /// Sets the safe area from a percent margin. The vertical rail is scaled by the aspect
        /// ratio and taken of the width, so each rail is the same share of its side. For example,
        /// 5 percent gives railX = 1280 * 0.05 = 64 and railY = 1280 * (0.05 / 1.777...) = 36, so
        /// the safe area is 1152 by 648. The other members stay zero until this is called.
        /// </summary>
        public static void calcSafeArea(float percent)
        {
            // Takes a percentage such as 5, not a fraction such as 0.05.
            percent /= 100;
            AspectRatio = (float)ScreenWidth / ScreenHeight;

            float percentX = percent;
            float percentY = percent / AspectRatio;

            int railX = (int)(ScreenWidth * percentX);
            int railY = (int)(ScreenWidth * percentY);

            SafeAreaLeft = railX;
            SafeAreaRight = ScreenWidth - railX;
            SafeAreaTop = railY;
            SafeAreaBottom = ScreenHeight - railY;

            SafeAreaWidth = ScreenWidth - 2 * railX;
            SafeAreaHeight = ScreenHeight - 2 * railY;

            ScreenCenterX = ScreenWidth / 2;
            ScreenCenterY = ScreenHeight / 2;
            ScreenCenter = new Vector2((float)ScreenCenterX, (float)ScreenCenterY);
            ScreenRectangle = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
        }

        public enum Sound_Packs
        {
            Silence,
            Off = Silence,
            Default,
        }
    }
}
