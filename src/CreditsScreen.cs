/*
 * Shows a credits roll that scrolls up over a background image while a music cue plays, then
 * returns to the title state. Initialize loads the texture, adds a back-button hint, places the
 * roll just below the screen and starts the cue. Update moves the roll up with elapsed time and
 * requests the title state on Back or B, or once the roll has scrolled past its end. Draw lays the
 * lines out top to bottom from the current offset, and Dispose stops the cue immediately so the
 * music does not outlive the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public class CreditsScreen : Screen
    {
        /// <summary>
        /// Screen y of the first credit line; after Initialize it only decreases.
        /// </summary>
        float _y;
        /// <summary>
        /// Kept so Dispose can stop the credits music; it stays null until Initialize runs.
        /// </summary>
        Microsoft.Xna.Framework.Audio.Cue _cue;

        Texture2D _background;

        /// <summary>
        /// Draw stacks the entries in array order, and the array length feeds the end-of-roll test
        /// in Update. Empty Regular entries act as blank spacer rows.
        /// </summary>
        CreditLine[] _credits = new CreditLine[]
        {
            new CreditLine(CreditLine.LineType.Heading, "Head Banger"),
            new CreditLine(CreditLine.LineType.Regular, "     © 2008 Quabelor Entertainment"),
            new CreditLine(CreditLine.LineType.Regular, ""),
            
            new CreditLine(CreditLine.LineType.Heading, "Visit us on the web at"),
            new CreditLine(CreditLine.LineType.Regular, "     www.quabelor.example"),
            new CreditLine(CreditLine.LineType.Regular, ""),

            new CreditLine(CreditLine.LineType.Heading, "Questions or Concerns?  Email us!"),
            new CreditLine(CreditLine.LineType.Regular, "     headbanger@quabelor.example"),
            new CreditLine(CreditLine.LineType.Regular, ""),

            new CreditLine(CreditLine.LineType.Heading, "Programmer"),
            new CreditLine(CreditLine.LineType.Regular, "     Sam Rivers (sam@quabelor.example)"),
            new CreditLine(CreditLine.LineType.Regular, ""),

            new CreditLine(CreditLine.LineType.Heading, "Artist"),
            new CreditLine(CreditLine.LineType.Regular, "     Pat Morgan (pat@quabelor.example)"),
            new CreditLine(CreditLine.LineType.Regular, ""),

            new CreditLine(CreditLine.LineType.Heading, "Music/Sound"),
            new CreditLine(CreditLine.LineType.Regular, "     Chris Lane (chris@quabelor.example)"),
            new CreditLine(CreditLine.LineType.Regular, ""),

            new CreditLine(CreditLine.LineType.Heading, "Game Design/Testing"),
            new CreditLine(CreditLine.LineType.Regular, "     Jordan Hale (jordan@quabelor.example)"),
            new CreditLine(CreditLine.LineType.Regular, "     Taylor Reed (taylor@quabelor.example)"),
            new CreditLine(CreditLine.LineType.Regular, ""),

            new CreditLine(CreditLine.LineType.Heading, "Special Thanks"),
            new CreditLine(CreditLine.LineType.Regular, "     Casey Brooks"),
            new CreditLine(CreditLine.LineType.Regular, "     Robin Fields")
        };

        public CreditsScreen(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            LoadContent();

            Drawables.Add(new ButtonLabel(new Vector2(940, 596), ButtonType.Button_B, ":Back"));

            // Starts one font line below the bottom edge, so the roll scrolls in from off screen.
            // For example, with ScreenHeight 720 and FontHeight 20, _y starts at 740.
            _y = HeadBangerGame.ScreenHeight + HeadBangerGame.FontHeight;

            // Uses GetCue rather than PlayCue because this cue needs a handle that Dispose can
            // stop.
            _cue = AudioHelper.GetCue("Credits");
            _cue.Play();

            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // Guarded because Dispose can run before Initialize has set the cue.
            if (_cue != null)
                _cue.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);

            base.Dispose(disposing);
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            _background = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/credits");
        }

        public override void Update(GameTime gameTime)
        {
            // 0.1 pixel per real millisecond; _y keeps the fraction, so short frames still move it.
            _y -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds * 0.10f);

            // The end test uses entry count × font height × 1.3. With 25 entries and FontHeight 20
            // the threshold is -650, while the roll is 8×30 + 17×20 = 580 pixels tall, so it has
            // fully passed the top by then. Back and B come from CurrentState, so they trigger
            // only on the frame they are pressed.
            if (InputHelper.CurrentState.Back || InputHelper.CurrentState.B || _y < -(_credits.Length * HeadBangerGame.FontHeight * 1.3f))
            {
                // The same MenuBack sound plays whether the player leaves or the roll runs out.
                AudioHelper.PlayCue(SoundEffect.MenuBack);
                HeadBangerGame.NewGameState = GameState.Title;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // A local copy steps down through the lines, so the field keeps the roll's top
            // position between frames.
            float y = _y;
            // Immediate mode draws in call order, so the text lands over the background.
            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            HeadBangerGame.SpriteBatch.Draw(_background, Vector2.Zero, Color.White);

            for (int i = 0; i < _credits.Length; ++i)
            {
                switch (_credits[i].Type)
                {
                    case CreditLine.LineType.Heading:
                        // Headings are drawn yellow at 1.5× scale and advance y by 1.5 font
                        // heights to match their drawn height; regular lines advance by one.
                        HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, _credits[i].Line, new Vector2(250, y), Color.Yellow, 0, Vector2.Zero, 1.5f, SpriteEffects.None, 1);
                        y += HeadBangerGame.FontHeight * 1.5f;
                        break;
                    case CreditLine.LineType.Regular:
                        HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, _credits[i].Line, new Vector2(250, y), Color.White);
                        y += HeadBangerGame.FontHeight;
                        break;
                }
            }

            // Called while the batch is still open, so the Drawables that Screen.Draw visits can
            // use the shared SpriteBatch without their own Begin and End.
            base.Draw(gameTime);
            HeadBangerGame.SpriteBatch.End();
        }

        /// <summary>
        /// One row of the roll: its style and its text.
        /// </summary>
        private struct CreditLine
        {
            public enum LineType
            {
                Heading,
                Regular
            }

            public LineType Type;
            public string Line;

            public CreditLine(LineType type, string line)
            {
                Type = type;
                Line = line;
            }
        }
    }
}
