/*
 * Shows search results as the user types, looking up matches once the text has at least three
 * characters. Tapping a result or the button raises SiteslogTapped; the button passes null
 * arguments, so handlers must allow a missing ItemTappedEventArgs.
 */
using IxreLio.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteslogAutocompleteView : ContentView
    {
        
        public event EventHandler SiteslogTapped;

        public SiteslogAutocompleteView()
        {
            InitializeComponent();
        }

        private async Task SearchSiteslogs(string text)
        {
            // Shorter text clears the list rather than searching; for example, "ab" gives an empty
            // collection.
            if (string.IsNullOrEmpty(text) || text.Length < 3)
            {
                lstSiteslogs.ItemsSource = new ObservableCollection<Siteslog>();
                return;
            }
            var results = await Siteslog.Autocomplete(text);
            var list = new ObservableCollection<Siteslog>();
            foreach (var item in results)
            {
                list.Add(item);
            }
            lstSiteslogs.ItemsSource = list;
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the lookup
            // completes.
            SearchSiteslogs(e.NewTextValue);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SiteslogTapped?.Invoke(this, e);
        }

        /// <summary>
        /// Clearing the selection right away keeps no row highlighted after a tap.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            SiteslogTapped?.Invoke(this, null);
        }
    }
}
