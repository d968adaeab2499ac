/*
 * Partial Xamarin.Forms view that relays property-change events to its own base notification.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    public partial class CertificateView : ContentView
    {
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property name passes on; the sender is dropped.
            base.OnPropertyChanged(e.PropertyName);
        }
    }
}
