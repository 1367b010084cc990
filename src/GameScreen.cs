using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;
using Microsoft.Xna.Framework.Audio;

namespace HeadBanger
{
    /// <summary>
    /// Plays one song chart. A timer thread adds note rows while the update loop scores presses,
    /// moves health and combo, and flips the stage lights on each beat.
    /// </summary>
    public class GameScreen : Screen
    {
        enum ScreenMode
        {
            Intro,
            Play,
            End
        }

        /// <summary>
        /// One chart cell. Data is true while a note still waits to be hit. Marker is the sprite
        /// made for it, or null if no sprite has been added yet.
        /// </summary>
        struct SequenceData
        {
            public bool Data;
            public Marker Marker;
        }

        bool _threadRunning = true;

        private Character _character;
        private HealthMeter _healthMeter;
        private AccuracyDisplay _accuracyDisplay;
        private Stage _stage;
        private MarkerGrid _grid;
        private TextDisplay _textDisplay;

        private Cue _cue;

        private ScriptedCamera _camera;

        /// <summary>
        /// One array per lane, in the order A, B, X, Y.
        /// </summary>
        SequenceData[][] _sequenceData = new SequenceData[4][];

        Vector3 _light1 = new Vector3(0.57f, 0.18f, 0.69f);
        Vector3 _light2 = new Vector3(0.68f, 0.66f, 0.25f);

        ScreenMode _screenMode;

        Thread _thread;

        int _index;
        int _playIndex;
        double _time;
        Vector2 _velocity;

        double _bpmTime;
        double _introTime;
        bool _lightFlag;

        int _updateWait;

        /// <summary>
        /// GameScreen constructor
        /// </summary>
        /// <param name="game"></param>
        public GameScreen(Game game) : base(game) { }

        /// <summary>
        /// Initializes the game screen
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _grid = new MarkerGrid(new Vector2(0, 72));
            Drawables.Add(_grid);

            _healthMeter = new HealthMeter(new Vector2(128, 560));
            Drawables.Add(_healthMeter);

            _accuracyDisplay = new AccuracyDisplay(new Vector2(HeadBangerGame.ScreenWidth / 2, 300));
            Drawables.Add(_accuracyDisplay);

            _textDisplay = new TextDisplay(new Vector2(HeadBangerGame.ScreenWidth / 2, 128));
            Drawables.Add(_textDisplay);

            Drawables.Add(new ScoreDisplay(new Vector2(128, 586)));

            _character = new Character(new Vector3(0, -50, 40));
            Drawables.Add(_character);
            // The character gets the lights in the opposite order to the stage. This matches the
            // non-flagged branch of the beat flip in UpdatePlayMode.
            _character.Light1 = this._light2;
            _character.Light2 = this._light1;

            _stage = new Stage(new Vector3(0, -50, 0));
            Drawables.Add(_stage);
            _stage.Light1 = this._light1;
            _stage.Light2 = this._light2;

            // This must come before InitCamera, which casts HeadBangerGame.Camera to
            // ScriptedCamera.
            HeadBangerGame.Camera = new ScriptedCamera(MathHelper.PiOver4,
                (float)HeadBangerGame.ScreenWidth / HeadBangerGame.ScreenHeight,
                1, 10000);

            InitCamera();
            // Puts the camera at the start of its curves before the first frame is drawn.
            _camera.Update();

            HeadBangerGame.Player.Reset();
            _playIndex = 0;
            _time = 0;

            if (HeadBangerGame.Player.Sequence == null)
            {
                HeadBangerGame.Player.Sequence = new Sequence("Content\\Sequences\\metalhead.seq");
            }
            
            
            _cue = AudioHelper.GetCue(HeadBangerGame.Player.Sequence.CueName);

            // Marker speed grows with tempo. For example, 150 BPM gives 0.5.
            _velocity.X = (float)HeadBangerGame.Player.Sequence.BPM / 300f;

