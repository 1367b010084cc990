/*
 * Draws a coloured frame from four textures: a top-left corner piece mirrored into the other three
 * corners, stretched bars for the edges and a stretched fill for the inside. Position is the outer
 * top-left corner, and size is the inner area, which begins one corner width and height in from
 * Position. Draw must run inside an open SpriteBatch Begin/End pair and skips everything when
 * Visible is false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace HeadBanger
{
    class TextBox : Drawable
    {
        private Vector2 _size;
        private Color _color;

        private Texture2D _verticalBar;
        private Texture2D _horizontalBar;
        private Texture2D _corner;
        private Texture2D _background;

        public TextBox(Vector2 position, Vector2 size, Color color)
            : base(position)
        {
            _size = size;
            _color = color;
            LoadContent();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            _verticalBar = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/TextBox/vertical_bar");
            _horizontalBar = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/TextBox/horizontal_bar");
            _corner = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/TextBox/ul_corner");
            _background = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/TextBox/bg");
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible) return;

            base.Draw(gameTime);

            // The left and right bars span the inner height; the right one starts at Position.X +
            // size.X + corner width, just past the inner area.
            HeadBangerGame.SpriteBatch.Draw(_verticalBar, new Rectangle((int)Position.X, (int)Position.Y + _corner.Height, _verticalBar.Width, (int)_size.Y), _color);
            HeadBangerGame.SpriteBatch.Draw(_verticalBar, new Rectangle((int)Position.X + (int)_size.X + _corner.Width, (int)Position.Y + _corner.Height, _verticalBar.Width, (int)_size.Y), _color);
            // With a 10x10 corner, Position (480, 290) and size (350, 220), the top bar runs from
            // x 490 to 840 at y 290, and the bottom bar sits at y 520.
            HeadBangerGame.SpriteBatch.Draw(_horizontalBar, new Rectangle((int)Position.X + _corner.Width, (int)Position.Y, (int)_size.X, _horizontalBar.Height), _color);
            HeadBangerGame.SpriteBatch.Draw(_horizontalBar, new Rectangle((int)Position.X + _corner.Width, (int)Position.Y + (int)_size.Y + _corner.Height, (int)_size.X, _horizontalBar.Height), _color);
            HeadBangerGame.SpriteBatch.Draw(_corner, Position2D, _color);
            // The same corner texture is flipped to face each of the other three corners.
            HeadBangerGame.SpriteBatch.Draw(_corner, new Vector2(Position2D.X + _size.X + _corner.Width, Position2D.Y), null, _color, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            HeadBangerGame.SpriteBatch.Draw(_corner, new Vector2(Position2D.X, Position2D.Y + _corner.Height + _size.Y), null, _color, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
            HeadBangerGame.SpriteBatch.Draw(_corner, new Vector2(Position2D.X + _size.X + _corner.Width, Position2D.Y + _corner.Height + _size.Y), null, _color, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, 0);
            HeadBangerGame.SpriteBatch.Draw(_background, new Rectangle((int)Position.X + _corner.Width, (int)Position.Y + _corner.Height, (int)_size.X, (int)_size.Y), _color);
        }
    }
}
