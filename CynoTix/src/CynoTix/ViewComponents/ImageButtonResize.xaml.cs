/*
 * An ImageButton subclass whose only code loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageButtonResize : ImageButton
	{
		public ImageButtonResize ()
		{
			InitializeComponent ();
		}
	}
}
