/*
 * Reads the "newsurl" setting from Globals.AppConfig each time the page appears and exposes it
 * through NewsUrl for binding.
 */
using BelriTro.ViewModels;
using System;
using Xamarin.Essentials;

namespace CynoTix.ViewModels
{
    class NewsViewModel: BaseViewModel
    {
        private string _newsUrl;


        public string NewsUrl
        {
            get { return _newsUrl; }
            set { SetProperty(ref _newsUrl, value); }
        }


        public async override void OnAppearing()
        {
            base.OnAppearing();

            NewsUrl = await Globals.AppConfig.GetValue<string>("newsurl");
        }
    }
}
