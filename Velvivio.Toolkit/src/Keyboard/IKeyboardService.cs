/*
 * Exposes a single KeyboardVisible event that carries KeyboardArgs to subscribers.
 */
using System;

namespace Velvivio.Toolkit.Keyboard
{
    public interface IKeyboardService
    {
        event EventHandler<KeyboardArgs> KeyboardVisible;
    }
}