            // The chart data is copied so that hits can clear Data without changing the Sequence.
            // Every lane is read with the row count of lane 0, so all four lanes must be at least
            // that long. Each lane ends in empty rows, as many as a marker takes to reach the stop
            // line (1152 px) and ten more, so that the timer goes on until the chart's last row has
            // passed the stop line by the rows in which it can still be hit or missed.
            for (int i = 0; i < 4; i++)
            {
                _sequenceData[i] = new SequenceData[HeadBangerGame.Player.Sequence.Channels[i].Data.Length +
                    (int)(1152 / _velocity.X / HeadBangerGame.Player.Sequence.Interval) + 10];
                for (int j = 0; j < HeadBangerGame.Player.Sequence.Channels[i].Data.Length; j++)
                {
                    _sequenceData[i][j].Data = HeadBangerGame.Player.Sequence.Channels[i].Data[j];
                }
            }

            // The thread is created here but only started when the intro ends.
            _thread = new Thread(SequenceTimer);
        }

        /// <summary>
        /// Creates markers for display at the appropriate time
        /// </summary>
        void SequenceTimer()
        {
            // Time since last beat
            float lastTime = 0;

            int timeWait = 0;

            Thread thisThread = Thread.CurrentThread;
            // Pins the timer to hardware thread 3 so that it runs next to the game loop rather
            // than on the same thread.
#if XBOX
            thisThread.SetProcessorAffinity(new int[] { 3 });
#endif

            _index = 0;
            _playIndex = 0;
            _time = 0;

            // Timing uses the wall clock rather than GameTime, so rows keep their pace whatever
            // the frame rate.
            long start = DateTime.UtcNow.Ticks;
            float currentTime;
            
            while (_threadRunning)
            {
                // Starts cue to play
                if (_time > (1152 / _velocity.X) && !_cue.IsPlaying && timeWait++ > 10)
                {
                    _playIndex = 0;
                    _cue.Play();
                    AudioHelper.Update();

                    Thread.Sleep(100);
                }
                else
                {
                    _time = (DateTime.UtcNow.Ticks - start) / (float)TimeSpan.TicksPerMillisecond;
                }
                currentTime = (DateTime.UtcNow.Ticks - start) / (float)TimeSpan.TicksPerMillisecond;

                // Play sequence when interval expires
                if ((currentTime - lastTime) > (long)HeadBangerGame.Player.Sequence.Interval && _index < _sequenceData[0].Length)
                {
                    if (_sequenceData[0][_index].Data)
                    {
                        _sequenceData[0][_index].Marker = _grid.AddMarker(ChannelButton.A, _velocity);
                    }
                    if (_sequenceData[1][_index].Data)
                    {
                        _sequenceData[1][_index].Marker = _grid.AddMarker(ChannelButton.B, _velocity);
                    }
                    if (_sequenceData[2][_index].Data)
                    {
                        _sequenceData[2][_index].Marker = _grid.AddMarker(ChannelButton.X, _velocity);
                    }
                    if (_sequenceData[3][_index].Data)
                    {
                        _sequenceData[3][_index].Marker = _grid.AddMarker(ChannelButton.Y, _velocity);
                    }
                    _index++;
                    _playIndex++;

                    // This works out to lastTime + Interval, so rows stay on a fixed grid. A late
                    // row does not push the later rows back.
                    lastTime = currentTime - (currentTime - lastTime - HeadBangerGame.Player.Sequence.Interval);
                }
            }
        }

        /// <summary>
        /// Disposes of the GameScreen
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Ends the timer loop and silences the song when the screen is dropped.
            _threadRunning = false;

            if (_cue != null)
                _cue.Stop(AudioStopOptions.Immediate);
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes Camera
        /// </summary>
        void InitCamera()
        {
            _camera = (ScriptedCamera)HeadBangerGame.Camera;

            // Keys are in milliseconds and are read against the real time ScriptedCamera builds up
            // while the song plays. Points sit at 0, 10000, 20000, 30000, 40000, 44000, 48000 and
            // 54000 ms. The last one returns to the first position.
            float time = 0;

            // One look-at point, so the camera always faces the origin.
            _camera.CurveLookAt.AddPoint(new Vector3(0, 0, 0), time);

            _camera.CurvePosition.AddPoint(new Vector3(0, 0, 275), time);
            time += 10000f;
            _camera.CurvePosition.AddPoint(new Vector3(0, 0, 200), time);
            time += 10000f;

            _camera.CurvePosition.AddPoint(new Vector3(100, -50, 300), time);
            time += 10000f;
            _camera.CurvePosition.AddPoint(new Vector3(-200, 50, 100), time);
            time += 10000f;

            _camera.CurvePosition.AddPoint(new Vector3(-80, -25, 60), time);
            time += 4000f;
            _camera.CurvePosition.AddPoint(new Vector3(150, -15, 175), time);
            time += 4000f;
            _camera.CurvePosition.AddPoint(new Vector3(0, 75, 175), time);
            time += 6000f;
            _camera.CurvePosition.AddPoint(new Vector3(0, 0, 275), time);
            time += 6000f;

            // Tangents are worked out from the points already added, so this must run after the
            // last AddPoint.
            _camera.CurvePosition.SetTangents();
            _camera.CurveLookAt.SetTangents();
        }

