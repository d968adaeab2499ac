/*
 * Keeps Entry input in one letter case: each handler reads the sending Entry's Text and writes
 * back its upper- or lower-case form only when the two differ.
 */
using CynoTix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserRegisterPage : ContentPage
    {
        public UserRegisterPage()
        {
            InitializeComponent();
        }

#pragma warning disable IDE0051 // Rimuovi i membri privati inutilizzati
        private void TextChanged(object sender, EventArgs e)
        {
            var text = (sender as Entry).Text;
            // Assigning Text can raise the change event again; this comparison makes that second
            // pass a no-op, so the rewrite cannot repeat forever.
            if (text != null && text != text.ToUpper())
            {
                (sender as Entry).Text = text.ToUpper();
            }
        }

        private void Entry_Uppercase(object sender, EventArgs e)
        {
            var text = (sender as Entry).Text;
            // Same rule as TextChanged, with empty text skipped explicitly: "abc" becomes "ABC",
            // while "ABC" is not reassigned.
            if (text != null && text != "" && text != text.ToUpper())
            {
                (sender as Entry).Text = text.ToUpper();
            }
        }

        private void Entry_Lowercase(object sender, EventArgs e)
        {
            var text = (sender as Entry).Text;
            // Mirrors Entry_Uppercase: "MiXed" becomes "mixed", and text already in lower case is
            // left alone.
            if (text != null && text != "" && text != text.ToLower())
            {
                (sender as Entry).Text = text.ToLower();
            }
        }

#pragma warning restore IDE0051
    }
}
