/*
 * Exposes the Xamarin Community Toolkit's XCT.Init call through one instance method, CallInit.
 */
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            global::Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
