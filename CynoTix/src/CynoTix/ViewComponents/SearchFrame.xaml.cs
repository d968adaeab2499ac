/*
 * A Frame whose content comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchFrame : Frame
	{
		public SearchFrame ()
		{
			// Builds the XAML-declared children.
			InitializeComponent ();
		}
	}
}
