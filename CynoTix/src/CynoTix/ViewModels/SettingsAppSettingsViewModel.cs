/*
 * Shows the app languages by display name and switches the app language when the picker selection
 * changes. OnAppearing builds the display names in the same order as
 * Globals.AppSettings.AvailableLanguages, so a picker index maps straight back to a language code.
 * A change stores the code under "appLanguage", alerts the user and rebuilds the main page through
 * App.InitData.
 */
using CynoTix.assets.resources;
using Acr.UserDialogs; using System;
using System.Collections.Generic;
using BelriTro.ViewModels;

using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    public class SettingsAppSettingsViewModel : BaseViewModel
    {
        private string _currentLanguage;

        public string CurrentLanguage
        {
            get { return _currentLanguage; }
            set => SetProperty(ref _currentLanguage, value);
        }

        private List<string> _availableLanguages;

        public List<string> AvailableLanguages
        {
            get { return _availableLanguages; }
            set { _availableLanguages = value; OnPropertyChanged("AvailableLanguages"); }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Each code is looked up as the resource "language_" plus the code; the entry matching
            // the current language also becomes CurrentLanguage. The fields are set directly, so
            // both properties are raised by hand afterwards.
            _availableLanguages = new List<string>();
            foreach (var lang in  Globals.AppSettings.AvailableLanguages)
            {
                _availableLanguages.Add(assets.resources.Languages.ResourceManager.GetString("language_" + lang));
                if (lang == Globals.AppSettings.Language)
                {
                    _currentLanguage = assets.resources.Languages.ResourceManager.GetString("language_" + lang);
                }
            }

            OnPropertyChanged("AvailableLanguages");
            OnPropertyChanged("CurrentLanguage");
        }

        public async void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var newlang = Globals.AppSettings.AvailableLanguages[((Picker)sender).SelectedIndex];
            // Picking the language already in use does nothing, so no reset happens.
            if (newlang == Globals.AppSettings.Language)
            {
                return;
            }

            await Globals.AppConfig.SetValue("appLanguage", newlang);
            await UserDialogs.Instance.AlertAsync(Languages.the_app_will_be_reset_to_update_the_displayed_language);
            Application.Current.MainPage = await ((App)Application.Current).InitData();
        }

    }
}
