#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace HeadBanger
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class HeadBangerGame : Game
    {
        private InputHelper _inputHelper = new InputHelper();
        private SafeAreaOverlay safeAreaOverlay;
        private Screen _currentScreen;
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;

        public static int FontHeight = 28;

        public static ContentManager ContentManager;
        public static Player Player = new Player();
        public static Settings Settings = new Settings();

        private static GraphicsDeviceManager _graphics;

        public static GraphicsDeviceManager Graphics
        {
            get { return HeadBangerGame._graphics; }
        }

        public static GameState NewGameState;
        private GameState _gameState;

        public static SpriteBatch SpriteBatch;
        public static SpriteFont Font;
        public static Camera Camera;

        public static bool DemoMode = false;

        public HeadBangerGame()
        {
            Components.Add(new GamerServicesComponent(this));

            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = ScreenWidth;
            _graphics.PreferredBackBufferHeight = ScreenHeight;
            _graphics.GraphicsProfile = GraphicsProfile.Reach;
            _graphics.PreferMultiSampling = true;
            // MonoGame asks for 32 samples, which few displays offer; 4 is offered nearly everywhere.
            _graphics.PreparingDeviceSettings += (s, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;

            ContentManager = new ContentManager(Services);

            // Variable time step: every per-frame movement in the game scales by elapsed real time
            // instead.
            IsFixedTimeStep = false;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            if (Settings.FullScreen)
                ToggleFullScreen();
            SetGameState(GameState.Quabelor);
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            Font = ContentManager.Load<SpriteFont>("Content/Fonts/Font");
            SpriteBatch = new SpriteBatch(_graphics.GraphicsDevice);

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            ContentManager.Unload();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Back plus Start together quits from any screen.
            if (InputHelper.CurrentState.Back && InputHelper.CurrentState.Start)
                Exit();



            AudioHelper.Update();

            _inputHelper.Update(gameTime);

            // While the window is inactive during play, audio is updated a second time this frame.
            if (!IsActive && _gameState == GameState.Game)
                AudioHelper.Update();

            // Screens request changes through the static NewGameState; the switch happens here,
            // between frames, so the old screen finishes its own Update first.
            if (NewGameState != _gameState)
            {
                SetGameState(NewGameState);
            }

            base.Update(gameTime);
        }

        public void SetFullScreen(bool full)
        {
            if (full)
            {
                var adapter = _graphics.GraphicsDevice.Adapter;
                _graphics.PreferredBackBufferWidth = adapter.CurrentDisplayMode.Width;
                _graphics.PreferredBackBufferHeight = adapter.CurrentDisplayMode.Height;
            }
            else
            {
                _graphics.PreferredBackBufferWidth = ScreenWidth;
                _graphics.PreferredBackBufferHeight = ScreenHeight;
            }
            // Changing only the preferred size does not leave or enter full screen; the toggle is
            // done only when the mode really differs.
            if (full != Graphics.IsFullScreen)
                Graphics.ToggleFullScreen();
        }

        public void ToggleFullScreen()
        {
            PresentationParameters pp = _graphics.GraphicsDevice.PresentationParameters;
            if (pp.IsFullScreen)
            {
                SetFullScreen(false);
            }
            else
            {
                SetFullScreen(true);
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            _graphics.GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        public void SetGameState(GameState state)
        {
            // The old screen is removed and disposed before the new one is built, so only one
            // screen component ever exists.
            _gameState = state;

            if (_currentScreen != null)
            {
                Components.Remove(_currentScreen);
                _currentScreen.Dispose();
                _currentScreen = null;
            }

            switch (state)
            {
                case GameState.Quabelor:
                    _currentScreen = new GSLogoScreen(this);
                    break;
                case GameState.Title:
                    _currentScreen = new TitleScreen(this);
                    break;
                case GameState.Options:
                    _currentScreen = new OptionsScreen(this);
                    break;
                case GameState.Credits:
                    _currentScreen = new CreditsScreen(this);
                    break;
                case GameState.MusicSelect:
                    _currentScreen = new MusicSelectScreen(this);
                    break;
                case GameState.Game:
                    _currentScreen = new GameScreen(this);
                    break;
                case GameState.Stats:
                    _currentScreen = new StatsScreen(this);
                    break;
                // Exit leaves no screen; the null check below skips adding one.
                case GameState.Exit:
                    Exit();
                    break;
                default:
                    throw new Exception("Undefined state: " + state);
            }
            if (_currentScreen != null)
                Components.Add(_currentScreen);

        }

        /// <summary>
        /// Opens the marketplace for the active controller's profile; returns false whenever a
        /// sign-in prompt, message box or already open guide blocks it.
        /// </summary>
        public bool HandlePurchase()
        {
            if (Guide.IsVisible)
            {
                return false;
            }
            if (Gamer.SignedInGamers.Count == 0)
            {
                Guide.ShowSignIn(1, true);
                return false;
            }
            // The controller number is used as an index into the signed-in list, which may be
            // shorter, so an out-of-range lookup is caught and treated as no gamer.
            int i = InputHelper.ActiveController.HasValue ? (int)InputHelper.ActiveController.Value : 0;
            SignedInGamer signedInGamer = null;
            try
            {
                signedInGamer = Gamer.SignedInGamers[i];
            }
            catch (Exception)
            {
            }
            if (signedInGamer == null || !signedInGamer.IsSignedInToLive)
            {
                Guide.BeginShowMessageBox((PlayerIndex)i, "Sign In", "You must sign into Xbox Live to continue", new string[] { "OK" }, 0, MessageBoxIcon.Error, null, null);
                return false;
            }
            if (!signedInGamer.Privileges.AllowPurchaseContent)
            {
                Guide.BeginShowMessageBox((PlayerIndex)i, "Cannot Purchase Content", "The profile signed into Xbox Live is not allowed to purchase content.", new string[] { "OK" }, 0, MessageBoxIcon.Error, null, null);
                return false;
            }
            Guide.ShowMarketplace(signedInGamer.PlayerIndex);
            return true;
        }

        public static Microsoft.Xna.Framework.Storage.StorageDevice StorageDevice = null;
        public static bool CheckedStorage = false;
    }
}
