/*
 * Shows a label that responds to a single tap by opening a simple alert on the app's main page.
 * The constructor attaches the tap recognizer and its handler before loading the XAML.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelButton : Label
    {
        public LabelButton()
        {
            TapGestureRecognizer tapped = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            GestureRecognizers.Add(tapped);
            tapped.Tapped += Label_Clicked;

            InitializeComponent();            
        }

        void Label_Clicked(object sender, EventArgs e)
        {            
            // The returned task is not awaited, so the handler returns before the alert is
            // dismissed.
            App.Current.MainPage.DisplayAlert("Alert", "Click", "OK");
        }
    }
}
