/*
 * Exposes a fixed list of developer menu keys and turns a chosen key into a PropertyChanged event
 * named "Navigate" plus the key, with the key first passed through DataFunctions.UppercaseFirst,
 * for listeners to act on.
 */
using BelriTro.Helpers;
using BelriTro.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CynoTix.ViewModels
{
    class SettingsDeveloperViewModel : BaseViewModel
    {
        public ObservableCollection<string> MenuItems { get; }
        public SettingsDeveloperViewModel()
        {
            var items = new List<string> {
                "debugConfig",
                "debugWorkouts",
                "debugBle",
                "debugAppInfo",
                "debugErrorLog",
                "deletedata"
            };
            MenuItems = new ObservableCollection<string>(items);
        }

        public void Navigate(string dest)
        {
            OnPropertyChanged("Navigate" + DataFunctions.UppercaseFirst(dest));
        }
    }
}
