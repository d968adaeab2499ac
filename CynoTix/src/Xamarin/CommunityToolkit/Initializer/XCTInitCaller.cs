/*
 * Calls the Xamarin Community Toolkit's XCT.Init from an internal class, with two IDE style
 * warnings suppressed.
 */
#pragma warning disable IDE0001

#pragma warning disable IDE0065
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
#pragma warning restore IDE0065

#pragma warning restore IDE0001
