// Stand-in for Xbox LIVE (Microsoft.Xna.Framework.GamerServices), a sign-in and billing service
// that cannot be had here. It answers unpaid: IsTrialMode returns SimulateTrialMode, which starts
// true and which only a test sets false. Nobody is signed in and the Guide opens nothing, so a
// purchase never completes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }

    public class GamerProfile
    {
        public Texture2D GamerPicture;
    }

    public abstract class Gamer
    {
        private static readonly ReadOnlyCollection<SignedInGamer> signedInGamers =
            new ReadOnlyCollection<SignedInGamer>(new List<SignedInGamer>());

        public string Gamertag;
        private readonly GamerProfile profile = new GamerProfile();

        public static ReadOnlyCollection<SignedInGamer> SignedInGamers
        {
            get { return signedInGamers; }
        }

        public GamerProfile GetProfile()
        {
            return profile;
        }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex;
        public bool IsSignedInToLive;

#pragma warning disable CS0067 // nobody signs in to the stand-in, so these are never raised
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore CS0067
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer;
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer;
    }
}
