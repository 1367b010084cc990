/*
 * Options menu that toggles rumble and guitar mode in HeadBangerGame.Settings and returns to the
 * title screen. Update reads input each frame: Up and Down move the selection within the three
 * items, and Left, Right or A flip the selected setting or leave. B or Back leave from any item.
 * Leaving writes the settings to the storage device when one has been chosen, then sets the game
 * state to Title. Draw renders the background, the shared drawables and the three lines, with the
 * selected line in red.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace HeadBanger
{
    public class OptionsScreen : Screen
    {
        /// <summary>
        /// Order matches the drawn lines; Up and Down stop at the first and last value.
        /// </summary>
        enum MenuItem
        {
            Rumble = 0,
            GuitarMode,
            Exit
        }

        static int MenuX = 500;
        static int MenuY = 300;

        MenuItem _selection;
        Vector2 _arrowPosition;
        Texture2D _background;

        public OptionsScreen(Game game)
            : base(game)
        {
            _arrowPosition = new Vector2(MenuX - 60, MenuY + 7);
        }

        public override void Initialize()
        {
            LoadContent();
            Drawables.Add(new ButtonLabel(new Vector2(950, 596), ButtonType.Button_A, ":Select"));
            Drawables.Add(new ButtonLabel(new Vector2(128, 596), ButtonType.Button_B, ":Back"));
            Drawables.Add(new ButtonLabel(new Vector2(600, 596), ButtonType.DPad_LeftRight, ":Change"));

            // Red frame around the menu lines.
            Drawables.Add(new TextBox(new Vector2(MenuX - 20,MenuY - 10),new Vector2(350,200), Color.Red));
        }
        protected override void LoadContent()
        {
            base.LoadContent();

            _background = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/options");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (InputHelper.CurrentState.Back || InputHelper.CurrentState.B)
            {
                ExitAndSave();
            }

            if (InputHelper.CurrentState.Up)
            {
                if (_selection > MenuItem.Rumble)
                {
                    AudioHelper.PlayCue(SoundEffect.MenuUpDown);
                    _arrowPosition = new Vector2(_arrowPosition.X, _arrowPosition.Y - HeadBangerGame.FontHeight);
                    _selection--;
                }
            }

            if (InputHelper.CurrentState.Down)
            {
                if (_selection < MenuItem.Exit)
                {
                    AudioHelper.PlayCue(SoundEffect.MenuUpDown);
                    _arrowPosition = new Vector2(_arrowPosition.X, _arrowPosition.Y + HeadBangerGame.FontHeight);
                    _selection++;
                }

            }

            // Left and Right both toggle rather than step, because each setting has only two
            // values.
            if (InputHelper.CurrentState.Left || InputHelper.CurrentState.Right || InputHelper.CurrentState.A)
            {
                AudioHelper.PlayCue(SoundEffect.MenuUpDown);
                switch (_selection)
                {
                    case MenuItem.Exit:
                        ExitAndSave();
                        break;
                    case MenuItem.Rumble:
                        HeadBangerGame.Settings.Rumble = !HeadBangerGame.Settings.Rumble;
                        break;
                    case MenuItem.GuitarMode:
                        HeadBangerGame.Settings.GuitarMode = !HeadBangerGame.Settings.GuitarMode;
                        break;
                }
            }
        }

        void ExitAndSave()
        {
            Save();
        }
        public override void Draw(GameTime gameTime)
        {
            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            HeadBangerGame.SpriteBatch.Draw(_background, Vector2.Zero, Color.White);

            base.Draw(gameTime);

            // Heading drawn 80 pixels above the first line at 1.5 scale.
            HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, "Options", new Vector2(MenuX - 50, MenuY - 80), Color.Yellow, 0, Vector2.Zero, 1.5f, SpriteEffects.None, 1.0f);
            
            // Sets FontHelper's line position to MenuY before the three lines are drawn.
            FontHelper.YPosition = MenuY;

            FontHelper.DrawLine("Rumble: " + ToOnOff(HeadBangerGame.Settings.Rumble), MenuX, 1.0f, _selection == MenuItem.Rumble ? Color.Red : Color.White);
            FontHelper.DrawLine("Guitar Mode: " + ToOnOff(HeadBangerGame.Settings.GuitarMode), MenuX, 1.0f, _selection == MenuItem.GuitarMode ? Color.Red : Color.White);
            FontHelper.DrawLine("Back", MenuX, 1.0f, _selection == MenuItem.Exit ? Color.Red : Color.White);
            
            HeadBangerGame.SpriteBatch.End();
        }

        void Save()
        {
            // A failed save is swallowed, so leaving still plays the back sound and returns to the
            // title.
            try
            {
                // With no device selected, the save is skipped.
                if (HeadBangerGame.StorageDevice != null)
                {
                    HeadBangerGame.Settings.Save(HeadBangerGame.StorageDevice, "settings.xml");
                }
            }
            catch (Exception) { }
            
            AudioHelper.PlayCue(SoundEffect.MenuBack);
            HeadBangerGame.NewGameState = GameState.Title;
        }

        string ToOnOff(bool val)
        {
            return val ? "On" : "Off";
        }

    }
}
