/*
 * Shows the help screen as three pages, controls, instructions and game play rules, drawn over the
 * live underwater scene inherited from StatePlayCommon. page.Index picks both the page drawn and
 * the labels put on the navigation bar, and every page change rebuilds the bar through one of the
 * three Navi methods. Update keeps the background fish pool filled, moves between pages on the
 * left and right of the D-pad and returns to the menu on B. Draw renders the scene first and then
 * puts page text, images and the navigation bar on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FishHunter
{
    public class StateHelp : StatePlayCommon
    {
        /// <summary>
        /// Texture shown behind the labels of the controls page.
        /// </summary>
        Texture2D screen;
        /// <summary>
        /// Picture on the instructions page; its width also positions the pictures on the game play
        /// rules page.
        /// </summary>
        Texture2D info;
        Texture2D multiInfo;
        Texture2D guiInfo;
        /// <summary>
        /// Current page: index 0 is controls, 1 instructions, 2 game play rules.
        /// </summary>
        ElementList page;
        NavigationBar navigation;
        /// <summary>
        /// Controller that supplies the pressed-button checks in Update; it is updated once per
        /// frame before those checks.
        /// </summary>
        Controller controllerOne;
        
        public StateHelp()
        {
        }

        // ***************************************************************
        // * Initialize() - Called by reflection from state manager.
        // ***************************************************************
        public override void Initialize()
        {
            base.Initialize();

            // NAVI BAR
            navigation = new NavigationBar(Fonts.MenuFont);
            navigation.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);
            navigation.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.A, "Play again", 0.35f, 0.5f);
            
            controllerOne = new ControllerPad(GameObjectPool.Game);
            // All four page textures are loaded here, so none of the Draw methods can run before
            // Initialize.
            screen = Config.content.Load<Texture2D>("help");
            info = Config.content.Load<Texture2D>("fishSizeInfo");
            multiInfo = Config.content.Load<Texture2D>("multiDotInfo");
            guiInfo = Config.content.Load<Texture2D>("guiInfo");
            // page is only created here, so later visits begin on whatever page Index holds at
            // that time.
            page = new ElementList(3, 3, 0);
            navigation = new NavigationBar(Fonts.MenuFont);
        }

        /// <summary>
        /// Bar for the first page: only forward and back, with slot ONE emptied so a label left by
        /// another page is cleared.
        /// </summary>
        void NaviControls()
        {
            navigation.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);
            navigation.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.DPAD_RIGHT, "Instructions", 0.5f, 0.5f);
            navigation.SetEmptySlot(NavigationBar.Slot.ONE);
        }

        /// <summary>
        /// Middle page, so both directions are offered.
        /// </summary>
        void NaviInstructions()
        {
            navigation.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);
            navigation.SetSlot(NavigationBar.Slot.ONE, NavigationBar.NavButton.DPAD_LEFT, "Controls", 0.5f, 0.5f);
            navigation.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.DPAD_RIGHT, "Game play rules", 0.5f, 0.5f);
        }

        /// <summary>
        /// Last page: slot TWO is emptied because there is no page further right.
        /// </summary>
        void NaviMultiInstructions()
        {
            navigation.SetSlot(NavigationBar.Slot.THREE, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);
            navigation.SetSlot(NavigationBar.Slot.ONE, NavigationBar.NavButton.DPAD_LEFT, "Instructions", 0.5f, 0.5f);
            navigation.SetEmptySlot(NavigationBar.Slot.TWO);
        }

        // ***************************************************************
        // * OnStart() - Called when the state manager changes to this
        // *              state.
        // ***************************************************************
        public override void OnStart()
        {
            base.OnStart();
            // Rebuilds the bar from page.Index on every entry to this state, since OnStart does
            // not reset the page.
            switch (page.Index)
            {
                case 0:
                    NaviControls();
                    break;
                case 1:
                    NaviInstructions();
                    break;
                case 2:
                    NaviMultiInstructions();
                    break;
            }
        }

        // ***************************************************************
        // * Update() - Called once per frame.
        // ***************************************************************
        public override void Update(float gt)
        {
            base.Update(gt);

            // The controller must be updated before the pressed checks below so they see this
            // frame's input.
            controllerOne.Update(gt);
            
            // add fish if when needed
            List<Fish> pool = GameObjectPool.fishPool;
            // Adds at most one fish per frame until the shared pool holds 25, so the background
            // refills gradually after fish are removed.
            if (pool.Count < 25)
            {
                FishSprites.SpeciesType t = sprites.RandomSpecies();
                int f = sprites.RandomFish(t);
                // random.Next(5) gives 0 to 4, so the fourth argument is one of 0.2, 0.3, 0.4, 0.5
                // or 0.6.
                Fish fish = new Fish(t, sprites.GetSpecies(t), f, 0.2f + random.Next(5) * 0.1f, 1.0f);
                pool.Add(fish);
            }

            // CHECK BUTTONS
            if (controllerOne.IsButtonState(Buttons.DPadLeft, ButtonStateExt.Pressed))
            {
                // Up is called only while Index is above zero, so pressing left on the first page
                // does nothing and plays no sound.
                if (page.Index > 0)
                {
                    GameObjectPool.Audio.PlaySound("MenuSelectItem");
                    page.Up();
                    // Once the page has changed, the bar is rebuilt for the new index so its
                    // labels always match the page shown.
                    switch (page.Index)
                    {
                        case 0:
                            NaviControls();
                            break;
                        case 1:
                            NaviInstructions();
                            break;
                        case 2:
                            NaviMultiInstructions();
                            break;
                    }
                }
            }
            else if (controllerOne.IsButtonState(Buttons.DPadRight, ButtonStateExt.Pressed))
            {
                // Down is called only while Index is below page.To, which bounds the right-hand
                // end.
                if (page.Index < page.To)
                {
                    GameObjectPool.Audio.PlaySound("MenuSelectItem");
                    page.Down();
                    switch (page.Index)
                    {
                        case 0:
                            NaviControls();
                            break;
                        case 1:
                            NaviInstructions();
                            break;
                        case 2:
                            NaviMultiInstructions();
                            break;
                    }
                }
            }
            else if (controllerOne.IsButtonState(Buttons.B, ButtonStateExt.Pressed))
            {
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
                // B leaves from any page; the current page index is not reset, so it carries over
                // to the next visit.
                StateManager.ChangeState(GAME_STATES.MENU);
            }
            
        }

        // ***************************************************************
        // * Draw() - Called once per frame 
        // ***************************************************************
        public override void Draw()
        {
            base.Draw();

            // The scene layer is cleared to transparent first so only fish, bubbles and DNA end up
            // in the captured image.
            Config.device.Clear(Color.TransparentBlack);

            sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);
            bubbles.Draw(GameObjectPool.SpriteBatch);
            dna.Draw(GameObjectPool.SpriteBatch);

            // Copies what has been drawn so far into backbuffer; the following clear to black then
            // lets the map and effect rebuild the frame using that capture and the map mask, so
            // this order must stay.
            Config.device.ResolveBackBuffer(backbuffer);
            Config.device.Clear(Color.Black);
            Map.Draw(GameObjectPool.SpriteBatch, WaterColor.pulserColor);
            effect.Draw(GameObjectPool.SpriteBatch, Map.GetMask, backbuffer, Vector2.Zero, WaterColor.pulserColor, 1f, 3f);

            // Particle systems, plants and messages are drawn after the composite so they are not
            // affected by the effect pass.
            blood.Draw();
            bubbleParticle.Draw();
            bones.Draw();
            dnaParticles.Draw();

            Map.DrawPlants(GameObjectPool.SpriteBatch, WaterColor.pulserColor, plantType);
            GameObjectPool.SpriteBatch.BeginFont(true);
            MessagePool.Draw(GameObjectPool.SpriteBatch, Vector2.Zero);
            GameObjectPool.SpriteBatch.End();
            MessagePool.DrawInfoBars();

            // The page is drawn after the whole scene so its text and pictures sit on top.
            switch (page.Index)
            {
                case 0:
                    DrawControls(GameObjectPool.SpriteBatch);
                    break;
                case 1:
                    DrawInstructions(GameObjectPool.SpriteBatch);
                    break;
                case 2:
                    DrawMultiInfo(GameObjectPool.SpriteBatch);
                    break;
            }

            // The navigation bar is drawn last to stay above the page content.
            navigation.Draw(GameObjectPool.SpriteBatch);
        }

        /// <summary>
        /// Draws the instructions page: a title, text blocks and the fish size picture, with labels
        /// placed at fixed coordinates for the 1280 by 720 layout. Each text group runs in its own
        /// BeginFont and End pair, and the picture in an alpha-blended pair, so they overlap in the
        /// order drawn.
        /// </summary>
        void DrawInstructions(ShaderSpriteBatch batch)
        {
            Color c = Color.SeaShell;
            float scale = 0.45f;

            batch.BeginFont(true);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.ScreenCenterX, Config.SafeAreaTop + 32), "INSTRUCTIONS", c, 1f, ShaderSpriteBatch.Align.Center);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 64, Config.SafeAreaTop + 80), "Hey Player ! You're here to learn how to play, aren't ya ? In this game, there is one rule - eat\nsmaller fish or be eaten by a bigger one. Remember - size matters. But don't be fooled by fish length.\nOnly body height is important, fish body lenght merely gives mobility. So, be careful before you decide\nto eat other fish. Or you will be eaten.", c, scale);
            batch.End();

            batch.Begin(SpriteBlendMode.AlphaBlend);
            // The picture starts a quarter of its own width right of centre, so a wider texture
            // moves further right.
            batch.Draw(info, new Vector2(Config.ScreenCenterX + info.Width / 4, 170), Color.White);
            batch.End();

            batch.BeginFont(true);
            // These labels use fixed screen coordinates matched to the picture's artwork; changing
            // the picture or its position means moving them too.
            batch.DrawString(Fonts.MenuFont, new Vector2(1035, 208), "Body height !", c, 0.4f, ShaderSpriteBatch.Align.TopLeft);
            batch.DrawString(Fonts.MenuFont, new Vector2(1035 - 175, 245), "Smaller", c, 0.4f, ShaderSpriteBatch.Align.Center);
            batch.DrawString(Fonts.MenuFont, new Vector2(1035 - 55, 245), "Bigger", c, 0.4f, ShaderSpriteBatch.Align.Center);
            batch.End();

            batch.BeginFont(true);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 64, 200), "When you eat, you grow, but also become fat - it means\nyou have short body and your mobility is bad as\nhell. You're an easy prey then. When you swim, you \nget fit and also better performance. Catch air bubbles to load boost and collect DNA to\nunlock new species. Try to find how to make score combo... Oh, and Skalmar fish... it's a bonus\none. It breaks the rules above. What it means ? Try to find yourself.", c, scale);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.ScreenCenterX, 365), "GAME MODES", c, scale + 0.3f, ShaderSpriteBatch.Align.Center);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 64, 400), "SINGLE - you can play any unlocked fish. Collect DNA and points. Sounds easy ? It is...\n\nEVOLVE - Here it all begins - you start with simple fish and evolve to bigger one. You grow and \nevolve to conquer the ocean depths. Be the hero, your score goes to hiscore list.\nAre you good enough ?\n\nCO-OP - When you are bored or frustrated, you can play with your friend in evolve mode. Here you\ncan show your friend how noob he or she is. Get better score and prove who is the better one.\n\nDEATH MATCH - All ends here. Don't take prisoners, be agressive and don't feel guilty. Eat your\nfriends' fish and be an ultimate predator in the water. Remember - the smarter one wins.", c, scale);
            batch.End();
        }

        /// <summary>
        /// Draws the game play rules page: a description for each game mode plus two pictures, with
        /// labels for the on-screen bar placed at fixed coordinates around the picture.
        /// </summary>
        void DrawMultiInfo(ShaderSpriteBatch batch)
        {
            Color c = Color.SeaShell;
            float scale = 0.45f;

            batch.BeginFont(true);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.ScreenCenterX, Config.SafeAreaTop + 32), "GAME PLAY RULES", c, 1f, ShaderSpriteBatch.Align.Center);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 32, Config.SafeAreaTop + 80), "DEATH MATCH\n\n10 rounds. Up to four players. Eat other players' fish. You get points:\n +1 - for eating non player fish\n +5 - when other player dies (non-player death)\n+20 - for eating other player's fish.\n\nIf your fish has a yellow dot on its body, it means \nthere is one player fish smaller than you, ready to be eaten.\nWhen you have two dots, two smaller fish are in the ocean. Use this marker to estimate your timing.\nThe Round lasts until only one player remains alive. Every player has three lives in each round\nand loses them when his or her level goes below 1. Level decreases when player hits larger non-player fish.", c, scale);
            batch.End();

            batch.Begin(SpriteBlendMode.AlphaBlend);
            // Placed using the width of the instructions picture, not its own, so both pictures
            // depend on that texture's size.
            batch.Draw(multiInfo, new Vector2(Config.ScreenCenterX - info.Width / 3 + 48, 150), Color.White);
            batch.End();

            batch.BeginFont(true);
            // Score, lives, level, boost and progress labels are fixed positions matched to the
            // multiInfo picture.
            batch.DrawString(Fonts.MenuFont, new Vector2(1070, 65 - 12), "Score", c, 0.5f, ShaderSpriteBatch.Align.BottomRight);
            batch.DrawString(Fonts.MenuFont, new Vector2(1070 + 55, 65 + 20), "Lives", c, 0.5f, ShaderSpriteBatch.Align.Left);
            batch.DrawString(Fonts.MenuFont, new Vector2(1070 + 55 + 48, 65 + 58), "Level", c, 0.5f, ShaderSpriteBatch.Align.Left);
            batch.DrawString(Fonts.MenuFont, new Vector2(1050 + 95, 65 + 89), "Boost", c, 0.5f, ShaderSpriteBatch.Align.TopLeft);
            batch.DrawString(Fonts.MenuFont, new Vector2(1050 - 20, 65 + 81), "Level progress", c, 0.5f, ShaderSpriteBatch.Align.Right);
            batch.End();

            batch.BeginFont(true);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 32, Config.SafeAreaTop + 350), "CO-OP\n\n10 rounds. Up to four players. Main aim is to get points and DNA. You get points for eating\nnon-player fish. Players cannot eat each other. Every player has one life per round which ends\nwhen one player remains alive. Player loses life when he or she is eaten by large non-player fish.", c, scale);
            batch.End();

            batch.Begin(SpriteBlendMode.AlphaBlend);
            // Also positioned from the instructions picture's width, here to the right of centre.
            batch.Draw(guiInfo, new Vector2(Config.ScreenCenterX + info.Width - 32, 50), Color.White);
            batch.End();

            batch.BeginFont(true);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.SafeAreaLeft + 32, Config.SafeAreaTop + 480), "EVOLVE\n\nOne life. One chance. You start with basic fish and\nevolve every level to higher species. You can evolve\nonly to unlocked fish. Score is saved on HiScore table.\nGet DNA to unlock other species.", c, scale);
            batch.End();

            batch.BeginFont(true);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.ScreenCenterX + 64, Config.SafeAreaTop + 480), "SINGLE\n\nOne life. You can choose your fish. Get DNA to \nunlock other species. Score is not saved\non HiScore table.", c, scale);
            batch.End();
        }

        /// <summary>
        /// Draws the controls page: the full-screen controls picture first, then labels at fixed
        /// coordinates that sit beside the parts of the picture they name. Left-side labels are
        /// right-aligned and right-side labels left-aligned, so each text grows away from the
        /// picture.
        /// </summary>
        void DrawControls(ShaderSpriteBatch batch)
        {
            Color c = Color.SeaShell;
            float scale = 0.5f;

            // The picture is drawn before the label batch starts so all labels appear on top of
            // it.
            batch.DrawScreen(screen);
            batch.BeginFont(true);
            batch.DrawString(Fonts.MenuFont, new Vector2(Config.ScreenCenterX, Config.SafeAreaTop + 64), "CONTROLS", c, 1f, ShaderSpriteBatch.Align.Center);
            batch.DrawString(Fonts.MenuFont, new Vector2(247, 145), "Next song", c, scale, ShaderSpriteBatch.Align.TopRight);
            batch.DrawString(Fonts.MenuFont, new Vector2(253, 246), "Music volume", c, scale, ShaderSpriteBatch.Align.TopRight);
            batch.DrawString(Fonts.MenuFont, new Vector2(296, 378), "Move fish", c, scale, ShaderSpriteBatch.Align.TopRight);
            batch.DrawString(Fonts.MenuFont, new Vector2(944, 151), "Use boost", c, scale, ShaderSpriteBatch.Align.TopLeft);
            batch.DrawString(Fonts.MenuFont, new Vector2(944, 277), "Toggle fish glow", c, scale, ShaderSpriteBatch.Align.TopLeft);
            batch.DrawString(Fonts.MenuFont, new Vector2(944, 318), "Show player position", c, scale, ShaderSpriteBatch.Align.TopLeft);
            batch.DrawString(Fonts.MenuFont, new Vector2(909, 441), "Back to menu", c, scale, ShaderSpriteBatch.Align.TopLeft);
            batch.DrawString(Fonts.MenuFont, new Vector2(800, 562), "Choice / Play again", c, scale, ShaderSpriteBatch.Align.Right);
            batch.DrawString(Fonts.MenuFont, new Vector2(646, 513), "Pause / Back to menu", c, scale, ShaderSpriteBatch.Align.Right);
            batch.End();
        }
    }
}
