/*
 * Loads, fills in and saves the per-measure limits for one workout of one subject. Init reads the
 * stored limits, creates any that the template has but storage lacks, and builds
 * MeasuresConfigById for binding. SaveSettings writes every item back, sends the items over Ble
 * and then syncs them remotely. WorkoutId and Subjectslog must be set before either call. While
 * the page is shown, a database event for updated limits reruns Init on the main thread.
 */
using CynoTix.assets.resources;
using CynoTix.Services.AppConfig;
using CynoTix.Services.Database;
using BelriTro.Models;
using BelriTro.ViewModels;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

using Acr.UserDialogs;

namespace CynoTix.ViewModels
{
    class SettingsAppWorkoutViewModel : BelriTro.ViewModels.BaseViewModel
    {
        private List<MeasuresLimits> _workoutsMeasuresSettingsItems;
        
        private Byte _workoutId;
        public List<MeasuresLimits> WorkoutsMeasuresSettingsItems
        {
            get => _workoutsMeasuresSettingsItems;
            set => SetProperty(ref _workoutsMeasuresSettingsItems, value);
        }

        public Dictionary<byte, MeasureConfig> MeasuresConfigById = new Dictionary<byte, MeasureConfig>();

        public IxreLio.Models.Subjectslog Subjectslog { get; internal set; }
        public Byte WorkoutId
        {
            get => _workoutId;
            set => SetProperty(ref _workoutId, value);
        }


        public override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the removal in OnDisappearing, so a page that is no longer shown stops
            // reloading on database events.
            Globals.Db.DbEvent += OnDbEvent;
        }
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            Globals.Db.DbEvent -= OnDbEvent;
        }
        private async void OnDbEvent(object sender, DbEventArg e)
        {
            if (e.Type == DbEventType.MeasuresLimitsUpdated)
            {
                // Init sets a bound property and the toast touches the page, so both run on the
                // main thread, and the toast waits for the reload to finish.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.Init();

                    await Application.Current.MainPage.DisplayToastAsync("Soglie impostate da remoto", 3000);
                }
                );
            }
        }

        public async Task Init()
        {
            try
            {
                //carico impostazioni esistenti
                List<MeasuresLimits> settingsByWorkout = await MeasuresLimits.GetAllByWorkoutId(WorkoutId, Subjectslog);

                List<MeasuresLimits> settingsTemplated = MeasuresLimits.GetWorkoutMeasuresSettingsTemplate(Subjectslog);

                //importo la configurazione delle misure in un eleco che utilizzo per fare il bind successivamente
                MeasuresConfigById.Clear();
                foreach (MeasureConfig m in Globals.AppConfig.Measures.Values)
                {
                    // Blood pressure gets no entry under its own Id; instead two entries keyed 10
                    // and 11 are added from the systolic and diastolic configs. Dictionary.Add
                    // throws on a repeated key, so any clash ends in the alert in the catch block.
                    if (m.Key == "bloodpressure")
                    {
                        MeasuresConfigById.Add(10, MeasureConfig.MeasuresConfig["systolicpressure"]);
                        MeasuresConfigById.Add(11, MeasureConfig.MeasuresConfig["diastolicpressure"]);
                        continue;
                    }
                    this.MeasuresConfigById.Add(m.Id, m);
                }

                //controllo se alcune misure sono mancanti, devo quindi ri-importare la config delle misure
                if (settingsByWorkout == null || settingsByWorkout.Count < settingsTemplated.Count)
                {
                    if (settingsByWorkout == null)
                    {
                        settingsByWorkout = new List<MeasuresLimits>();
                    }
                    foreach (MeasuresLimits wms in settingsTemplated)
                    {
                        if (settingsByWorkout.FirstOrDefault(item => item.MeasuresId == wms.MeasuresId) == null)
                        {
                            wms.SubjectslogId2 = Subjectslog.Id2;
                            wms.WorkoutsId = WorkoutId;
                            await wms.Create();
                            settingsByWorkout.Add(wms);
                        }
                    }
                }

                WorkoutsMeasuresSettingsItems = settingsByWorkout;
            }
            catch (Exception)
            {
                // Any failure leaves WorkoutsMeasuresSettingsItems unchanged, because it is
                // assigned only at the end, and shows just an alert.
                await UserDialogs.Instance.AlertAsync(Languages.unable_to_initialize_thresholds);
            }
        }

        public async Task SaveSettings()
        {
            try
            {
                // The dictionary is keyed by MeasuresId, so a later item with the same id replaces
                // an earlier one in what is sent.
                Dictionary<Byte, MeasuresLimits> subjectsLogWorkoutsMeasuresSettings = new Dictionary<Byte, MeasuresLimits>();
                foreach (MeasuresLimits wms in WorkoutsMeasuresSettingsItems)
                {
                    await wms.Update();
                    subjectsLogWorkoutsMeasuresSettings[wms.MeasuresId] = wms;
                }
                // The steps run in order: every row is updated locally, then sent to the device
                // for this workout, then synced remotely. An exception at any step skips the rest
                // and goes to ManageException.
                await Globals.Ble.SendMeasuresLimitsAsync(WorkoutId, subjectsLogWorkoutsMeasuresSettings);
                await MeasuresLimits.SyncRemote(Subjectslog.Id, false);
            }
            catch (Exception e)
            {
                Globals.ManageException(e, "");
            }
        }
    }
}
