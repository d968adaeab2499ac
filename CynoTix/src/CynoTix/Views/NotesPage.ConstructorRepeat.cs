/*
 * Creates the notes page and loads its XAML-defined layout.
 */
using CynoTix.ViewModels;
using Xamarin.Forms;

namespace CynoTix.Views
{
    public partial class NotesPage : ContentPage
    {
        public NotesPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
