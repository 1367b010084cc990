using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace HeadBanger
{
    /// <summary>
    /// Drawable health meter for the game
    /// </summary>
    public class HealthMeter : Drawable
    {
        Texture2D _tex;

        /// <summary>
        /// Initializes the HealthMeter
        /// </summary>
        /// <param name="position"></param>
        public HealthMeter(Vector2 position) : base(position)
        {
            LoadContent();
        }

        /// <summary>
        /// Loads the texture
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            _tex = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/health");
        }

        /// <summary>
        /// Draws the HealthMeter
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // The source width follows health. At 60 health, a 200-pixel texture shows 120 pixels.
            HeadBangerGame.SpriteBatch.Draw(_tex, this.Position2D,
                new Rectangle(0, 0, (int)(_tex.Width * (HeadBangerGame.Player.Health / 100f)), _tex.Height), Color.White);
        }
    }
}
