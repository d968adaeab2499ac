/*
 * When the page appears, loads the logged subject's measurements between 06:00 and 22:00 of the
 * current local day and passes them to MeasuresLogsDataSource under the name "calories". Any error
 * goes to Globals.ManageException.
 */
using BelriTro.DataSources;
using BelriTro.Models;
using BelriTro.ViewModels;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CynoTix.ViewModels
{
    public class NutritionViewModel : BaseViewModel
    {
        #region properties 

        private MeasuresLogsDataSource _dataSource;

        public MeasuresLogsDataSource DataSource
        {
            get { return _dataSource; }
            set { SetProperty(ref _dataSource, value); }
        }
        #endregion

        public async override void OnAppearing()
        {
            await LoadData();
        }

        async Task LoadData()
        {
            try
            {
                // prendo il soggetto
                Subjectslog loggedSubject = await Subjectslog.FindLoggedUser();
                // la tipologia di misura è la 2 (altre misurazioni)
                // prendo le misurazioni delle kcal del giorno

                // giorno corrente dalla mezzanotte alla mezzanotte
                DateTime startTime = DateTime.Now.Date.ToUniversalTime();
                // Both bounds start at local midnight converted to UTC, so the added hours count
                // in local time. At UTC+2, midnight is 22:00 UTC of the previous day, and adding 6
                // and 22 hours gives 04:00 and 20:00 UTC, which are 06:00 and 22:00 local time.
                DateTime endTime = DateTime.Now.Date.ToUniversalTime();
                // dalle 6 alle 22
                startTime = startTime.AddHours(6);
                endTime = endTime.AddHours(22);

                
                List<MeasuresLog> measureLogsCalories = await MeasuresLog.GetByMeasureDate(2, loggedSubject, startTime, endTime);

                DataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource("calories", startTime, endTime, "daylight", true, measureLogsCalories, false);


            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
        }
    }
}
