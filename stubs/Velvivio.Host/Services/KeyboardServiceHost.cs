// Stand-in for 001's KeyboardServiceDroid (soft keyboard shown or hidden): the host types on stdin, so no soft keyboard ever covers the page.
using System;
using Velvivio.Toolkit.Keyboard;

namespace Velvivio.Host.Services
{
    public class KeyboardServiceHost : IKeyboardService
    {
        public event EventHandler<KeyboardArgs> KeyboardVisible
        {
            add { }
            remove { }
        }
    }
}
