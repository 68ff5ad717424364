/*
 * Declares an empty marker attribute and an internal class whose single method calls XCT.Init.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;

namespace Velvivio.DataSource
{
    /// <summary>
    /// It has no properties or constructor arguments, so applying it, as on LinkerPreserve, only
    /// marks the target.
    /// </summary>
    public class PreserveAttribute : System.Attribute
    {
        public PreserveAttribute()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
