// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent, which MonoGame
// doesn't hold: there is no Xbox LIVE here, so the component pumps nothing.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The game adds it so that gamer services run; here there is nothing to run.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        /// <summary>
        /// Creates the component for the game.
        /// </summary>
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
