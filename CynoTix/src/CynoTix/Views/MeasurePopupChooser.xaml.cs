/*
 * Code-behind for a Frame whose content is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurePopupChooser : Frame
    {
        public MeasurePopupChooser()
        {
            // Loads the XAML-declared content; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
