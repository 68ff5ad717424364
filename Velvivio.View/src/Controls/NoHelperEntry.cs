/*
 * Entry whose keyboard requests no capitalization, spellcheck or suggestion features.
 */
using Xamarin.Forms;

namespace Velvivio.View.Controls
{
    public class NoHelperEntry : Entry
    {
        public NoHelperEntry()
        {
            this.Keyboard = Keyboard.Create(KeyboardFlags.None);
        }
    }
}
