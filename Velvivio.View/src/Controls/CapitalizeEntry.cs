/*
 * Text entry whose keyboard asks to capitalize the start of each sentence.
 */
using Xamarin.Forms;

namespace Velvivio.View.Controls
{
    public class CapitalizeEntry : Entry
    {
        public CapitalizeEntry()
        {
            this.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
        }
    }
}
