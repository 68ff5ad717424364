namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// This is a workaround to call Xamarin.CommunityToolkit.Helpers.XCT.Init() automatically
    /// </summary>
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Call <see cref="Xamarin.CommunityToolkit.Helpers.XCT.Init"/>
        /// </summary>
        public void CallInit()
        {
            // Only forwards to the toolkit initializer; the class holds no state, so calling it
            // more than once just repeats the toolkit call.
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
