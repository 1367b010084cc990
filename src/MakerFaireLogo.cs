/*
 * A Drawable that shows one texture at its 2D position, loading it from the shared content manager
 * as soon as it is constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    class MakerFaireLogo : Drawable
    {
        Texture2D _tex;

        public MakerFaireLogo(Vector2 position)
            : base(position)
        {
            // Loads at construction, so HeadBangerGame.ContentManager must already exist when this
            // object is created.
            LoadContent();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _tex = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/makerfaire");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Uses the shared SpriteBatch without calling Begin, so the caller must already have
            // an open batch, as CreditsScreen has around base.Draw.
            HeadBangerGame.SpriteBatch.Draw(_tex, Position2D, Color.White);
        }
    }
}
