using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    /// <summary>
    /// Note lane grid: four lanes with fixed stop markers at the left, incoming markers scrolling
    /// from the right edge, per-lane highlight bars and a short fire animation.
    /// </summary>
    class MarkerGrid : Drawable
    {
        private const int ButtonHeight = 44;
        private const int ButtonOffset = 11;
        private const int ButtonLeft = 128;
        private int[] _positions;
        private readonly List<Marker> _markers = new List<Marker>();
        private readonly Marker[] _stops = new Marker[4];
        private Texture2D _grid;
        private Texture2D _gridBar;
        private readonly bool[] _buttonLights = new bool[4];
        private readonly Texture2D[] _fire = new Texture2D[4];
        private double _fireTime;
        private ChannelButton _fireButton = ChannelButton.None;
        private int _fireIndex = 0;

        public MarkerGrid(Vector2 position)
            : base(position)
        {
            // Lane order is reversed by guitar mode; ChannelButton values index _positions, so A,
            // B, X and Y each map to one lane's vertical offset.
            if (HeadBangerGame.Settings.GuitarMode)
                _positions = new[] { 0, ButtonHeight, ButtonHeight*3, ButtonHeight*2 };
            else
                _positions = new[] { ButtonHeight*3, ButtonHeight*2, ButtonHeight, 0 };
            LoadContent();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _grid = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/grid");
            _gridBar = HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/gridbar");
            // Stops sit ButtonOffset above each lane line so the marker graphic is centred on the
            // bar.
            _stops[0] = new Marker(MarkerType.A, new Vector2(ButtonLeft, Position2D.Y + (_positions[0] - ButtonOffset)),
                                   Vector2.Zero);
            _stops[1] = new Marker(MarkerType.B, new Vector2(ButtonLeft, Position2D.Y + (_positions[1] - ButtonOffset)),
                                   Vector2.Zero);
            _stops[2] = new Marker(MarkerType.X, new Vector2(ButtonLeft, Position2D.Y + (_positions[2] - ButtonOffset)),
                                   Vector2.Zero);
            _stops[3] = new Marker(MarkerType.Y, new Vector2(ButtonLeft, Position2D.Y + (_positions[3] - ButtonOffset)),
                                   Vector2.Zero);

            for (int i = 0; i < _fire.Length; i++)
                _fire[i] =
                    HeadBangerGame.ContentManager.Load<Texture2D>("Content/Images/Fire/fire" + i.ToString());

            lock (_markers)
            {
                foreach (Marker marker in _markers)
                    marker.LoadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            for (int i = 0; i < _stops.Length; ++i)
                _stops[i].Update(gameTime);

            if (_fireButton != ChannelButton.None)
            {
                // The fire animation advances one frame every 80 ms; leftover time is carried so
                // slow frames keep the overall pace, and after the last frame the effect switches
                // off.
                _fireTime += gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_fireTime > 80)
                {
                    ++_fireIndex;
                    if (_fireIndex == _fire.Length)
                    {
                        _fireIndex = 0;
                        _fireButton = ChannelButton.None;
                    }
                    _fireTime = _fireTime - 80.0;
                }
            }

            // The song's timer thread adds markers while this thread walks and prunes the list,
            // so every use of it takes the list's lock.
            lock (_markers)
            {
                for (int x = 0; x < _markers.Count; ++x)
                {
                    Marker marker = _markers[x];
                    // Markers are dropped once fully past the left edge; marking first and removing
                    // after the loop keeps the index walk valid.
                    if (marker.Position.X < -64)
                    {
                        marker.IsDeleted = true;
                    }
                    else
                    {
                        marker.Update(gameTime);
                    }
                }
                _markers.RemoveAll(IsDeleted);
            }
        }

        private static bool IsDeleted(Marker m)
        {
            return m.IsDeleted;
        }

        public override void Draw(GameTime gameTime)
        {
            HeadBangerGame.SpriteBatch.Draw(_grid, Position2D, Color.White);

            for (int i = 0; i < _stops.Length; ++i)
                _stops[i].Draw(gameTime);

            if (_buttonLights[0])
                HeadBangerGame.SpriteBatch.Draw(_gridBar, new Vector2(0, Position2D.Y + _positions[0]), Color.Green);
            if (_buttonLights[1])
                HeadBangerGame.SpriteBatch.Draw(_gridBar, new Vector2(0, Position2D.Y + _positions[1]), Color.Red);
            if (_buttonLights[2])
                HeadBangerGame.SpriteBatch.Draw(_gridBar, new Vector2(0, Position2D.Y + _positions[2]), Color.Blue);
            if (_buttonLights[3])
                HeadBangerGame.SpriteBatch.Draw(_gridBar, new Vector2(0, Position2D.Y + _positions[3]), Color.Yellow);

            switch (_fireButton)
            {
                case ChannelButton.A:
                    HeadBangerGame.SpriteBatch.Draw(_fire[_fireIndex],
                                                    new Vector2(ButtonLeft, Position2D.Y + (_positions[0] - ButtonOffset)),
                                                    Color.White);
                    break;
                case ChannelButton.B:
                    HeadBangerGame.SpriteBatch.Draw(_fire[_fireIndex],
                                                    new Vector2(ButtonLeft, Position2D.Y + (_positions[1] - ButtonOffset)),
                                                    Color.White);
                    break;
                case ChannelButton.X:
                    HeadBangerGame.SpriteBatch.Draw(_fire[_fireIndex],
                                                    new Vector2(ButtonLeft, Position2D.Y + (_positions[2] - ButtonOffset)),
                                                    Color.White);
                    break;
                case ChannelButton.Y:
                    HeadBangerGame.SpriteBatch.Draw(_fire[_fireIndex],
                                                    new Vector2(ButtonLeft, Position2D.Y + (_positions[3] - ButtonOffset)),
                                                    Color.White);
                    break;

            }

            lock (_markers)
            {
                for (int i = 0; i < _markers.Count; ++i)
                {
                    if (_markers[i] != null && !_markers[i].IsDeleted)
                    {
                        _markers[i].Draw(gameTime);
                    }
                }
            }
        }

        public void Pulse(ChannelButton button, GameTime gameTime)
        {
            // The cast assumes A, B, X and Y are 0 to 3; None or any other value would index
            // outside the four-slot arrays.
            _stops[(int)button].Pulse(gameTime);
            _buttonLights[(int)button] = true;
        }

        /// <summary>
        /// Restarts the animation from the first frame even if one is already playing, so only one
        /// lane burns at a time.
        /// </summary>
        public void Fire(ChannelButton button, GameTime gameTime)
        {
            _fireTime = 0;
            _fireButton = button;
            _fireIndex = 0;
        }

        public void ChannelLightOff(ChannelButton button)
        {
            _buttonLights[(int)button] = false;
        }

        /// <summary>
        /// New markers always spawn at the right screen edge in their lane; any other button
        /// throws.
        /// </summary>
        public Marker AddMarker(ChannelButton button, Vector2 velocity)
        {
            Marker m = null;
            switch (button)
            {
                case ChannelButton.A:
                    m = new Marker(MarkerType.A,
                                   new Vector2(HeadBangerGame.ScreenWidth, Position2D.Y + (_positions[0] - ButtonOffset)), velocity);
                    lock (_markers)
                        _markers.Add(m);
                    break;
                case ChannelButton.B:
                    m = new Marker(MarkerType.B,
                                   new Vector2(HeadBangerGame.ScreenWidth, Position2D.Y + (_positions[1] - ButtonOffset)), velocity);
                    lock (_markers)
                        _markers.Add(m);
                    break;
                case ChannelButton.X:
                    m = new Marker(MarkerType.X,
                                   new Vector2(HeadBangerGame.ScreenWidth, Position2D.Y + (_positions[2] - ButtonOffset)), velocity);
                    lock (_markers)
                        _markers.Add(m);
                    break;
                case ChannelButton.Y:
                    m = new Marker(MarkerType.Y,
                                   new Vector2(HeadBangerGame.ScreenWidth, Position2D.Y + (_positions[3] - ButtonOffset)), velocity);
                    lock (_markers)
                        _markers.Add(m);
                    break;
                default:
                    throw new Exception("Invalid marker type");
            }
            return m;
        }

        public void ClearMarkers()
        {
            lock (_markers)
            {
                foreach (Marker m in _markers)
                {
                    m.IsDeleted = true;
                }
                _markers.RemoveAll(IsDeleted);
            }
        }
    }
}
