/*
 * Tracks one local player slot: its index, shown name, picture, signed-in gamer and the shared
 * controller. The constructor sets defaults and subscribes to the static SignedIn and SignedOut
 * events. Each handler ignores gamers on other indexes; sign-in swaps in the gamertag and profile
 * picture, while sign-out restores the slot icon and a Player N name. cState and pState read this
 * index from the controller.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace FishHunter
{
    public class PlayerInstance
    {
        public PlayerIndex Index;
        Gamer gamer;
        Controller Pad;
        public string PlayerName;
        public Texture2D Picture;

        public PlayerInstance(PlayerIndex pIndex,string _name,Game game)
        {
            PlayerName = _name;
            Index = pIndex;
            Pad = GameObjectPool.ctrl;
            // PlayerIndex.One is 0, so the first slot loads IconP1.
            Picture = Config.content.Load<Texture2D>("IconP"+((int)pIndex+1));
            SignedInGamer.SignedIn += new System.EventHandler<SignedInEventArgs>(SignInHandler);
            SignedInGamer.SignedOut += new System.EventHandler<SignedOutEventArgs>(SignOutHandler);
        }

        public void Dispose()
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handlers added in the constructor; without it the static events keep the instance
            // reachable and its handlers running.
            SignedInGamer.SignedIn -= new System.EventHandler<SignedInEventArgs>(SignInHandler);
            SignedInGamer.SignedOut -= new System.EventHandler<SignedOutEventArgs>(SignOutHandler);
        }

        public void SignInHandler(object obj,SignedInEventArgs arg)
        {
            if (arg.Gamer!=null)
                if (arg.Gamer.PlayerIndex == Index)
                {
                    gamer = arg.Gamer;
                    Picture = gamer.GetProfile().GamerPicture;
                    PlayerName = gamer.Gamertag;
                }
        }
        public void SignOutHandler(object obj, SignedOutEventArgs arg)
        {
            if (arg.Gamer != null)
            {
                if (arg.Gamer.PlayerIndex == Index)
                {
                    gamer = null;
                    Picture = Config.content.Load<Texture2D>("IconP" + ((int)Index + 1));
                    // This default name is built here, while the constructor uses the name it is
                    // given.
                    PlayerName = "Player "+((int)Index+1);
                }
            }
        }

                
        public bool SignedIn
        {
            get
            {
                // Asks the live sign-in list rather than the gamer field.
                foreach (SignedInGamer g in SignedInGamer.SignedInGamers)
                {
                    if (g.PlayerIndex == Index)
                        return true;
                }
                return false;
            }
        }

        public Controller Controller
        {
            get
            {
                return Pad;
            }
        }
        public GamePadState cState
        {
            get
            {
                return Pad.getCurrentGamePadState(Index);
            }
        }
        public GamePadState pState
        {
            get
            {
                return Pad.getPreviousGamePadState(Index);
            }
        }
        public Gamer GetGamer
        {
            get
            {
                return gamer;
            }
        }
        

        /// <summary>
        /// Updates the current player
        /// </summary>
        /// <param name="gt"></param>
        public void Update(float gt)
        {

        }
    }

}
