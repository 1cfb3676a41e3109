/*
 * Holds the program-wide shared state as static fields: the game, input controller, sprite batch,
 * fish sprite catalogue, audio, the shared fish list and the state manager with every game screen.
 * Init must run before anything reads these fields; it builds each screen, registers it under its
 * state key and switches to the logo screen. Save and Load use a single stream in a fixed order,
 * sprite data first and then high scores. The DeviceReady, LoadData and SaveData flags mark when a
 * load or save is pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace FishHunter
{
    public class GameObjectPool
    {
        public static GameStateManager StateManager;
        public static ShaderSpriteBatch SpriteBatch;
        public static Microsoft.Xna.Framework.Game Game;
        public static List<Fish> fishPool;
        public static AudioManager Audio;
        public static Controller ctrl;        
        public static Microsoft.Xna.Framework.PlayerIndex PadIndex;

        //Save\Load
        public static bool DeviceReady = false;
        /// <summary>
        /// Set by ReLoad and cleared at the end of Load, whether or not reading succeeded.
        /// </summary>
        public static bool LoadData = false;
        /// <summary>
        /// Raised when a save is wanted (StatePlay.OnEnd sets it) and cleared by Save after
        /// writing.
        /// </summary>
        public static bool SaveData = false;
        public static string SAVE_NAME = "FishHunter.save";

        public static FishSprites.SpeciesType SelectedType;
        public static int SelectedIndex;
        public static Color SelectedColor;
        public static FishSprites Sprites;
        /// <summary>
        /// Track names picked at random by NextSong; each string is passed unchanged to
        /// Audio.LoadSong.
        /// </summary>
        public static String[] songs = 
        {
            "Beach Party",
            "Chee Zee Beach",
            "B-Roll (ska)",
            "B-Roll",
            "Stealth Groover"
        };

        
        public static void Init(Microsoft.Xna.Framework.Game _game)
        {
            Game = _game;

            ctrl = new ControllerPad(Game);
            SpriteBatch = new ShaderSpriteBatch(Config.device, Config.content);
            Sprites = new FishSprites();
            // GetTotalMemory(true) forces a full collection and waits for it; the returned byte
            // count is discarded, so the call is made only for its collection.
            System.GC.GetTotalMemory(true);
            StateManager = new GameStateManager();
            StateManager.Add(GAME_STATES.LOGO, new StateLogo());
            StateManager.Add(GAME_STATES.HELP, new StateHelp());
            StateManager.Add(GAME_STATES.PLAY, new StatePlay());
            StateManager.Add(GAME_STATES.DEATH_MATCH, new StatePlayDeathMatch());
            StateManager.Add(GAME_STATES.COOPMODE, new StatePlayCoopMatch());
            StateManager.Add(GAME_STATES.CATALOG, new StateFishCatalog());
            StateManager.Add(GAME_STATES.HISCORE, new StateHiScore());
            StateManager.Add(GAME_STATES.AQUARIUM, new StateAquarium());
            StateManager.Add(GAME_STATES.CREDITS, new StateCredits());
            StateManager.Add(GAME_STATES.START, new StateStart());
            StateManager.Add(GAME_STATES.MENU, new StateMenu());
            System.GC.GetTotalMemory(true);
            StateManager.Add(GAME_STATES.BUY_SCREEN, new StateBuyInfo());
            // The logo screen is the active state once Init returns.
            StateManager.ChangeState(GAME_STATES.LOGO);
            fishPool = new List<Fish>();
            
        }

        public static void NextSong()
        {
            // A new generator is made on each call; the index runs from 0 to songs.Length - 1, so
            // 0 to 4 for the five names.
            SRandom rnd = new SRandom();
            Audio.LoadSong(songs[rnd.Next(songs.Length)], true);
        }

        public static void ReLoad()
        {
            // Marks the device usable and requests that saved data be read.
            DeviceReady = true;
            LoadData = true;
        }

        /// <summary>
        /// Load game data.
        /// </summary>
        public static void Load(StreamReader r)
        {
            // Any exception while reading is swallowed: sections read before the failure stay
            // loaded, later ones are untouched, the stream is left open and LoadData is still
            // cleared below.
            try
            {
                //FISH_TAG    | DATA...
                //HISCORE_TAG | DATA...
                Stream file = r.BaseStream;

                // The read order must match Save: sprite data first, then high scores, both from
                // the same underlying stream.
                Sprites.Load(file);

                StateHiScore st = (StateHiScore)StateManager.getState(GAME_STATES.HISCORE);
                st.Load(file);

                // Closes the reader's underlying stream directly; this is skipped if an earlier
                // step threw.
                file.Close();
            }
            catch (Exception)
            {
            }

            LoadData = false;
        }

        /// <summary>
        /// Save game data.
        /// </summary>
        public static void Save(StreamWriter w)
        {
            // Unlike Load, nothing here is caught, so if writing throws, SaveData stays set.
            Stream file = w.BaseStream;

            // Written in the same order Load reads it back.
            Sprites.Save(file);

            StateHiScore st = (StateHiScore)StateManager.getState(GAME_STATES.HISCORE);
            st.Save(file);

            file.Close();
            SaveData = false;
        }          
    }
}
