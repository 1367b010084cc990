/*
 * Draws the player's score as white text at this drawable's position each frame.
 */
#region
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace HeadBanger
{
    class ScoreDisplay : Drawable
    {
        public ScoreDisplay(Vector2 position)
            : base(position)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, "Score: " + HeadBangerGame.Player.Score, Position2D, Color.White);
        }
    }
}
