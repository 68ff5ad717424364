// Stand-in for Xamarin.CommunityToolkit's XCT helper: Init has nothing to set up on the host.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>Kept so the app's initializer calls compile; the stand-in needs no setup.</summary>
        public static void Init()
        {
        }
    }
}
