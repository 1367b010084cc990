// Stand-in for XNA's Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame doesn't hold.
// The console's Guide dialogs have no screen here: each writes what it would show to the console,
// so a player sees why a purchase went no further. The game is never bought here, so it is
// always in trial mode; only a test's own call may set SimulateTrialMode otherwise.
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The icon a message box shows.
    /// </summary>
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    /// <summary>
    /// Thrown when a Guide dialog is asked for while another is open.
    /// </summary>
    public class GuideAlreadyVisibleException : Exception
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public GuideAlreadyVisibleException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The system dialogs: sign-in, message boxes, the marketplace and the storage selector.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True (the default) makes the game run as the unpaid trial. Nothing in the game sets
        /// it; only a test may.
        /// </summary>
        public static bool SimulateTrialMode = true;

        /// <summary>
        /// False: the dialogs here are written to the console and close at once.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the game runs as the trial; there is no licence here to say otherwise.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// The sign-in dialog; here it only says that no profile can sign in to LIVE.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Guide: sign in (" + paneCount + " pane(s)" + (onlineOnly ? ", LIVE profiles only" : "") +
                              "): there is no Xbox LIVE here.");
        }

        /// <summary>
        /// Writes the message box to the console and completes at once, as if its focus button
        /// was pressed.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            System.Collections.Generic.IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon,
            AsyncCallback callback, object state)
        {
            Console.WriteLine("Guide: " + icon + " message box for player " + player + ": " + title + ": " + text +
                              " [" + string.Join(" / ", buttons) + "]");
            return Complete(focusButton, callback, state);
        }

        /// <summary>
        /// The marketplace; there is none here, so nothing can be bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide: marketplace for player " + player + ": there is no marketplace here.");
        }

        /// <summary>
        /// Picks this machine's disk as the storage device and completes at once.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback,
            object state)
        {
            Console.WriteLine("Guide: storage device selected for player " + player + ".");
            return Complete(new StorageDevice(), callback, state);
        }

        /// <summary>
        /// The device that the selector picked.
        /// </summary>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        private static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(value, state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// A dialog that finished as soon as it was opened.
        /// </summary>
        private class CompletedResult : IAsyncResult
        {
            private readonly ManualResetEvent _waitHandle = new ManualResetEvent(true);

            public CompletedResult(object value, object state)
            {
                Value = value;
                AsyncState = state;
            }

            public object Value { get; private set; }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return _waitHandle; }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
