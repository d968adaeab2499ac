/*
 * Offers the three settings menu keys appContract, appSettings and appInfo, and turns a chosen key
 * into a property change notification named "Navigate" followed by the key passed through
 * DataFunctions.UppercaseFirst, which PropertyChanged subscribers can use to navigate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelriTro.Helpers;
using BelriTro.ViewModels;

namespace CynoTix.ViewModels
{
    class SettingsAppViewModel : BaseViewModel
    {
        public ObservableCollection<string> MenuItems { get; }

        public SettingsAppViewModel()
        {
            List<String> items = new List<string>();

            items.Add("appContract");
            items.Add("appSettings");
            items.Add("appInfo");
            MenuItems = new ObservableCollection<string>(items);
        }
        public void Navigate(string dest)
        {
            OnPropertyChanged("Navigate" + BelriTro.Helpers.DataFunctions.UppercaseFirst(dest));
        }
    }
}
