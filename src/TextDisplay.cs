/*
 * Shows one image banner at a time, chosen by a TextType value, which shrinks to nothing over one
 * second. SetDisplayType picks the banner and records the current game time. Update clears it back
 * to None once a second has passed since then. Draw scales the banner about its centre by how much
 * of that second is left. The constructor loads the images once, one per TextType value from 1
 * upward.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace HeadBanger
{
    class TextDisplay : Drawable
    {
        public TextDisplay(Vector2 position) : base(position) 
        {
            LoadContent();
        }

        /// <summary>
        /// Loads Content 
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            // Slot 0 is left empty. Each path uses the name of the TextType member whose value is
            // i.
            for (int i = 1; i < _texs.Length; i++)
                _texs[i] = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/" + (TextType)i);
        }

        /// <summary>
        /// Updates the text display
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Sets timer on text draw
            if (gameTime.TotalGameTime.TotalSeconds - _startTime > 1 && _displayType != TextType.None)
                _displayType = TextType.None;
        }

        /// <summary>
        /// Draws the current text texture
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            Texture2D tex;

            switch (_displayType)
            {
                case TextType.None:
                    return;
                default:
                    tex = _texs[(int)_displayType];
                    break;
            }

            // Scale falls linearly from 1: 0.25 s after SetDisplayType it is 0.75. Update drops
            // the banner before the scale can go below 0.
            float scale = (float)(1 - (gameTime.TotalGameTime.TotalSeconds - _startTime));
            HeadBangerGame.SpriteBatch.Draw(tex, this.Position2D, null, Color.White, 0.0f,
                new Vector2(tex.Width / 2, tex.Height / 2), scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Sets the text to draw
        /// </summary>
        /// <param name="textType"></param>
        /// <param name="gameTime"></param>
        public void SetDisplayType(TextType textType, GameTime gameTime)
        {
            _displayType = textType;
            // Calling this again restarts the one-second timer, so the banner returns to full
            // size.
            _startTime = (float)gameTime.TotalGameTime.TotalSeconds;
        }

        TextType _displayType;
        float _startTime;

        /// <summary>
        /// One slot per TextType value, indexed by the value cast to int.
        /// </summary>
        Texture2D[] _texs = new Texture2D[5];
    }
}
