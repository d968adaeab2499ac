/*
 * Holds the workout menu: six entries, each with its own list of measure range items seeded from
 * the shared default list. HideShowListItem expands one entry and collapses the one expanded
 * before it. Changes to an entry reach the view by writing the same object back to its index in
 * MenuItems, which raises a replace notification on the ObservableCollection. Navigation is not
 * done here; it is signalled as a PropertyChanged event named "Navigate" plus the destination, for
 * listeners to act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

using CynoTix.Models;
using BelriTro.Helpers;
using BelriTro.Models;
using CynoTix.assets.resources;

using Acr.UserDialogs;

namespace CynoTix.ViewModels
{
    class SettingsAppWorkoutsViewModel : INotifyPropertyChanged
    {
        public AppWorkoutsMenuItem SelectedWorkoutItem;
        public ObservableCollection<AppWorkoutsMenuItem> MenuItems { get; } = new ObservableCollection<AppWorkoutsMenuItem>
        {
            new AppWorkoutsMenuItem{WokoutType=0 , WokoutIcon= "\uf4cc", AppMeasureItems = new List<SettingsAppMeasureItem>(SettingsMeasureItemsMOCK)},
            new AppWorkoutsMenuItem{WokoutType=2 , WokoutIcon= "\uf554", AppMeasureItems = new List<SettingsAppMeasureItem>(SettingsMeasureItemsMOCK)},
            new AppWorkoutsMenuItem{WokoutType=3 , WokoutIcon= "\uf70c", AppMeasureItems = new List<SettingsAppMeasureItem>(SettingsMeasureItemsMOCK)},
            new AppWorkoutsMenuItem{WokoutType=4 , WokoutIcon= "\uf84a", AppMeasureItems = new List<SettingsAppMeasureItem>(SettingsMeasureItemsMOCK)},
            new AppWorkoutsMenuItem{WokoutType=5 , WokoutIcon= "\uf5c4", AppMeasureItems = new List<SettingsAppMeasureItem>(SettingsMeasureItemsMOCK)},
            new AppWorkoutsMenuItem{WokoutType=6 , WokoutIcon= "\uf44b", AppMeasureItems = new List<SettingsAppMeasureItem>(SettingsMeasureItemsMOCK)},
        };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Default limits copied into every menu entry. In each entry RangeValue1 and RangeValue2
        /// lie within MinValue..MaxValue, with RangeValue1 below RangeValue2; for example, id 4
        /// spans 40..220 with a 70..120 range and ticks every 20.
        /// </summary>
        public static List<SettingsAppMeasureItem> SettingsMeasureItemsMOCK { get; } = new List<SettingsAppMeasureItem>
        {
            new SettingsAppMeasureItem { MeasureId=4, MinValue=40, MaxValue=220, RangeValue1=70, RangeValue2=120, TickFrequency=20 },
            new SettingsAppMeasureItem { MeasureId=10, MinValue=90, MaxValue=150, RangeValue1=100, RangeValue2=140, TickFrequency=10 },
            new SettingsAppMeasureItem { MeasureId=11, MinValue=50, MaxValue=120, RangeValue1=70, RangeValue2=90, TickFrequency=10 },
            new SettingsAppMeasureItem { MeasureId=12, MinValue=35, MaxValue=42, RangeValue1=35, RangeValue2=36, TickFrequency=1 },
            new SettingsAppMeasureItem { MeasureId=17, MinValue=70, MaxValue=100, RangeValue1=80, RangeValue2=90, TickFrequency=5 },
            new SettingsAppMeasureItem { MeasureId=52, MinValue=0, MaxValue=20, RangeValue1=9, RangeValue2=19, TickFrequency=5 },
            new SettingsAppMeasureItem { MeasureId=55, MinValue=80, MaxValue=250, RangeValue1=140, RangeValue2=190, TickFrequency=20 }
        };

        public IxreLio.Models.Subjectslog Subjectslog { get; internal set; }


        /// <summary>
        /// SelectedWorkoutItem must be set and must be present in MenuItems. Unlike
        /// UpdateMenuItems, this method has no catch, so a null or absent item throws.
        /// </summary>
        public void UpdateSelectedItem(List<SettingsAppMeasureItem> valueUpdated)
        {
            SelectedWorkoutItem.AppMeasureItems = valueUpdated;
            int index = MenuItems.IndexOf(SelectedWorkoutItem);
            MenuItems[index] = SelectedWorkoutItem;
        }

        AppWorkoutsMenuItem _currentMenuItem;

        /// <summary>
        /// Works as an accordion toggle. Tapping A expands it, tapping B then collapses A and
        /// expands B, and tapping B again collapses B but keeps it as the current item.
        /// </summary>
        public void HideShowListItem(AppWorkoutsMenuItem item)
        {
            if (_currentMenuItem == item)
            {
                item.IsVisible = !item.IsVisible;
                UpdateMenuItems(item);

                _currentMenuItem = item;
                return;
            }

            if (_currentMenuItem != null)
            {
                _currentMenuItem.IsVisible = false;
                UpdateMenuItems(_currentMenuItem);
            }

            item.IsVisible = true;
            UpdateMenuItems(item);

            _currentMenuItem = item;
        }

        void UpdateMenuItems(AppWorkoutsMenuItem item)
        {
            try
            {
                // IndexOf returns -1 for an item not in the collection, and the indexer then
                // throws; the exception is caught and only logged.
                int index = MenuItems.IndexOf(item);
                MenuItems[index] = item;                
            }
            catch (Exception e)
            {
                Console.WriteLine("Eccezione update MenuItems: " + e.StackTrace);
            }
        }


        public void Navigate(string dest)
        {
            OnPropertyChanged("Navigate" + DataFunctions.UppercaseFirst(dest));
        }

        /// <summary>
        /// Unlike Navigate, the argument is used as given with no change to its first letter, and
        /// each read of this property builds a new Command.
        /// </summary>
        public ICommand NavigateCommand => new Command<string>(
            (string arg) =>
            {
                OnPropertyChanged("Navigate" + arg);
            }
        );

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
