/*
 * Draws controller button prompts with text labels at eight fixed screen slots. Button icons are
 * loaded once into a static array shared by all instances and indexed by NavButton, while each
 * instance keeps its own eight-entry slot table and font. Callers fill slots with SetSlot or clear
 * them with SetEmptySlot, and Draw then places the four bottom-row slots in equal columns and the
 * other four at positions worked out from the screen center and each prompt's measured width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class NavigationBar
    {
        public enum NavButton
        {
            BACK,
            A,
            B,
            X,
            Y,
            LB,
            RB,
            LT,
            RT,
            START,
            STICK,
            DPAD_DOWN,
            DPAD_LEFT,
            DPAD_RIGHT,
            DPAD_UP,
            DPAD_VERTICAL,
            DPAD_HORIZONTAL,
            NONE
        };

        public struct NavButtonInfo
        {
            public string Text;
            public NavButton Button;
            public float ButtonScale;
            public float FontScale;
            public Slot Slot;
        }

        /// <summary>
        /// Shared across instances and filled by the first constructor call, so Config.content must
        /// be ready by then.
        /// </summary>
        static Sprite[] buttons = null;
        SpriteFont font;
        NavButtonInfo[] config;

        /// <summary>
        /// Order matches NavButton from BACK to DPAD_HORIZONTAL (17 names), so (int)button indexes
        /// buttons directly; NONE has no texture and is never drawn.
        /// </summary>
        string[] texNames = { "back", "ButtonA", "ButtonB", "ButtonX", "ButtonY", 
                            "ButtonLB5", "ButtonRB5","ButtonLT5", "ButtonRT5", "start", "stick",
                            "dpadd", "dpadl", "dpadr", "dpadu", "dpadud", "dpadlr"};

        public enum Slot
        {
            ONE,
            TWO,
            THREE,
            FOUR,
            START,
            MIDDLE_A,
            MIDDLE_B,
            CENTER_BOTTOM
        };

        public NavigationBar(SpriteFont _font)
        {
                if (buttons == null)
                {
                    string path = "Buttons/";
                    Color c = new Color(255, 255, 255);
                    buttons = new Sprite[texNames.Length];
                    for (int i = 0; i < texNames.Length; i++)
                    {
                        buttons[i] = new Sprite(Config.content, path + texNames[i], null, c);
                    }
                }
            config = new NavButtonInfo[8];
                SetEmptySlot(Slot.ONE);
                        SetEmptySlot(Slot.TWO);
                        SetEmptySlot(Slot.THREE);
                        SetEmptySlot(Slot.FOUR);
                        SetEmptySlot(Slot.START);
                        SetEmptySlot(Slot.MIDDLE_A);
                        SetEmptySlot(Slot.MIDDLE_B);
                        SetEmptySlot(Slot.CENTER_BOTTOM);
            font = _font;
        }

        public void SetEmptySlot(Slot slot)
        {
            SetSlot(slot,NavButton.NONE,null,1.0f, 1.0f);
        }

        /// <summary>
        /// Clearing with NONE changes only Button and leaves the earlier text and scales in place;
        /// Draw ignores them because it skips NONE entries.
        /// </summary>
        public void SetSlot(Slot slot, NavButton button, string text, float buttonScale, float fontScale)
        {
            if (button == NavButton.NONE)
            {
                config[(int)slot].Button = NavButton.NONE;
                return;
            }
            config[(int)slot].Text = text;
            config[(int)slot].Button = button;
            config[(int)slot].ButtonScale = buttonScale;
            config[(int)slot].FontScale = fontScale;
            config[(int)slot].Slot = slot;
        }

        /// <summary>
        /// Returns a copy of only the first four entries, the bottom-row slots ONE to FOUR, so
        /// changes to the result do not touch this bar.
        /// </summary>
        public NavButtonInfo[] GetConfig
        {
            get
            {
                NavButtonInfo[] ret = new NavButtonInfo[4];
                Array.Copy(config, ret, ret.Length);
                return ret;
            }
        }

        public void Draw(ShaderSpriteBatch batch)
        {
            // Splits the width between the two safe margins into four columns; with a width of
            // 1280 and SafeAreaLeft 64, p is (1280 - 128) / 4 = 288, so slots sit at X 64, 352,
            // 640 and 928, 48 pixels above SafeAreaBottom.
            float p = (Config.ScreenWidth - Config.SafeAreaLeft * 2) / 4;
            Vector2 pos = new Vector2(Config.SafeAreaLeft, Config.SafeAreaBottom - 48);
            for (int i = 0; i < 4; i++)
            {
                if (config[i].Button != NavButton.NONE)
                    DrawButton(batch, pos + new Vector2(i * p, 0), config[i].Button, config[i].Text, config[i].ButtonScale, config[i].FontScale);
            }
            /* start */
            int j = (int)Slot.START;
            if (config[j].Button != NavButton.NONE)
            {
                // Half the prompt width: scaled icon width plus scaled text width plus the
                // 16-pixel gap DrawButton uses, truncated then halved by integer division. An icon
                // 64 wide at scale 0.5 with 100 pixels of text at scale 1 gives (32 + 100 + 16) /
                // 2 = 74.
                int l = (int)(buttons[(int)config[j].Button].Diffuse.Width * config[j].ButtonScale + font.MeasureString(config[j].Text).X * config[j].FontScale + 16) / 2;
                DrawButton(batch, new Vector2(Config.ScreenCenterX - l, Config.SafeAreaBottom - 156), config[j].Button, config[j].Text, config[j].ButtonScale, config[j].FontScale);
            }

            j = (int)Slot.MIDDLE_A;
            if (config[j].Button != NavButton.NONE)
            {
                // Full prompt width plus 32, placing MIDDLE_A that far left of center, while
                // MIDDLE_B starts a fixed 64 pixels right of center.
                int w = (int)(buttons[(int)config[j].Button].Diffuse.Width * config[j].ButtonScale + font.MeasureString(config[j].Text).X * config[j].FontScale + 16) + 32;
                DrawButton(batch, new Vector2(Config.ScreenCenterX - w, Config.ScreenCenterY + 32), config[j].Button, config[j].Text, config[j].ButtonScale, config[j].FontScale);
            }

            j = (int)Slot.MIDDLE_B;
            if (config[j].Button != NavButton.NONE)
            {
                    DrawButton(batch, new Vector2(Config.ScreenCenterX + 64,
                        Config.ScreenCenterY + 32), config[j].Button, config[j].Text, config[j].ButtonScale, config[j].FontScale);
            }

            j = (int)Slot.CENTER_BOTTOM;
            if (config[j].Button != NavButton.NONE)
            {
                // Same centering as START, but divides by 2.0f before truncating, and sits on the
                // bottom row at SafeAreaBottom - 48.
                int w = (int)((buttons[(int)config[j].Button].Diffuse.Width * config[j].ButtonScale + font.MeasureString(config[j].Text).X * config[j].FontScale + 16) / 2.0f);
                DrawButton(batch, new Vector2(Config.ScreenCenterX - w,
                    Config.SafeAreaBottom - 48), config[j].Button, config[j].Text, config[j].ButtonScale, config[j].FontScale);
            }

        }

        /// <summary>
        /// Each call opens and closes two batches, one alpha-blended for the icon and one for the
        /// text; the text starts half the scaled icon width plus 16 pixels right of position.
        /// </summary>
        private void DrawButton(ShaderSpriteBatch batch, Vector2 position, NavButton button, string text, float buttonScale, float fontScale)
        {
            Sprite buttonSpr = buttons[(int)button];
            batch.Begin(SpriteBlendMode.AlphaBlend);
            batch.Draw(buttonSpr.Diffuse, position, buttonSpr.Rect, buttonSpr.SpriteColor, 0.0f, buttonSpr.Origin, buttonScale, SpriteEffects.None, 0);
            batch.End();

            position.X += buttonScale * buttonSpr.Diffuse.Width / 2.0f + 16;
            batch.BeginFont(true); 
            batch.DrawString(font, position, text, Color.White,fontScale);
            batch.End();
        }
    }
}
