#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;
#endregion

namespace HeadBanger
{
    /// <summary>
    /// Debug overlay shading the four borders outside the title-safe area; a draw order of 1000
    /// puts it above other components.
    /// </summary>
    public class SafeAreaOverlay : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;
        private Texture2D dummyTexture;

        public SafeAreaOverlay(Game game)
            : base(game)
        {
            this.DrawOrder = 1000;
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);

            // Create a dummy texture, so we can 'draw' with rectangle
            this.dummyTexture = new Texture2D(this.GraphicsDevice, 1, 1);
            // A single white pixel stretched to each rectangle and tinted gives solid filled
            // boxes.
            this.dummyTexture.SetData(new Color[] { Color.White });
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = this.GraphicsDevice.Viewport;

            Rectangle titleSafeArea = viewport.TitleSafeArea;
            int rightSide = viewport.X + viewport.Width;
            int bottomSide = viewport.Y + viewport.Height;

            // the safe area is a rectangle, that is inside of the viewport
            // we need to calculate the borders as rectangles too

            // Left border
            Rectangle left = new Rectangle(viewport.X, viewport.Y,
                titleSafeArea.X - viewport.X, viewport.Height);

            // Right border
            Rectangle right = new Rectangle(titleSafeArea.Right, viewport.Y,
                rightSide - titleSafeArea.Right, viewport.Height);

            // Top border
            Rectangle top = new Rectangle(titleSafeArea.Left, viewport.Y,
                titleSafeArea.Width, titleSafeArea.Top - viewport.Y);

            // Bottom border
            Rectangle bottom = new Rectangle(titleSafeArea.Left, titleSafeArea.Bottom,
                 titleSafeArea.Width, bottomSide - titleSafeArea.Bottom);

            // use a nice red color to draw it
            // we need a little transparent that we see the tv/monitor borders too.
            Color color = new Color(Color.Red, 0.5f);

            spriteBatch.Begin();

            // draw the titlesafe area
            spriteBatch.Draw(dummyTexture, left, color);
            spriteBatch.Draw(dummyTexture, right, color);
            spriteBatch.Draw(dummyTexture, top, color);
            spriteBatch.Draw(dummyTexture, bottom, color);

            spriteBatch.End();
        }
    }
}
