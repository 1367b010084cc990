/*
 * Merges one active gamepad with a keyboard fallback into two snapshots each frame. CurrentState
 * is true only on the frame a button or key goes down, plus left-stick directions repeated on a
 * timer, while RawState is true for as long as the input is held. Update must run once per frame
 * before screens read these static properties, because the press checks compare against the
 * previous states that Update saves at its end. The first of four pads to press A or Start becomes
 * ActiveController. The static SetVibration methods start rumble, and Update counts each motor's
 * time down and switches that motor off when its time runs out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace HeadBanger
{
    public class InputHelper
    {
        /// <summary>
        /// Thumbstick repeat period in milliseconds: a stick direction reads true only on a frame
        /// where at least 200 ms have built up in _lastPoll.
        /// </summary>
        private const double PollSpeed = 200.0;
        private GamePadState _gamePadState;
        /// <summary>
        /// Previous frame's pad state for press detection; it starts as a default state in which
        /// every button is Released.
        /// </summary>
        private GamePadState _lastGamePadState;
        private static KeyboardState _keyboardState;
        private static KeyboardState _lastKeyboardState;
        private static InputState _currentInputState;
        private static InputState _rawInputState;

        /// <summary>
        /// Null until a pad presses A or Start. While it is null, pad input reads as a default
        /// state, and SetVibration only stores its values.
        /// </summary>
        public static PlayerIndex? ActiveController { get; set; }

        /// <summary>
        /// Keyboard fallback for each pad control: arrow keys for the D-pad, number keys 4/3/2/1
        /// for A/B/X/Y, PageUp/PageDown for the shoulder buttons, F1/F2 for Back/Start. Every
        /// GamePadButtonMap passed to GetKeyState needs an entry here, or the lookup throws.
        /// </summary>
        private Dictionary<GamePadButtonMap, Keys> _keyMap = new Dictionary<GamePadButtonMap, Keys>();
        private double _lastPoll;

        public InputHelper()
        {
            // Clears the static controller choice, so a new InputHelper forgets any earlier one.
            ActiveController = null;

            _keyMap.Add(GamePadButtonMap.Up, Keys.Up);
            _keyMap.Add(GamePadButtonMap.Down, Keys.Down);
            _keyMap.Add(GamePadButtonMap.Left, Keys.Left);
            _keyMap.Add(GamePadButtonMap.Right, Keys.Right);

            _keyMap.Add(GamePadButtonMap.A, Keys.D4);
            _keyMap.Add(GamePadButtonMap.B, Keys.D3);
            _keyMap.Add(GamePadButtonMap.X, Keys.D2);
            _keyMap.Add(GamePadButtonMap.Y, Keys.D1);
            _keyMap.Add(GamePadButtonMap.LB, Keys.PageUp);
            _keyMap.Add(GamePadButtonMap.RB, Keys.PageDown);

            _keyMap.Add(GamePadButtonMap.Back, Keys.F1);
            _keyMap.Add(GamePadButtonMap.Start, Keys.F2);
        }

        public void Update(GameTime gameTime)
        {
            // Each motor counts down on its own. When one drops below zero, vibration is reset
            // with that motor at 0 while the other keeps its strength and remaining time. For
            // example, with left 300 ms and right 100 ms, the right motor stops after about 100 ms
            // and the left runs about 200 ms more. A duration of 0 or less is never counted, so
            // that motor runs until SetVibration is called again.
            if (_durationLeft > 0)
            {
                _durationLeft -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (_durationLeft < 0)
                    SetVibration(0, _vibrationRight, 0.0, _durationRight);
            }

            if (_durationRight > 0)
            {
                _durationRight -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (_durationRight < 0)
                    SetVibration(_vibrationLeft, 0, _durationLeft, 0.0);
            }

            if (ActiveController == null)
            {
                // Scans all four player indices; if several press in the same frame, the highest
                // index wins, because later matches overwrite earlier ones.
                for (int i = 0; i < 4; ++i)
                {
                    PlayerIndex index = (PlayerIndex)i;

                    // Allow for A or START to make you the active controller
                    if (GamePad.GetState(index).Buttons.A == ButtonState.Pressed || GamePad.GetState(index).Buttons.Start == ButtonState.Pressed)
                        ActiveController = index;
                }
            }

            if (ActiveController != null)
            {
                _gamePadState = GamePad.GetState(ActiveController.Value);                
            }
            else _gamePadState = new GamePadState();

            _keyboardState = Keyboard.GetState();
            // _lastPoll is reset only at the end of Update, so every stick check in this frame
            // sees the same value.
            _lastPoll += gameTime.ElapsedGameTime.TotalMilliseconds;       

            // A direction is true on a fresh D-pad or arrow-key press, or on a stick pulse. With
            // the stick held past 0.3, the direction repeats about every 200 ms, once per poll
            // window.
            _currentInputState.Up = GetKeyState(_gamePadState.DPad.Up, _lastGamePadState.DPad.Up, GamePadButtonMap.Up) | GetThumbstickState(gameTime, GamePadButtonMap.Up);
            _currentInputState.Down = GetKeyState(_gamePadState.DPad.Down, _lastGamePadState.DPad.Down, GamePadButtonMap.Down) | GetThumbstickState(gameTime, GamePadButtonMap.Down);
            _currentInputState.Left = GetKeyState(_gamePadState.DPad.Left, _lastGamePadState.DPad.Left, GamePadButtonMap.Left) | GetThumbstickState(gameTime, GamePadButtonMap.Left);
            _currentInputState.Right = GetKeyState(_gamePadState.DPad.Right, _lastGamePadState.DPad.Right, GamePadButtonMap.Right) | GetThumbstickState(gameTime, GamePadButtonMap.Right);

            // Pad and keyboard presses are ORed, so holding the pad button and then pressing its
            // mapped key still counts as a new press.
            _currentInputState.A = GetKeyState(_gamePadState.Buttons.A, _lastGamePadState.Buttons.A, GamePadButtonMap.A);
            _currentInputState.B = GetKeyState(_gamePadState.Buttons.B, _lastGamePadState.Buttons.B, GamePadButtonMap.B);
            _currentInputState.X = GetKeyState(_gamePadState.Buttons.X, _lastGamePadState.Buttons.X, GamePadButtonMap.X);
            _currentInputState.Y = GetKeyState(_gamePadState.Buttons.Y, _lastGamePadState.Buttons.Y, GamePadButtonMap.Y);
            _currentInputState.LB = GetKeyState(_gamePadState.Buttons.LeftShoulder, _lastGamePadState.Buttons.LeftShoulder, GamePadButtonMap.LB);
            _currentInputState.RB = GetKeyState(_gamePadState.Buttons.RightShoulder, _lastGamePadState.Buttons.RightShoulder, GamePadButtonMap.RB);

            _currentInputState.Back = GetKeyState(_gamePadState.Buttons.Back, _lastGamePadState.Buttons.Back, GamePadButtonMap.Back);
            _currentInputState.Start = GetKeyState(_gamePadState.Buttons.Start, _lastGamePadState.Buttons.Start, GamePadButtonMap.Start);

            // RawState is true on every frame the pad button or mapped key is down, and it takes
            // no thumbstick input.
            _rawInputState.Up = GetKeyState(_gamePadState.DPad.Up, GamePadButtonMap.Up);
            _rawInputState.Down = GetKeyState(_gamePadState.DPad.Down, GamePadButtonMap.Down);
            _rawInputState.Left = GetKeyState(_gamePadState.DPad.Left, GamePadButtonMap.Left);
            _rawInputState.Right = GetKeyState(_gamePadState.DPad.Right, GamePadButtonMap.Right);

            _rawInputState.A = GetKeyState(_gamePadState.Buttons.A, GamePadButtonMap.A);
            _rawInputState.B = GetKeyState(_gamePadState.Buttons.B, GamePadButtonMap.B);
            _rawInputState.X = GetKeyState(_gamePadState.Buttons.X, GamePadButtonMap.X);
            _rawInputState.Y = GetKeyState(_gamePadState.Buttons.Y, GamePadButtonMap.Y);
            _rawInputState.LB = GetKeyState(_gamePadState.Buttons.LeftShoulder, GamePadButtonMap.LB);
            _rawInputState.RB = GetKeyState(_gamePadState.Buttons.RightShoulder, GamePadButtonMap.RB);

            _rawInputState.Back = GetKeyState(_gamePadState.Buttons.Back, GamePadButtonMap.Back);
            _rawInputState.Start = GetKeyState(_gamePadState.Buttons.Start, GamePadButtonMap.Start);

            // Saved last, so the next frame's press checks compare against this frame.
            _lastGamePadState = _gamePadState;
            _lastKeyboardState = _keyboardState;            
            
            // Reset only once the window is exceeded, after this frame's stick checks have already
            // fired.
            if (_lastPoll > PollSpeed)
                _lastPoll = 0;            
        }

        /// <summary>
        /// The 0.3 threshold on each left-stick axis acts as a dead zone; positive Y counts as Up.
        /// </summary>
        private bool GetThumbstickState(GameTime gameTime, GamePadButtonMap map)
        {
            if (_lastPoll < PollSpeed)
                return false;

            switch (map)
            {
                case GamePadButtonMap.Up: return _gamePadState.ThumbSticks.Left.Y > 0.3;
                case GamePadButtonMap.Down: return _gamePadState.ThumbSticks.Left.Y < -0.3;
                case GamePadButtonMap.Left: return _gamePadState.ThumbSticks.Left.X < -0.3;
                case GamePadButtonMap.Right: return _gamePadState.ThumbSticks.Left.X > 0.3;

                default:
                    return false;
            }
        }

        private bool GetKeyState(ButtonState buttonState, GamePadButtonMap map)
        {
            return buttonState == ButtonState.Pressed || ( _keyboardState.IsKeyDown(_keyMap[map]));
        }

        /// <summary>
        /// A press is a pad button down now but Released last frame, or a mapped key down now but
        /// up last frame.
        /// </summary>
        private bool GetKeyState(ButtonState buttonState, ButtonState lastButtonState, GamePadButtonMap map)
        {
            return (buttonState == ButtonState.Pressed && lastButtonState == ButtonState.Released) ||
                (_keyboardState.IsKeyDown(_keyMap[map]) && !_lastKeyboardState.IsKeyDown(_keyMap[map]));
        }

        /// <summary>
        /// Remaining rumble time per motor in milliseconds. It is static so code can start rumble
        /// without an InputHelper instance, but only Update counts it down.
        /// </summary>
        private static double _durationLeft = 0.0;
        private static double _durationRight = 0.0;
        private static float _vibrationLeft = 0.0f;
        private static float _vibrationRight = 0.0f;

        /// <summary>
        /// Stores the strengths and per-motor durations and sends them to the active pad right
        /// away; with no active controller, the values are only stored.
        /// </summary>
        public static void SetVibration(float left, float right, double durationLeft, double durationRight)
        {
            _durationLeft = durationLeft;
            _vibrationLeft = left;
            _durationRight = durationRight;
            _vibrationRight = right;

            if (ActiveController != null)
                GamePad.SetVibration(ActiveController.Value, _vibrationLeft, _vibrationRight);
        }

        /// <summary>
        /// Gives both motors the same duration; each still expires on its own in Update.
        /// </summary>
        public static void SetVibration(float left, float right, double duration)
        {
            _durationLeft = _durationRight = duration;
            _vibrationLeft = left;
            _vibrationRight = right;

            if (ActiveController != null)
                GamePad.SetVibration(ActiveController.Value, _vibrationLeft, _vibrationRight);
        }

        /// <summary>
        /// Holds the values computed by the most recent Update call.
        /// </summary>
        public static InputState CurrentState
        {
            get { return _currentInputState; }
        }

        public static InputState RawState
        {
            get { return _rawInputState; }
        }

        public static KeyboardState KeyboardState
        {
            get { return _keyboardState; }
        }
    }
}
