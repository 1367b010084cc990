using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    /// <summary>
    /// Startup logo: fades in while the sound cue plays, then fades out and hands over to the title
    /// screen.
    /// </summary>
    class GSLogoScreen : Screen
    {
        private Texture2D _logo;
        private int _colorValue;
        private int _colorScale = 1;
        private Cue _cue;
        private int _updateCount;

        public GSLogoScreen(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
            _cue = AudioHelper.GetCue("Quabelor");
            _cue.Play();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            _logo = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/quabelor");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The first ten or so frames are skipped before checking the cue, since it may not
            // report playing straight after Play; A or Start skips ahead at once.
            if (_updateCount++ > 10 && !_cue.IsPlaying || InputHelper.CurrentState.A || InputHelper.CurrentState.Start)
            {
                _colorScale = -20;
            }
            if (_colorScale != 0)
                _colorValue += _colorScale + gameTime.ElapsedGameTime.Milliseconds/10;
            // Reaching black ends the screen; the state change is picked up by the game's next
            // Update.
            if (_colorValue <= 0)
            {
                _colorValue = 0;
                _colorScale = 0;
                _cue.Stop(AudioStopOptions.Immediate);
                HeadBangerGame.NewGameState = GameState.Title;

            }
            else if (_colorValue > 255)
            {
                _colorValue = 255;
                _colorScale = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            HeadBangerGame.SpriteBatch.Draw(_logo, Vector2.Zero,
                                            new Color((byte)_colorValue, (byte)_colorValue, (byte)_colorValue));
            base.Draw(gameTime);
            HeadBangerGame.SpriteBatch.End();
        }
    }

}
