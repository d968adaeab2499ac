/*
 * A compiled-XAML content view that re-raises another object's property-change notifications as
 * its own.
 */
namespace CynoTix.Views
{
    using System.ComponentModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentView : ContentView
    {
        public DocumentView()
        {
            InitializeComponent();
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Calls the inherited string overload, so this view's listeners see the same property
            // name.
            OnPropertyChanged(e.PropertyName);
        }
    }
}
