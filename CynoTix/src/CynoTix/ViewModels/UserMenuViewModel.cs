/*
 * Builds the user menu entries for a subject and turns a chosen entry into a navigation signal for
 * the view. OnAppearing picks the entries from the subject's IsVolatile flag and the device
 * service setting. Navigate raises a property-change notification named after the entry, which
 * matches the constants declared here.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using IxreLio.Models;

namespace CynoTix.ViewModels
{
    class UserMenuViewModel : BelriTro.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Each constant equals its own name. These are the notification names that Navigate
        /// raises, so the view can compare against them.
        /// </summary>
        public const string NavigateBack = nameof(NavigateBack);
        public const string NavigateConfig = nameof(NavigateConfig);
        public const string NavigateBio = nameof(NavigateBio);
        public const string NavigateBpcalibration = nameof(NavigateBpcalibration);
        public const string NavigatePrivacy = nameof(NavigatePrivacy);
        public const string NavigateWorkouts = nameof(NavigateWorkouts);
        public const string NavigateWarnings = nameof(NavigateWarnings);
        public const string NavigateProgrammedmeasures = nameof(NavigateProgrammedmeasures);

        Subjectslog _subjectslog;
        ObservableCollection<string> _menuItems;
        public Subjectslog Subjectslog
        {
            get => _subjectslog;
            set => SetProperty(ref _subjectslog, value);
        }
        public ObservableCollection<string> MenuItems
        {
            get => _menuItems;
            set => SetProperty(ref _menuItems, value);
        }
        public void OnAppearing(Subjectslog subjectslog)
        {
            OnAppearing();
            Subjectslog = subjectslog;
            List<string> items;
            // Volatile subjects get a fixed list of five entries, with no service check.
            if (subjectslog.IsVolatile)
            {
                items = new List<string>
                {
                    "config",
                    "privacy",
                    "programmedmeasures",
                    "workouts",
                    "bio"
                };
            }
            else
            {
                items = new List<string>
                {
                    "config",
                    "privacy"
                };
                // Measure scheduling and workouts are offered only when the device service is
                // enabled.
                if(Globals.AppConfig.IsServiceEnabled("device"))
                {
                    items.Add("programmedmeasures");
                    items.Add("workouts");
                }
                items.Add("bpcalibration");
                items.Add("bio");
                items.Add("meta");
                items.Add("cardio");
            }
            MenuItems = new ObservableCollection<string>(items);
        }
        public void Navigate(string dest)
        {
            // The entry's first letter is upper-cased and the result is prefixed, so "privacy"
            // raises NavigatePrivacy.
            OnPropertyChanged("Navigate" + BelriTro.Helpers.DataFunctions.UppercaseFirst(dest));
        }
    }
}
