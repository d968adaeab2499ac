/*
 * Resource dictionary whose markup is compiled at build time and loaded when it is constructed.
 */
using Xamarin.Forms;
using Plugin.Media;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms.Xaml;
using CynoTix;
namespace CynoTix.Resources.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Base : ResourceDictionary
    {
        public Base()
        {
            // Without this call, the dictionary's XAML-defined resources stay empty.
            InitializeComponent();
        }
	}
}
