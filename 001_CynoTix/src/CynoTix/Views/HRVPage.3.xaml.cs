using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HRVPage : ContentPage
    {
    }
}