        /// <summary>
        /// Checks for button press
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="playIndex"></param>
        /// <param name="channel"></param>
        /// <param name="button"></param>
        void CheckButtonPress(GameTime gameTime, int playIndex, ChannelButton channel, bool button)
        {
            //use AI to play the game
            if (HeadBangerGame.DemoMode)
            {
                // The demo only tests the current row. CheckForMarker accepts any note there in
                // demo mode, so every note is scored Perfect.
                if (playIndex < 5 || !_cue.IsPlaying)
                {
                    return;
                }

                CheckForMarker(0, AccuracyType.Perfect, channel, button, gameTime);
            }
            else
            {
                // Pressing a lane animates it even when no note is there.
                if (button)
                {
                    ButtonPressAnimation(channel, gameTime);
                }

                // Below row 5 there is no row playIndex - 5 to check for misses.
                if (playIndex < 5 || !_cue.IsPlaying)
                {
                    return;
                }

                // The first offset that finds a note wins, so nearer rows win over farther ones at
                // equal or better accuracy. Rows 0 and ±1 count as Perfect, ±2 as Great, ±3 as
                // Good and ±4 as Almost.
                if (!CheckForMarker(0, AccuracyType.Perfect, channel, button, gameTime) &&
                    !CheckForMarker(1, AccuracyType.Perfect, channel, button, gameTime) &&
                    !CheckForMarker(-1, AccuracyType.Perfect, channel, button, gameTime) &&
                    !CheckForMarker(2, AccuracyType.Great, channel, button, gameTime) &&
                    !CheckForMarker(-2, AccuracyType.Great, channel, button, gameTime) &&
                    !CheckForMarker(3, AccuracyType.Good, channel, button, gameTime) &&
                    !CheckForMarker(-3, AccuracyType.Good, channel, button, gameTime) &&
                    !CheckForMarker(4, AccuracyType.Almost, channel, button, gameTime))
                {
                    CheckForMarker(-4, AccuracyType.Almost, channel, button, gameTime);
                }

                // Missed Sequence Marker
                if (_sequenceData[(int)channel][playIndex - 5].Marker != null &&
                    !_sequenceData[(int)channel][playIndex - 5].Marker.IsDeleted &&
                    _sequenceData[(int)channel][playIndex - 5].Data)
                {
                    HeadBangerGame.Player.Health -= 5;
                    HeadBangerGame.Player.Combo = 0;
                    HeadBangerGame.Player.Accuracy[(int)AccuracyType.Missed]++;
                    _sequenceData[(int)channel][playIndex - 5].Marker.IsDeleted = true;
                    _accuracyDisplay.SetDisplayType(AccuracyType.Missed, gameTime);
                    if (HeadBangerGame.Settings.Rumble)
                    {
                        InputHelper.SetVibration(0.75f, 0, 100.0);
                    }
                }
            }
        }

