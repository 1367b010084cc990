/*
 * Title screen and the ButtonLabel drawable it and the options menu use. The screen opens on a
 * "Press Start" prompt with the title image zooming down from triple size. The first Start or A
 * reveals a four-item menu, and later presses pick an item by setting HeadBangerGame.NewGameState.
 * Once the menu is revealed and the active controller has a signed-in profile, it asks for a
 * storage device and loads saved settings in the callback. The title music cue plays from
 * Initialize until Dispose stops it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace HeadBanger
{
    class TitleScreen : Screen
    {
        /// <summary>
        /// Order matches the drawn lines and bounds Up and Down movement.
        /// </summary>
        enum MenuItem
        {
            Start = 0,
            Options,
            Credits,
            Exit
        }

        static int MenuX = 500;
        static int MenuY = 520;


        string _version;
        float _scale = 3f;
        MenuItem _selection;
        Vector2 _arrowPosition;
        Texture2D _arrow;
        Cue _cue;
        Texture2D _title;
        ButtonLabel _purchaseButton;

        /// <summary>
        /// False until the first Start or A; it gates menu movement, the storage prompt and which
        /// text Draw shows.
        /// </summary>
        bool _started = false;

        TextBox _tb;

        public TitleScreen(Game game)
            : base(game)
        {
            _version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Arrow sits 60 pixels left of the text, slightly below the top line.
            _arrowPosition = new Vector2(MenuX - 60,MenuY + 7);
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            _arrow = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/selectarrow");
            _title = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/title");
        }

        public override void Initialize()
        {
            _purchaseButton = new ButtonLabel(new Vector2(940, 550), ButtonType.Button_X, ":Purchase");
            Drawables.Add(_purchaseButton);

            Drawables.Add(new ButtonLabel(new Vector2(940, 596), ButtonType.Button_A, ":Select"));
            Drawables.Add(new ButtonLabel(new Vector2(128, 596), ButtonType.DPad_UpDown, ":Choose"));

            // Frame around the menu, hidden until the menu is revealed.
            _tb = new TextBox(new Vector2(_arrowPosition.X-10, MenuY-4), new Vector2(380, 127), Color.Red);
            Drawables.Add(_tb);
            _tb.Visible = false;
            _cue = AudioHelper.GetCue("Title");
            _cue.Play();
            // Clears the active controller; the storage check in Update waits until
            // ActiveController has a value again.
            InputHelper.ActiveController = null;
            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (_cue != null)
            {
                // Stops the title music at once when the screen is disposed.
                _cue.Stop(AudioStopOptions.Immediate);
            }

            base.Dispose(disposing);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!HeadBangerGame.CheckedStorage && !Guide.IsVisible)
            {
                if (InputHelper.ActiveController.HasValue)
                {
                    // Needs a signed-in profile on the active controller and the menu already
                    // revealed.
                    if (Gamer.SignedInGamers[InputHelper.ActiveController.Value] != null && _started)
                    {
                        try
                        {
                            // Set before the selector is shown, so it stays set even if the call
                            // throws, and Update does not prompt again.
                            HeadBangerGame.CheckedStorage = true;
                            Guide.BeginShowStorageDeviceSelector(InputHelper.ActiveController.Value, GetDevice, null);
                        }
                        catch (GuideAlreadyVisibleException) { }
                    }
                }
            }

        
            if (_started)
            {
                if (InputHelper.CurrentState.Up)
                {
                    if (_selection > MenuItem.Start)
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
            }

            if ((InputHelper.CurrentState.Start || InputHelper.CurrentState.A))
            {
                AudioHelper.PlayCue(SoundEffect.MenuEnter);

                // The press that reveals the menu does not also select an item, because selection
                // runs only in the else branch.
                if (!_started)
                {
                    _tb.Visible = true;
                    _started = true;
                }
                else
                {
                    switch (_selection)
                    {
                        case MenuItem.Start:
                            HeadBangerGame.NewGameState = GameState.MusicSelect;
                            break;
                        case MenuItem.Options:
                            HeadBangerGame.NewGameState = GameState.Options;
                            break;
                        case MenuItem.Credits:
                            HeadBangerGame.NewGameState = GameState.Credits;
                            break;
                        case MenuItem.Exit:
                            HeadBangerGame.NewGameState = GameState.Exit;
                            break;
                    }
                }
            }

            // Shrinks the title by 0.2 per frame: from 3 it reaches about 1 after ten frames, and
            // the else snaps it to exactly 1 once it is no longer above 1.
            if(_scale > 1)
            {
                _scale -= 0.2f;
            }
            else
            {
                _scale = 1f;
            }
            // Purchase label is visible only in trial mode.
            _purchaseButton.Visible = Guide.IsTrialMode;
            if(InputHelper.CurrentState.X)
            {
                ((HeadBangerGame)Game).HandlePurchase();
            }
        }


        public override void Draw(GameTime gameTime)
        {

            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            // Centre origin placed at half the image size, so the zoom happens about the image
            // centre and the image settles at the top-left corner at scale 1.
            HeadBangerGame.SpriteBatch.Draw(_title, new Vector2(_title.Width / 2, _title.Height / 2), null, Color.White, 0f, new Vector2(_title.Width / 2, _title.Height / 2), _scale, SpriteEffects.None, 1.0f);

            base.Draw(gameTime);

            if (!_started)
            {
                // Prompt centred horizontally, 80 pixels below where the menu lines start.
                FontHelper.YPosition = MenuY+80;
                FontHelper.DrawLine("Press Start", HeadBangerGame.ScreenWidth / 2, 2, 0, Color.White, Alignment.Centered);
            }
            else
            {
                FontHelper.YPosition = MenuY;
                FontHelper.DrawLine("Start", MenuX, 1.0f, _selection == MenuItem.Start ? Color.Red : Color.White);
                FontHelper.DrawLine("Options", MenuX, 1.0f, _selection == MenuItem.Options ? Color.Red : Color.White);
                FontHelper.DrawLine("Credits", MenuX, 1.0f, _selection == MenuItem.Credits ? Color.Red : Color.White);
                FontHelper.DrawLine("Return to Arcade", MenuX, 1.0f, _selection == MenuItem.Exit ? Color.Red : Color.White);

                HeadBangerGame.SpriteBatch.Draw(_arrow, _arrowPosition, Color.White);
            }

            HeadBangerGame.SpriteBatch.End();
        }

        void GetDevice(IAsyncResult result)
        {
            // Runs as the selector's callback; a null device or a failed load leaves the current
            // settings in place.
            HeadBangerGame.StorageDevice = Guide.EndShowStorageDeviceSelector(result);
            try
            {
                if (HeadBangerGame.StorageDevice != null)
                {
                    HeadBangerGame.Settings = HeadBangerGame.Settings.Load(HeadBangerGame.StorageDevice, "settings.xml");
                }
            }
            catch (Exception) { }


        }

    }
    /// <summary>
    /// Button image with optional text to its right; the image file is chosen by the ButtonType
    /// name.
    /// </summary>
    class ButtonLabel:Drawable
    {
        Texture2D _tex;
        string _text;
        Vector2 _textPosition;
        ButtonType _type;
        public ButtonLabel(Vector2 position,ButtonType buttonType,string text):base(position)
        {
            _text = text;
            _type = buttonType;
            LoadContent();
            // Text starts at the image's right edge, 8 pixels lower, so the texture must be loaded
            // before this line.
            _textPosition = new Vector2(position.X + _tex.Width, position.Y + 8);
        }
        public override void LoadContent()
        {
            base.LoadContent();
            _tex = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/Gamepad/" + _type.ToString());
        }

        public override void Draw(GameTime gameTime)
        {
            // Hidden labels draw nothing; the title screen hides its purchase label outside trial
            // mode.
            if (!Visible)
                return;
            HeadBangerGame.SpriteBatch.Draw(_tex,Position2D,Color.White);
            if(_text != null)
                HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font,_text,_textPosition,Color.White);
        }
    }
}
