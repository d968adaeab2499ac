/*
 * Each time the page appears, fills Measures with the list MeasuresLog.GetLast100 returns, for
 * display on a debug page.
 */
using System;
using System.Collections.Generic;
using CynoTix.assets.resources;
using CynoTix.Services.Database;
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;
using ICommand = System.Windows.Input.ICommand;
using Command = Xamarin.Forms.Command;
using Command_T = Xamarin.Forms.Command<string>;

namespace CynoTix.ViewModels
{
    class SettingsAppDebugWorkoutsViewModel : BaseViewModel
    {
        private List<MeasuresLog> _measures;
        public List<MeasuresLog> Measures
        {
            get { return _measures; }
            set => SetProperty(ref _measures, value);
        }

        public override async void OnAppearing()
        {
            try
            {
                // Exceptions are swallowed, so on failure Measures keeps its previous value, which
                // is null on the first appearance.
                Measures = await MeasuresLog.GetLast100();
            }
            catch (Exception e)
            {

            }
        }
    }
}
