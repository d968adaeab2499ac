/*
 * Loads a subject's privacy consents for display and saves the user's choices back to the server.
 * The caller sets Subjectslog before OnAppearing, which downloads the consents if the subject has
 * none and exposes them as PrivacyItems. SavePrivacyItems refuses to save after a failed load,
 * checks the mandatory consents and sends the update. It then opens the configuration page in the
 * wizard context, or pops back otherwise.
 */
using Acr.UserDialogs;
using CynoTix.Models;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    class UserPrivacyViewModel : BelriTro.ViewModels.BaseViewModel
    {
        string _action;
        string _context;
        Dictionary<string, PrivacyItem> _privacyItems;
        string _imageLogo;
        /// <summary>
        /// Set when loading fails; SavePrivacyItems checks it so that nothing is saved after a
        /// failed load.
        /// </summary>
        bool _privacyLoadFailed;
        public Subjectslog Subjectslog { get; internal set; }
        public string Action
        {
            get => _action;
            set => SetProperty(ref _action, value);
        }
        public string Context
        {
            get => _context;
            set => SetProperty(ref _context, value);
        }
        public Dictionary<string, PrivacyItem> PrivacyItems
        {
            get => _privacyItems;
            set => SetProperty(ref _privacyItems, value);
        }
        public String ImageLogo
        {
            get => _imageLogo;
            set => SetProperty(ref _imageLogo, value);
        }
        
        public UserPrivacyViewModel()
        {
            // Not awaited, so Title fills in later through a property change.
            InitApp();
        }

        async Task InitApp()
        {
            //Caricamento titolo finestra
            string appname = await Globals.AppConfig.GetValue<string>("appname");
            if (appname != null)
            {
                Title = appname;
            }
        }

        public override async void OnAppearing()
        {
            // Awaited, so the spinner is hidden after the items load. PrivacyItems is
            // filled in through a change notification.
            _privacyLoadFailed = false;
            try
            {
                await LoadPrivacyItems();
            }
            catch (Exception e)
            {
                // The flag is reset at the start of every OnAppearing, so a later successful load
                // allows saving again.
                _privacyLoadFailed = true;
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(
                    e.Message,
                    assets.resources.Languages.attention,
                    "OK");
            }
            UserDialogs.Instance.HideLoading();
        }
        async Task LoadPrivacyItems()
        {
            // Downloads only when the subject has no privacy data yet; PrivacyItems then takes
            // whatever Privacy holds afterwards.
            if (Subjectslog.Privacy == null)
            {
                await Subjectslog.DownloadPrivacy();
            }
            PrivacyItems = Subjectslog.Privacy;
        }
        public async Task<bool> SavePrivacyItems()
        {
            bool result = false;
            if (_privacyLoadFailed)
            {
                await UserDialogs.Instance.AlertAsync(
                    assets.resources.Languages.unable_to_save_privacy,
                    assets.resources.Languages.attention,
                    "OK");
                return false;
            }
            // With no items there is nothing to accept, so the save counts as done and the
            // navigation below still runs.
            if (PrivacyItems == null || PrivacyItems.Count == 0)
            {
                result = true;
            }
            else
            {
                try
                {
                    // IsPrivacyValid reads the subject, whose Privacy is the same dictionary
                    // object that is exposed as PrivacyItems.
                    if(!Subjectslog.IsPrivacyValid())
                    {
                        throw new Exception(assets.resources.Languages.you_must_agree_to_the_mandatory_privacy_conditions);
                    }
                    UserDialogs.Instance.ShowLoading();
                    if (!await Subjectslog.UpdatePrivacy(PrivacyItems))
                    {
                        throw new Exception(assets.resources.Languages.unable_to_save_privacy);
                    }
                    UserDialogs.Instance.HideLoading();
                    result = true;
                }
                catch (Exception e)
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(
                        e.Message,
                        assets.resources.Languages.attention,
                        "OK");
                }
            }
            if (result)
            {
                // Context must be set before a successful save, since Equals is called on it.
                // "wizard" replaces the whole main page with the configuration page, and any other
                // value pops one page.
                if (_context.Equals("wizard"))
                {
                    Application.Current.MainPage = new Views.UserConfigPage(Subjectslog, UserConfigContext.Wizard);
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            return result;
        }

        public ICommand PrivacyClickCommand => new Command<string>(url =>
        {
            // The URL comes from the command parameter and is opened by the system launcher; the
            // call is not awaited.
            Launcher.OpenAsync(new Uri(url));
        });
    }
}
