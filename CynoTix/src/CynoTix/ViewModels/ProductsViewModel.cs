/*
 * Shows the logged-in user's products and opens the shop website to buy new ones. On appearing it
 * loads the logged-in subject, then downloads that subject's products sorted by start date. The
 * purchase command shows a loading dialog and calls Subjectslog.AutoLogin. It then appends the
 * result's Data to the configured "shopweburl" value and opens the address in the browser. Every
 * exit from the purchase path hides the dialog.
 */
using Acr.UserDialogs;
using CynoTix.Models;
using CynoTix.Models.IxreLio;
using BelriTro.ViewModels;
using IxreLio.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    public class ProductsViewModel : BaseViewModel
    {
        private Subjectslog _subjectslog;
        public Subjectslog Subjectslog
        {
            get => this._subjectslog;
            set => this.SetProperty(ref this._subjectslog, value);
        }

        private ObservableCollection<Product> _productsList;
        public ObservableCollection<Product> ProductsList
        {
            get => this._productsList;
            set => this.SetProperty(ref this._productsList, value);
        }
        /// <summary>
        /// Subjectslog must be set before LoadProducts runs, because LoadProducts reads Id through
        /// the backing field.
        /// </summary>
        public async Task OnAppearing()
        {
            base.OnAppearing();
            Subjectslog = await Subjectslog.FindLoggedUser();
            // Not awaited, so OnAppearing completes once the user is loaded while the download
            // continues.
            LoadProducts();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async Task LoadProducts()
        {
            var products = await Product.GetBySubjectslogIdRemote(_subjectslog.Id);
            // A null download shows an error alert and goes on with an empty list. The page still
            // gets a collection and the loading dialog is still hidden.
            if (products == null)
            {
                await UserDialogs.Instance.AlertAsync(assets.resources.Languages.error_while_downloading);
                products = new List<Product>();
            }

            // Sorted ascending by StartDate. OrderBy is stable, so products with equal dates keep
            // their downloaded order.
            products = products.OrderBy(p => p.StartDate).ToList();
            ProductsList = new ObservableCollection<Product>(products);

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// This relies on NewProductCommand having shown the loading dialog. Each return path hides
        /// it before alerting or opening the browser.
        /// </summary>
        private async void PurchaseNewProduct()
        {
            //code to open the web browser  
            var result = await Subjectslog.AutoLogin();
            if (result == null || !result.Success)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(assets.resources.Languages.error_while_opening_the_page);
                return;
            }

            var siteUrl = await Globals.AppConfig.GetValue<string>("shopweburl");
            if (siteUrl == null)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(assets.resources.Languages.web_address_not_configured);
                return;
            }
            // No separator is added, so the configured value must end exactly where Data is meant
            // to begin.
            string url = siteUrl + result.Data.ToString();
            UserDialogs.Instance.HideLoading();
            await BelriTro.Helpers.ExternalAppLink.OpenBrowserLink(url);
        }

        /// <summary>
        /// The loading dialog is shown before the purchase flow starts, and that flow hides it on
        /// every path.
        /// </summary>
        public ICommand NewProductCommand => new Command(() =>
        {
            UserDialogs.Instance.ShowLoading();
            PurchaseNewProduct();
        });
    }
}
