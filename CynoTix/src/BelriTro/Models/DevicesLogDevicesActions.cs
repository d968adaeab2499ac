/*
 * Log of actions taken on devices, such as assigning one to a subject, stored through the
 * Globals.Ble connection and pushed to the cloud. Each new row starts with NeedSync set to true.
 * SyncRemote posts all pending rows in one request and clears their flags only afterwards, so a
 * failed post leaves them queued for the next call. Payload holds the subject identifier, which
 * the lookups match against userId before ordering by TimeStampId to get the latest entry.
 */
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace BelriTro.Models
{
    [Table("DevicesLogDevicesActions")]
    public class DevicesLogDevicesActions : BaseModelBle
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public Guid DeviceLogId { get; set; }
        public DateTime TimeStampId { get; set; }
        public byte DevicesActionsId { get; set; }
        public string Payload { get; set; }
        public Boolean NeedSync { get; set; }

        public static async Task InitData()
        {
            var conn = await GetConnection();
            await conn.CreateTableAsync<DevicesLogDevicesActions>();
        }
        /// <summary>
        /// Returns the latest action of any type for this device and subject, or null.
        /// </summary>
        public static async Task<DevicesLogDevicesActions> FindByDeviceLogId(Guid deviceLogId, string userId)
        {
            return await (await GetConnection()).Table<DevicesLogDevicesActions>().Where(x => x.DeviceLogId == deviceLogId && 
              x.Payload.Equals(userId)).OrderByDescending(x => x.TimeStampId).FirstOrDefaultAsync();
        }
        public static async Task<List<DevicesLogDevicesActions>> FindToSync()
        {
            return await (await GetConnection()).Table<DevicesLogDevicesActions>().Where(x => x.NeedSync == true).ToListAsync();
        }
        /// <summary>
        /// Limited to assignment actions, so it returns the subject's most recent device
        /// assignment, or null when none is logged.
        /// </summary>
        public static async Task<DevicesLogDevicesActions> FindLastUsed(string userId)
        {
            return await (await GetConnection()).Table<DevicesLogDevicesActions>().Where(x => x.DevicesActionsId == DevicesActions.ASSEGNAZIONE && x.Payload.Equals(userId)).OrderByDescending(x => x.TimeStampId).FirstOrDefaultAsync();
        }
        public static async Task<DevicesLogDevicesActions> FindLastUsedRemote(string userId)
        {
            return await CloudController.CloudRequest<DevicesLogDevicesActions>(Globals.ApiUrl + "DevicesLogDevicesActions/LastUsed" + "?SubjectsLogId=" + userId, HttpMethod.Get);
        }
        /// <summary>
        /// Records the action with a UTC timestamp and the device's current subject as payload,
        /// then tries an immediate sync. A sync failure is handled inside SyncRemote and leaves the
        /// local row pending.
        /// </summary>
        public static async Task AssignDevice(DevicesLog devicesLog, byte deviceActionId = DevicesActions.ASSEGNAZIONE)
        {
            DevicesLogDevicesActions devicesLogAction = new DevicesLogDevicesActions() { 
                DeviceLogId = devicesLog.Id,
                DevicesActionsId = deviceActionId,
                TimeStampId = DateTime.Now.ToUniversalTime(),
                Payload = devicesLog.CurrentSubjectslogId2.ToString(),
                NeedSync = true
            };
            await devicesLogAction.Create();
            await DevicesLogDevicesActions.SyncRemote();
        }
        public static async Task SetNeedSyncFalse(List<DevicesLogDevicesActions> synced)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            // Clears only the rows sent, so rows added after FindToSync read the list stay pending.
            foreach (var action in synced)
                await conn.ExecuteAsync("UPDATE DevicesLogDevicesActions SET NeedSync = false WHERE Id = ?;", action.Id);
        }
        public static async Task<bool> SyncRemote()
        {
            try
            {
                var devicesLogActions = await FindToSync();
                if (devicesLogActions.Count > 0)
                {
                    // The returned status is not checked; only an exception stops the flags from
                    // being cleared.
                    var result = await CloudController.CloudRequest<HttpStatusCode>(Globals.ApiUrl + "DevicesLogDevicesActions/Multiple", HttpMethod.Post, JArray.FromObject(devicesLogActions).ToString());
                    await SetNeedSyncFalse(devicesLogActions);
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                return false;
            }

            return true;
        }
    }
}
