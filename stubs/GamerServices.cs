// Stand-in for Xbox Live (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have
// and which can't be reached here. It answers as a machine with no Xbox Live: the game is a
// trial, nobody is signed in, the Guide is never open, and the store and messages only print
// what they were asked. A test may sign a gamer in, or make the game full, by its own call.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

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
        /// <summary>
        /// Unpaid: true unless a test sets it.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace (stand-in) for " + player + ": nothing is bought.");
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Message (stand-in) from " + player + ", not sent: " + text);
        }
    }

    public enum GamerPrivilegeSetting
    {
        Blocked,
        FriendsOnly,
        Everyone
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; set; }
        public GamerPrivilegeSetting AllowCommunication { get; set; }
    }

    public class Gamer
    {
        /// <summary>
        /// Empty: nobody is signed in unless a test adds a gamer.
        /// </summary>
        public static List<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>();
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; set; }
        public bool IsSignedInToLive { get; set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }
}
