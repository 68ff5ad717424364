using Android.Graphics;
using Velvivio.Toolkit.Keyboard;
using System;
using Xamarin.Essentials;
using Rect = Android.Graphics.Rect;

namespace Velvivio.Droid.Services
{
    /// <summary>
    /// The Android implementation of <see cref="IKeyboardService"/>
    /// </summary>
    public class KeyboardServiceDroid : IKeyboardService
    {
        /// <summary>
        /// A gap below this many pixels between root view and visible frame is treated as bars, not
        /// a keyboard.
        /// </summary>
        private const int MinKeyboardHeight = 200;

        /// <summary>
        /// Remembers the last reported state so the event fires only on transitions, not on every
        /// layout pass.
        /// </summary>
        private bool wasShown;

        public event EventHandler<KeyboardArgs> KeyboardVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardServiceDroid"/> class
        /// </summary>
        public KeyboardServiceDroid()
        {
            // Subscribes to the activity current at construction; a later activity is not
            // observed.
            SubscribeEvents();
        }

        /// <summary>
        /// Subscribes the handlers managing keyboard events
        /// </summary>
        private void SubscribeEvents()
        {
            Platform.CurrentActivity.Window.DecorView.ViewTreeObserver.GlobalLayout += OnGlobalLayout;
        }

        /// <summary>
        /// When the layout changes, checks whether the keyboard is now shown or hidden
        /// </summary>
        private void OnGlobalLayout(object sender, EventArgs args)
        {
            if (!wasShown && IsCurrentlyShown(out double height))
            {
                KeyboardVisible?.Invoke(this, new KeyboardArgs(true, height));
                wasShown = true;
            }
            else if (wasShown && !IsCurrentlyShown(out _))
            {
                KeyboardVisible?.Invoke(this, new KeyboardArgs(false, 0));
                wasShown = false;
            }
        }

        /// <summary>
        /// Determines whether the keyboard is currently shown or not by checking the root view height vs the decor view visible height
        /// </summary>
        /// <param name="keyboardHeight">Out parameter giving the height of the keyboard, if visible</param>
        /// <returns>True if the keyboard is shown, false otherwise</returns>
        private bool IsCurrentlyShown(out double keyboardHeight)
        {
            keyboardHeight = 0;

            var rect = new Rect();
            var decorView = Platform.CurrentActivity.Window.DecorView;
            decorView.GetWindowVisibleDisplayFrame(rect);

            if (decorView.RootView.Height - rect.Bottom > MinKeyboardHeight)
            {
                // Pixel gap divided by display density gives the height in device-independent
                // units, e.g. 840 px at 2.0 becomes 420.
                keyboardHeight = (decorView.RootView.Height - rect.Bottom) / DeviceDisplay.MainDisplayInfo.Density;
                return true;
            }

            return false;
        }
    }
}
