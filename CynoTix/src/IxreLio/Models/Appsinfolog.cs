using BelriTro.Services.Cloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace IxreLio.Models
{
    /// <summary>
    /// App installation record stored locally under "appInfo" and sent to the server on each
    /// update.
    /// </summary>
    public class Appsinfolog
    {
        public string Subjectslogid { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? StopDate { get; set; }
        public DateTime LastUsed { get; set; }
        public string PushNotificationToken { get; set; }
        public JObject DeviceInfo { get; set; }
        public string Version { get; set; }
        public Guid AppLoginId { get; set; }

        /// <summary>
        /// Legge l'appinfo della precedente esecuzione e poi effettua una chiamata per aggiornare il DB Globale nel caso sia connessa
        /// l'app a internet.
        /// Aggiorna l'appinfo salvandolo nelle Settings/SecureStorage
        /// </summary>
        /// <param name="pushNotificationToken">
        /// Il token per le notifiche push, null per non modificarlo rispetto al precedente; può essere modificato in seguito ad eventi esterni ma succede RARAMENTE ed
        /// è quasi sempre omesso, viene semplicemente sovrascritto con il precedente valore
        /// </param>
        public async static Task<bool> Update(string pushNotificationToken = null, DateTime? stopDate = null)
        {
            try
            {

                string appInfoStr = await Globals.AppConfig.GetValue<string>("appInfo");
                Appsinfolog appInfo;

                // First run or cleared storage: a new login id is generated and device details are
                // captured only now, then reused from storage afterwards.
                if (string.IsNullOrEmpty(appInfoStr))
                {
                    appInfo = new Appsinfolog()
                    {
                        AppLoginId = Guid.NewGuid(),
                        StartDate = DateTime.UtcNow,
                        DeviceInfo = new JObject()
                        {
                            { "Manufacturer", Xamarin.Essentials.DeviceInfo.Manufacturer },
                            { "Name", Xamarin.Essentials.DeviceInfo.Name },
                            { "DeviceType", Xamarin.Essentials.DeviceInfo.DeviceType.ToString() },
                            { "VersionString", Xamarin.Essentials.DeviceInfo.VersionString },
                            { "Model", Xamarin.Essentials.DeviceInfo.Model },
                            { "Platform", Xamarin.Essentials.DeviceInfo.Platform.ToString() },
                            { "Idiom", Xamarin.Essentials.DeviceInfo.Idiom.ToString() }
                        }
                    };
                }
                else
                    appInfo = JObject.Parse(appInfoStr).ToObject<Appsinfolog>();

                System.Console.WriteLine("AppInfo " + appInfo.AppLoginId.ToString());
                // Nel caso non sia valorizzato lo imposta con utente predefinito o con l'ultimo loggato
                if (string.IsNullOrEmpty(appInfo.Subjectslogid))
                {
                    Subjectslog subjectslog = await Subjectslog.FindLoggedUser();
                    appInfo.Subjectslogid = subjectslog?.Id;
                }

                // Valorizza il parametro se passato, altrimenti lo imposta con il valore precedente
                if (!string.IsNullOrEmpty(pushNotificationToken))
                    appInfo.PushNotificationToken = pushNotificationToken;

                // A stop date marks the end of this session; the stored record is then cleared so
                // the next run starts a new AppLoginId.
                if (stopDate.HasValue)
                    appInfo.StopDate = stopDate;

                // LastUsed and Version are refreshed on every call, even when nothing else
                // changed.
                appInfo.LastUsed = DateTime.UtcNow;
                appInfo.Version = VersionTracking.CurrentVersion;

                // Aggiorna l'appinfoStr
                appInfoStr = JObject.FromObject(appInfo).ToString(Formatting.None);

                // Salva l'appinfo aggiornato
                if (!stopDate.HasValue)
                    await Globals.AppConfig.SetValue("appInfo", appInfoStr);
                else
                    await Globals.AppConfig.SetValue("appInfo", null);

                // Trasferisce l'appinfo al server
                return await CloudController.CloudRequest<System.Net.HttpStatusCode>($"{Globals.ApiUrl}Subjectslog/Appsinfo"
                    , System.Net.Http.HttpMethod.Post, appInfoStr) == System.Net.HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                // Any failure, including storage or parsing, is reported and returns false rather
                // than throwing.
                Globals.ManageException(e);
                return false;
            }
        }
    }
}
