// Stand-in for Xamarin.CommunityToolkit (not served here): XCT.Init and the XAML namespace map of
// the http://xamarin.com/schemas/2020/toolkit URI used by the app's pages (prefix xct).
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        // Referencing this loads the assembly; there is nothing to set up here.
        public static void Init()
        {
        }
    }
}
