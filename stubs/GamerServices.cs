// Stand-in for the Xbox LIVE sign-in service (Microsoft.Xna.Framework.GamerServices), which
// MonoGame does not have. Only the members the game calls. Each of the four pads has a signed-in
// local profile that is not a guest; the Guide is never shown. A profile signs out only when a
// test calls SignedInGamer.SignOut, and a fresh local profile then takes that pad.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index] ??= new SignedInGamer(index); }
            internal set { gamers[(int)index] = value; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; }

        public bool IsGuest
        {
            get { return false; }
        }

        internal SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
        }

        public static void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = SignedInGamers[index];
            SignedInGamers[index] = null;
            SignedOut?.Invoke(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; }

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
