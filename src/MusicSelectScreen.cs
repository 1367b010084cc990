using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace HeadBanger
{
    /// <summary>
    /// Song picker; locked songs are shown but cannot be started, and purchase is offered while in
    /// trial mode.
    /// </summary>
    public class MusicSelectScreen : Screen
    {
        private readonly MusicList _musicList = new MusicList(new Vector2(100, 360));

        private Texture2D _background;
        private ButtonLabel _buttonPurchase;
        private bool _trial;

        public MusicSelectScreen(Game game)
            : base(game)
        {
            _trial = Guide.IsTrialMode;
            RefreshMusicList();
            _buttonPurchase = new ButtonLabel(new Vector2(940, 550), ButtonType.Button_X, ":Purchase");
            Drawables.Add(_buttonPurchase);
            Drawables.Add(new ButtonLabel(new Vector2(940, 596), ButtonType.Button_A, ":Select"));
            Drawables.Add(new ButtonLabel(new Vector2(128, 596), ButtonType.Button_B, ":Back"));
            Drawables.Add(new ButtonLabel(new Vector2(500, 596), ButtonType.DPad_LeftRight, ":Choose Song"));
            Drawables.Add(new TextBox(new Vector2(536, 500), new Vector2(200, 80), Color.Red));
        }

        private void RefreshMusicList()
        {
            _musicList.Clear();
            _musicList.Add(new MusicSelectItem(new Sequence("Content\\Sequences\\groovytoon.seq"), false));
            _musicList.Add(new MusicSelectItem(new Sequence("Content\\Sequences\\darkfuse.seq"), false));
            _musicList.Add(new MusicSelectItem(new Sequence("Content\\Sequences\\metalhead.seq"), _trial));
            _musicList.Add(new MusicSelectItem(new Sequence("Content\\Sequences\\sos.seq"), _trial));
            _musicList.SelectedIndex = 0;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            _background = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/musicselect");
        }

        public override void Update(GameTime gameTime)
        {
            // Trial state can change while this screen is open (after a purchase), so the list is
            // rebuilt to unlock songs; this also resets the selection to the first song.
            if (_trial != Guide.IsTrialMode)
            {
                _trial = Guide.IsTrialMode;
                RefreshMusicList();
            }
            if (InputHelper.CurrentState.Left)
            {
                AudioHelper.PlayCue(SoundEffect.MenuUpDown);
                _musicList.MoveLeft(gameTime);
            }
            if (InputHelper.CurrentState.Right)
            {
                AudioHelper.PlayCue(SoundEffect.MenuUpDown);
                _musicList.MoveRight(gameTime);
            }
            // A locked song swallows Select silently; only the purchase prompt tells the player
            // why.
            if ((InputHelper.CurrentState.Start || InputHelper.CurrentState.A) && !_musicList.Selected.Locked)
            {
                // Holding Up on the raw pad while selecting starts the song in demo mode.
                HeadBangerGame.DemoMode = InputHelper.RawState.Up;
                _musicList.StopPreview();
                AudioHelper.PlayCue(SoundEffect.MenuEnter);
                HeadBangerGame.Player.Sequence = _musicList.Selected.Sequence;
                HeadBangerGame.NewGameState = GameState.Game;
            }
            if (InputHelper.CurrentState.Back || InputHelper.CurrentState.B)
            {
                _musicList.StopPreview();
                AudioHelper.PlayCue(SoundEffect.MenuBack);
                HeadBangerGame.NewGameState = GameState.Title;
            }
            _musicList.Update(gameTime);
            // Read every frame so the purchase label disappears as soon as the full game is
            // bought.
            _buttonPurchase.Visible = Guide.IsTrialMode;
            if (InputHelper.CurrentState.X)
            {
                (Game as HeadBangerGame).HandlePurchase();
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Begin and End wrap all drawing here, including the base screen's drawables, so they
            // share one batch.
            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            HeadBangerGame.SpriteBatch.Draw(_background, Vector2.Zero, Color.White);
            _musicList.Draw(gameTime);

            base.Draw(gameTime);

            FontHelper.YPosition = 530;
            FontHelper.DrawLine("BPM: " + _musicList.Selected.Sequence.BPM, HeadBangerGame.ScreenWidth / 2, 1, 0,
                                Color.White, Alignment.Centered);
            // The shown length drops 3 seconds from MusicLength; e.g. 185 becomes 182, shown as
            // 3:02.
            FontHelper.DrawLine("Length: " + (_musicList.Selected.Sequence.MusicLength - 3) / 60 + ":" +
                                string.Format("{0:00}", ((_musicList.Selected.Sequence.MusicLength - 3) % 60)),
                                HeadBangerGame.ScreenWidth / 2, 1, 0, Color.White, Alignment.Centered);

            if (Guide.IsTrialMode)
            {
                HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, "Purchase full game to play all songs!",
                                                      new Vector2(354, 150), Color.White);
            }

            HeadBangerGame.SpriteBatch.End();
        }
    }
}
