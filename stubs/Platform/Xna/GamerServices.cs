// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (removed in MonoGame): sign-in is a service of the phone.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer
    {
        public PlayerIndex PlayerIndex { get; set; }
        public bool IsSignedInToLive { get; set; }
    }

    public static class Gamer
    {
        private static readonly List<SignedInGamer> _signedInGamers = new List<SignedInGamer>();

        // No gamer is signed in on this machine.
        public static IEnumerable<SignedInGamer> SignedInGamers { get { return _signedInGamers; } }
    }
}
