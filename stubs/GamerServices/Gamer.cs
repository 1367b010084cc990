// Stand-in for XNA's signed-in gamers (Microsoft.Xna.Framework.GamerServices), which MonoGame
// doesn't hold. There is no Xbox LIVE here: one local profile is signed in on the first
// controller, not to LIVE, so storage can be chosen for it and no purchase goes through.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Gives the profiles signed in on this machine.
    /// </summary>
    public static class Gamer
    {
        private static readonly SignedInGamerCollection _signedInGamers =
            new SignedInGamerCollection(new SignedInGamer(PlayerIndex.One));

        /// <summary>
        /// The signed-in profiles: the one local profile on the first controller.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }
    }

    /// <summary>
    /// The signed-in profiles, by position or by the controller they are signed in on.
    /// </summary>
    public class SignedInGamerCollection
    {
        private readonly List<SignedInGamer> _gamers;

        internal SignedInGamerCollection(params SignedInGamer[] gamers)
        {
            _gamers = new List<SignedInGamer>(gamers);
        }

        /// <summary>
        /// How many profiles are signed in.
        /// </summary>
        public int Count
        {
            get { return _gamers.Count; }
        }

        /// <summary>
        /// The profile at this position; throws past the end, as a list does.
        /// </summary>
        public SignedInGamer this[int index]
        {
            get { return _gamers[index]; }
        }

        /// <summary>
        /// The profile signed in on this controller, or null where none is.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return _gamers.Find(g => g.PlayerIndex == index); }
        }
    }

    /// <summary>
    /// A local profile, signed in on one controller but never to LIVE.
    /// </summary>
    public class SignedInGamer
    {
        private readonly PlayerIndex _playerIndex;
        private readonly GamerPrivileges _privileges = new GamerPrivileges();

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            _playerIndex = playerIndex;
        }

        /// <summary>
        /// The controller the profile is signed in on.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        /// <summary>
        /// Always false: there is no Xbox LIVE here.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return false; }
        }

        /// <summary>
        /// What the profile may do.
        /// </summary>
        public GamerPrivileges Privileges
        {
            get { return _privileges; }
        }
    }

    /// <summary>
    /// A local profile's privileges.
    /// </summary>
    public class GamerPrivileges
    {
        /// <summary>
        /// Always false: a profile off LIVE can't buy content.
        /// </summary>
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }
}
