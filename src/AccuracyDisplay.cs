/*
 * Shows a rating image for the latest hit, shrinking about its centre, plus the combo count while
 * a rating is up. SetDisplayType starts a showing and records its start time, and Update clears it
 * half a second later. The texture array is indexed by the enum's integer value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public enum AccuracyType
    {
        None,
        Perfect,
        Great,
        Good,
        Almost,
        Missed
    }

    class AccuracyDisplay : Drawable
    {
        Texture2D[] _texs = new Texture2D[6];
        AccuracyType _displayType;
        private float _startTime;
        public AccuracyDisplay(Vector2 position)
            : base(position)
        {
            LoadContent();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Starts at 1 because None is never drawn; each remaining enum name doubles as the
            // asset file name.
            for (int i = 1; i < _texs.Length; i++)
            {
                _texs[i] = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/Accuracy/" + (AccuracyType)i);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Measured from the game time captured in SetDisplayType.
            if (gameTime.TotalGameTime.TotalSeconds - _startTime > 0.5f && _displayType != AccuracyType.None)
            {
                _displayType = AccuracyType.None;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (_displayType != AccuracyType.None)
            {
                Texture2D tex = _texs[(int)_displayType];
                // Scale is 2 minus the seconds elapsed, so it falls from 2 to about 1.5 before
                // Update clears it; the centre origin keeps it centred on Position2D.
                HeadBangerGame.SpriteBatch.Draw(tex,Position2D,null,Color.White,0,new Vector2(tex.Width/2,tex.Height/2),2-(float)(gameTime.TotalGameTime.TotalSeconds-_startTime),SpriteEffects.None,0f);
                if (HeadBangerGame.Player.Combo > 0)
                {
                    HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, HeadBangerGame.Player.Combo + " Combo", new Vector2(HeadBangerGame.ScreenWidth / 2, 360), Color.White, 0, HeadBangerGame.Font.MeasureString(HeadBangerGame.Player.Combo + " Combo") / 2f, 1, SpriteEffects.None, 0f);
                }
            }
        }

        public void SetDisplayType(AccuracyType displayType, GameTime gameTime)
        {
            _displayType = displayType;
            _startTime = (float)gameTime.TotalGameTime.TotalSeconds;
        }
    }
}
