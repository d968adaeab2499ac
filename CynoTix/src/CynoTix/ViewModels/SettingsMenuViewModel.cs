/*
 * Builds the settings menu as a list of entry keys chosen from the logged user and the app
 * configuration. The list is loaded asynchronously from the constructor and announced with a
 * MenuItems property change; Navigate signals a chosen key as a property-change notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelriTro.Helpers;
using BelriTro.ViewModels;
using System.Threading.Tasks;
using IxreLio.Models;

namespace CynoTix.ViewModels
{
    class SettingsMenuViewModel : BaseViewModel
    {
        public ObservableCollection<string> MenuItems { get; set; }
       
        public SettingsMenuViewModel()
        {
            // Not awaited, so MenuItems stays null until the logged user has been loaded.
            InitMenuItems();
        }

        private async Task InitMenuItems()
        {
            
            List<string> menuItems = new List<string>();

            Subjectslog loggedUser = await Subjectslog.FindLoggedUser();

            if (!loggedUser.IsAnonymous)
            {
                menuItems.Add("users");
            }
            menuItems.Add("app");

            // The resulting order is users, app, devices, developer, logout. Devices needs only
            // the "device" key in Services, while developer is decided by IsServiceEnabled.
            if (Globals.AppConfig.Services.ContainsKey("device"))
            {
                menuItems.Add("devices");
            }

            if (Globals.AppConfig.IsServiceEnabled("debug"))
            {
                menuItems.Add("developer");
            }
            
            menuItems.Add("logout");

            this.MenuItems = new ObservableCollection<string>(menuItems);
            this.OnPropertyChanged("MenuItems");
        }
        public void Navigate(string dest)
        {
            this.OnPropertyChanged("Navigate" + DataFunctions.UppercaseFirst(dest));
        }
    }
}
