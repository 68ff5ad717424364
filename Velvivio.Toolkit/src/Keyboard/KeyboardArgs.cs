/*
 * Event data telling whether the on-screen keyboard is visible and its height, which defaults to
 * 0.
 */
using System;
namespace Velvivio.Toolkit.Keyboard {
    public class KeyboardArgs : EventArgs {
        public KeyboardArgs(bool isVisible, double height = 0) {
            IsVisible = isVisible;
            Height = height;
        }

        public bool IsVisible { get; private set; }

        public double Height { get; private set; }
    }
}
