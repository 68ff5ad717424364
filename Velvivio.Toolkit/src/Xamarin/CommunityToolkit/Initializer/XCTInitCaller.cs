using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer {

    /// <summary> Initializer specifically made for Xamarin Community Toolkit </summary>
    internal sealed class XCTInitCaller {

        /// <summary> Simple method to call the init and point out its location for easier maintenance afterward </summary>
        public void CallInit() {
            // Internal, so only code in this assembly can trigger the toolkit initialization.
            XCT.Init();
        }
    }
}