        /// <summary>
        /// Checks to see if there is a marker for a certain pressed button to destroy
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="accuracyType"></param>
        /// <param name="channel"></param>
        /// <param name="button"></param>
        /// <param name="gameTime"></param>
        /// <returns></returns>
        bool CheckForMarker(int offset, AccuracyType accuracyType, ChannelButton channel, bool button, GameTime gameTime)
        {
            // Check to see if there is a note still on the list
            if (_sequenceData[(int)channel][_playIndex + offset].Data)
            {
                if (HeadBangerGame.DemoMode ||
                    (!HeadBangerGame.Settings.GuitarMode && button) ||
                    ( HeadBangerGame.Settings.GuitarMode && button && ( InputHelper.CurrentState.Up || InputHelper.CurrentState.Down) ) )
                {
                    ButtonPressAnimation(channel, gameTime);
                    // The points are 100 divided by the enum's integer value. A value of 1 gives
                    // 100 and a value of 2 gives 50.
                    HeadBangerGame.Player.Score += (100 / (int)accuracyType);

                    if (_sequenceData[(int)channel][_playIndex + offset].Marker != null)
                    {
                        _sequenceData[(int)channel][_playIndex + offset].Marker.IsDeleted = true;
                    }
                    // Clearing Data stops the same note from being hit again or later counted as
                    // missed.
                    _sequenceData[(int)channel][_playIndex + offset].Data = false;
                    _sequenceData[(int)channel][_playIndex + offset].Marker = null;
                    _accuracyDisplay.SetDisplayType(accuracyType, gameTime);
                                        
                    //increment or reset combo
                    if (accuracyType == AccuracyType.Perfect ||
                        accuracyType == AccuracyType.Great)
                        HeadBangerGame.Player.Combo++;
                    else
                        HeadBangerGame.Player.Combo = 0;

                    //increment health and fire
                    if (accuracyType == AccuracyType.Perfect)
                    {
                        // Health is capped at 100 here. A miss can take it down to 0 or below.
                        HeadBangerGame.Player.Health = (int)MathHelper.Clamp(HeadBangerGame.Player.Health + 5, 0, 100);
                        _grid.Fire(channel, gameTime);
                    }

                    //increment accuracy stat
                    HeadBangerGame.Player.Accuracy[(int)accuracyType]++;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Animates the face
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="gameTime"></param>
        void ButtonPressAnimation(ChannelButton channel, GameTime gameTime)
        {
            switch (channel)
            {
                case ChannelButton.A:
                    _character.SetState(CharacterState.HeadDown);
                    break;

                case ChannelButton.B:
                    _character.SetState(CharacterState.HeadRight);
                    break;

                case ChannelButton.X:
                    _character.SetState(CharacterState.HeadLeft);
                    break;

                case ChannelButton.Y:
                    _character.SetState(CharacterState.HeadBack);
                    break;
            }

            _grid.Pulse(channel, gameTime);
        }

        /// <summary>
        /// Updates the GameScreen
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {   
            switch (_screenMode)
            {
                case ScreenMode.Intro:
                    UpdateIntroMode(gameTime);
                    break;

                case ScreenMode.Play:
                    UpdatePlayMode(gameTime);
                    break;

                case ScreenMode.End:
                    UpdateEndMode(gameTime);
                    break;
            }
            
            base.Update(gameTime);
        }

        void UpdateIntroMode(GameTime gameTime)
        {
            // The first three updates are not counted toward the 3000 ms intro.
            if (_updateWait < 3)
            {
                _updateWait++;
                return;
            }

            _introTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_introTime > 3000)
            {
                _time = 0;
                _introTime = 0;
                _screenMode = ScreenMode.Play;
                _thread.Start();
                // The timer thread starts here. This also starts the timing the song's start delay
                // is measured from.
                _threadRunning = true;
            }
        }

        void UpdatePlayMode(GameTime gameTime)
        {
            if (InputHelper.CurrentState.Back)
            {
                HeadBangerGame.NewGameState = GameState.Stats;
            }

            // The camera script only moves while the song is audible, so its timeline follows the
            // music.
            if (_cue.IsPlaying)
            {
                _camera.Update(gameTime);
            }

            // Every row of the chart has been added, and every note not hit has passed the stop line
            // by more than the five rows after which it counts as missed: the win state.
            if (_index > HeadBangerGame.Player.Sequence.Channels[0].Data.Length - 1 &&
                Array.TrueForAll(_sequenceData, lane => Array.FindLastIndex(lane, cell => cell.Data) < _playIndex - 5))
            {
                _character.SetState(CharacterState.Win);
                _screenMode = ScreenMode.End;
                _threadRunning = false;
                return;
            }
            if (HeadBangerGame.Player.Health <= 0)
            {
                _character.SetState(CharacterState.Lose);
                _screenMode = ScreenMode.End;
            }

            if (_cue.IsPlaying)
            {
                // One beat lasts 60 / BPM seconds, which is 0.5 s at 120 BPM. The overshoot is
                // carried in _bpmTime so that the flips do not drift.
                if (gameTime.ElapsedGameTime.TotalSeconds + _bpmTime > 1f / (HeadBangerGame.Player.Sequence.BPM / 60f))
                {
                    _bpmTime += gameTime.ElapsedGameTime.TotalSeconds;
                    _bpmTime -= 1f / (HeadBangerGame.Player.Sequence.BPM / 60f);

                    if (_lightFlag)
                    {
                        _stage.Light1 = this._light2;
                        _stage.Light2 = this._light1;

                        _character.Light1 = _light1;
                        _character.Light2 = _light2;
                    }
                    else
                    {
                        _stage.Light1 = this._light1;
                        _stage.Light2 = this._light2;

                        _character.Light1 = _light2;
                        _character.Light2 = _light1;
                    }


                    _lightFlag = !_lightFlag;
                }
                else
                {
                    _bpmTime += gameTime.ElapsedGameTime.TotalSeconds;
                }
            }

            // Guitar mode passes the raw (held) state. Otherwise the button comes from
            // CurrentState.
            CheckButtonPress(gameTime, _playIndex, ChannelButton.A,
                HeadBangerGame.Settings.GuitarMode ? InputHelper.RawState.A : InputHelper.CurrentState.A);
            CheckButtonPress(gameTime, _playIndex, ChannelButton.B,
                HeadBangerGame.Settings.GuitarMode ? InputHelper.RawState.B : InputHelper.CurrentState.B);
            CheckButtonPress(gameTime, _playIndex, ChannelButton.X,
                HeadBangerGame.Settings.GuitarMode ? InputHelper.RawState.X : InputHelper.CurrentState.X);
            CheckButtonPress(gameTime, _playIndex, ChannelButton.Y,
                HeadBangerGame.Settings.GuitarMode ? InputHelper.RawState.Y : InputHelper.CurrentState.Y);

            // Lane lights stay on while the button is held down.
            if (!InputHelper.RawState.A) _grid.ChannelLightOff(ChannelButton.A);
            if (!InputHelper.RawState.B) _grid.ChannelLightOff(ChannelButton.B);
            if (!InputHelper.RawState.X) _grid.ChannelLightOff(ChannelButton.X);
            if (!InputHelper.RawState.Y) _grid.ChannelLightOff(ChannelButton.Y);
        }
        
        void UpdateEndMode(GameTime gameTime)
        {
            _camera.LookAt = Vector3.Zero;
            _camera.ViewPosition = new Vector3(0, 0, 210);
            // Markers are cleared on every frame of the end screen.
            _grid.ClearMarkers();

            // _introTime was reset to 0 when play began and counts the 2100 ms before the stats
            // screen.
            _introTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_introTime > 2100)
            {
                HeadBangerGame.NewGameState = GameState.Stats;
            }
        }

        /// <summary>
        /// Draws the GameScreen
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // These states are set before SpriteBatch.Begin, which in immediate mode sets its own
            // states again; nothing restores the device state at End.
            HeadBangerGame.Graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            HeadBangerGame.Graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            HeadBangerGame.Graphics.ApplyChanges();

            HeadBangerGame.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            switch (_screenMode)
            {
                case ScreenMode.Intro:
                    // Ready is shown for the first 1500 ms of the 3000 ms intro, then Go.
                    if (_introTime < 1500)
                        _textDisplay.SetDisplayType(TextType.Ready, gameTime);
                    else
                        _textDisplay.SetDisplayType(TextType.Go, gameTime);  
                    break;

                case ScreenMode.End:

                    if (HeadBangerGame.Player.Health > 0)
                        _textDisplay.SetDisplayType(TextType.Win, gameTime);
                    else
                        _textDisplay.SetDisplayType(TextType.Lose, gameTime);
                    break;
            }

            base.Draw(gameTime);

            if (HeadBangerGame.DemoMode)
            {
                HeadBangerGame.SpriteBatch.DrawString(HeadBangerGame.Font, "Demo Mode", new Vector2(1050, 640), Color.Red);
            }

            HeadBangerGame.SpriteBatch.End();
        }
    }
}
