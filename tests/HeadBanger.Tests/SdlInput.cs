using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace HeadBanger.Tests
{
    /// <summary>
    /// Real SDL input for the game's window, through the SDL library that MonoGame loaded: key
    /// events pushed into its event queue, and a virtual game controller whose rumble is recorded.
    /// </summary>
    public static class SdlInput
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PushEventFunction(byte[] sdlEvent);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int AttachVirtualFunction(ref VirtualJoystickDesc desc);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr OpenFunction(int deviceIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetButtonFunction(IntPtr joystick, int button, byte value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RumbleFunction(IntPtr userData, ushort low, ushort high);

        [StructLayout(LayoutKind.Sequential)]
        private struct VirtualJoystickDesc
        {
            public ushort Version, Type, Axes, Buttons, Hats, VendorId, ProductId, Padding;
            public uint ButtonMask, AxisMask;
            public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
        }

        private const int KeyDownEvent = 0x300;
        private const int KeyUpEvent = 0x301;

        private static readonly IntPtr _library =
            (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);

        private static readonly Dictionary<Keys, int> _keyCodes = new Dictionary<Keys, int>
        {
            { Keys.D1, '1' }, { Keys.D2, '2' }, { Keys.D3, '3' }, { Keys.D4, '4' },
            { Keys.F1, 0x4000003A }, { Keys.F2, 0x4000003B },
            { Keys.Right, 0x4000004F }, { Keys.Left, 0x40000050 }, { Keys.Down, 0x40000051 }, { Keys.Up, 0x40000052 },
        };

        private static readonly RumbleFunction _rumble = OnRumble;
        private static IntPtr _pad;

        /// <summary>
        /// The last low-frequency (left motor) rumble the game asked the virtual pad for, 0 to 65535.
        /// </summary>
        public static volatile int LastRumble;

        /// <summary>
        /// SDL game controller buttons, in SDL's order.
        /// </summary>
        public enum PadButton
        {
            A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder, Up, Down, Left, Right
        }

        private static T Function<T>(string name)
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(_library, name));
        }

        /// <summary>
        /// Pushes a key going down (true) or up (false).
        /// </summary>
        public static void Key(Keys key, bool down)
        {
            byte[] sdlEvent = new byte[56];
            BitConverter.GetBytes(down ? KeyDownEvent : KeyUpEvent).CopyTo(sdlEvent, 0);
            sdlEvent[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(_keyCodes[key]).CopyTo(sdlEvent, 20);
            Function<PushEventFunction>("SDL_PushEvent")(sdlEvent);
        }

        /// <summary>
        /// Plugs in the virtual game controller, once; SDL tells the game it was added.
        /// </summary>
        public static void AttachPad()
        {
            if (_pad != IntPtr.Zero)
                return;
            VirtualJoystickDesc desc = new VirtualJoystickDesc
            {
                Version = 1, Type = 1, Axes = 6, Buttons = 15,
                Name = Marshal.StringToHGlobalAnsi("HeadBanger test pad"),
                Rumble = Marshal.GetFunctionPointerForDelegate(_rumble),
            };
            int index = Function<AttachVirtualFunction>("SDL_JoystickAttachVirtualEx")(ref desc);
            _pad = Function<OpenFunction>("SDL_JoystickOpen")(index);
        }

        /// <summary>
        /// Presses (true) or releases (false) a button of the virtual pad.
        /// </summary>
        public static void Button(PadButton button, bool down)
        {
            Function<SetButtonFunction>("SDL_JoystickSetVirtualButton")(_pad, (int)button, (byte)(down ? 1 : 0));
        }

        private static int OnRumble(IntPtr userData, ushort low, ushort high)
        {
            LastRumble = low;
            return 0;
        }
    }
}
