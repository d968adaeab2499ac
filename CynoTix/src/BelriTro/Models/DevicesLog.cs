/*
 * Local record of a physical device, keyed by a Guid that can be built from its MAC address; it
 * also holds the live Bluetooth session and values for display. Stored columns sync with the
 * cloud: Create and Update stamp Updatedate, FindToSync selects rows changed after a sync time,
 * and SyncRemote pulls remote rows before posting local changes. InitAPDeviceAsync connects
 * through the BLE adapter and builds an IAPDevice, whose presence drives IsFoundInRange,
 * ConnectionStatus and GetConnectionState. Members marked Ignore live only in memory.
 */
using BelriTro.Models.Base;
using BelriTro.Services.Bluetooth.Devices;
using BelriTro.Services.Cloud;
using SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxreLio.Models;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BelriTro.Helpers;

namespace BelriTro.Models
{
    [Table("DevicesLog")]
    public class DevicesLog : BaseModelBle
    {
        public const byte DEVICE_BLE = 1;
        public const byte DEVICE_ANT = 2;
        /// <summary>
        /// As a JSON-ignored field it is not serialized, and sqlite-net maps only properties, so it
        /// is held in memory only.
        /// </summary>
        [JsonIgnore]
        public bool? BatteryLow;
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Mac { get; set; }
        public byte DevicesId { get; set; }
        public byte DevicesTypesId { get; set; }
        public string FirmwareId { get; set; }
        public string Notes1 { get; set; }
        /// <summary>
        /// Identifier of the subject the device is assigned to; AssignDevice writes it as the
        /// action payload.
        /// </summary>
        public Guid CurrentSubjectslogId2 { get; set; }

        [Ignore, JsonIgnore]
        public Subjectslog CurrentSubjectslog { get; set; }
        public string Name1 { get; set; }
        public DateTime Updatedate { get; set; }

        /// <summary>
        /// Reads lotId from the JSON in Notes1. An empty Notes1 or text that fails to parse yields
        /// an empty string instead of throwing.
        /// </summary>
        [Ignore, JsonIgnore]
        public string LotId
        {
            get
            {
                if (string.IsNullOrEmpty(Notes1))
                {
                    return "";
                }

                try
                {
                    return JObject.Parse(Notes1).Value<string>("lotId");
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 0xFF stands for a major version that has not been set yet; the value is held only in
        /// memory.
        /// </summary>
        [Ignore, JsonIgnore]
        public byte FirmwareMajorVersion { get; set; } = 0xFF;

        /// <summary>
        /// Zero means no signal reading, and RssiIcon returns null for it.
        /// </summary>
        [Ignore, JsonIgnore]
        public int Rssi { get; set; } = 0;
        [Ignore, JsonIgnore]
        public Boolean Initializing { get; set; } = false;

        /// <summary>
        /// Groups the MAC into blocks of four upper-case hex digits, so aa-bb-cc-dd-ee-ff becomes
        /// AABB-CCDD-EEFF. Null, empty, or values shorter than 12 characters are returned
        /// unchanged.
        /// </summary>
        [Ignore, JsonIgnore]
        public string MacFormatted
        {
            get
            {
                if (string.IsNullOrEmpty(Mac) || Mac.Length < 12)
                {
                    return Mac;
                }
                string defString = Mac.Replace("-", "").ToUpper();
                return defString.Substring(0, 4) + "-" + defString.Substring(4, 4) + "-" + defString.Substring(8, 4);
            }
        }

        /// <summary>
        /// Live BLE session, set by InitAPDeviceAsync and cleared there on failure; null means
        /// there is no session.
        /// </summary>
        [Ignore, JsonIgnore]
        public IAPDevice APDevice { get; set; }

        [Ignore, JsonIgnore]
        public Boolean IsFoundInRange { get { return APDevice != null; } }

        [Ignore, JsonIgnore]
        public String ConnectionStatus
        {
            get
            {
                if (APDevice == null)
                {
                    return "Not found";
                }
                else if (!APDevice.IsConnected)
                {
                    return "Found not connected";
                }
                else
                {
                    return "Connected";
                }
            }
        }

        [Ignore, JsonIgnore]
        public Boolean ProximityEnabled { get; set; }

        /// <summary>
        /// Picks one of four glyph strings by signal band: below -110, -110 to -91, -90 to -71, and
        /// -70 or stronger. For example, -95 gives the second glyph. It has no JsonIgnore, so
        /// JArray.FromObject includes it in uploads.
        /// </summary>
        public String RssiIcon
        {
            get
            {
                if (Rssi == 0)
                {
                    return null;
                }
                else if (Rssi < -110)
                {
                    return "\uF691";
                }
                else if (Rssi < -90)
                {
                    return "\uF692";
                }
                else if (Rssi < -70)
                {
                    return "\uF693";
                }
                else
                {
                    return "\uF690";
                }
            }
        }
        /// <summary>
        /// Returns the cloud's lastFirmware value for this device's model, or throws with a
        /// localized message. It requires both FirmwareId and DevicesId to be set, and it rejects
        /// one specific firmware identifier as not upgradable. It then reads lastFirmware from the
        /// remote Devices record's Notes2 JSON and compares it with FirmwareId. Comparator results
        /// 0 and 1 both throw the already-latest message, -1 returns lastFirmware, and any other
        /// value returns null.
        /// </summary>
        public async Task<String> LastFirmwareVersion()
        {
            if (string.IsNullOrEmpty(FirmwareId) || DevicesId == 0)
            {
                throw new Exception(CynoTix.assets.resources.Languages.device_id_or_firmware_id_not_set);
            }
            if (FirmwareId.Contains("20201023.S7.1.NX")) {
                throw new Exception(CynoTix.assets.resources.Languages.device_not_upgradable);
            }
            var device = await Devices.GetRemote(DevicesId);
            // If Notes2 is not a JSON object, Parse throws and the exception reaches the caller.
            JObject notes2 = JObject.Parse(device.Notes2);
            if (!notes2.ContainsKey("lastFirmware"))
            {
                throw new Exception(CynoTix.assets.resources.Languages.unable_to_retrieve_device_firmware);
            }
            string lastFirmware = notes2.Value<string>("lastFirmware");
            switch (DataFunctions.FirmwareComparator(lastFirmware, FirmwareId)) {
                case 0:
                    throw new Exception(CynoTix.assets.resources.Languages.the_firmware_installed_is_the_latest_available);
                case 1:
                    throw new Exception(CynoTix.assets.resources.Languages.the_firmware_installed_is_the_latest_available);
                case -1:
                    return lastFirmware;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns 2 when a row with this Id already exists and 1 after inserting it with the given
        /// type. If any step throws, it passes the exception to Globals.ManageException and returns
        /// 0. The type is assigned only on insert.
        /// </summary>
        public async Task<int> CreateIfMissing(byte devicesType)
        {
            try
            {
                var conn = await GetConnection();
                if (await conn.ExecuteScalarAsync<long>("SELECT COUNT(*) FROM DevicesLog WHERE Id = ?", Id) > 0)
                {
                    return 2;
                }
                else
                {
                    DevicesTypesId = devicesType;
                    await Create();
                    return 1;
                }
            } catch (Exception ex)
            {
                Globals.ManageException(ex);
                return 0;
            }
        }
        /// <summary>
        /// Puts the MAC's hex digits into the last group of an otherwise zero Guid, so bytes 12 34
        /// 56 78 9A BC give 00000000-0000-0000-0000-123456789ABC. The Guid constructor throws
        /// unless there are exactly six bytes, because that group needs 12 hex digits.
        /// </summary>
        public static Guid Mac2Guid(byte[] macBytes)
        {
            return new Guid("00000000-0000-0000-0000-" + BitConverter.ToString(macBytes).Replace("-", string.Empty));
        }
        /// <summary>
        /// Reverses Mac2Guid. The default Guid string starts its last group at index 24, and that
        /// group is split into three blocks of four. The example above returns 1234-5678-9abc, in
        /// lower case, because Guid.ToString emits lower case.
        /// </summary>
        public static string Guid2Mac(Guid id)
        {
            string macAddressBytesString = id.ToString();
            return macAddressBytesString.Substring(24, 4) + "-" + macAddressBytesString.Substring(28, 4) + "-" + macAddressBytesString.Substring(32, 4);
        }
        /// <summary>
        /// Covers the same three cases as ConnectionStatus, returned as an enum instead of display
        /// text.
        /// </summary>
        public ConnectionState GetConnectionState()
        {
            if (APDevice == null)
            {
                return ConnectionState.ConnectionNone;
            }
            else if (APDevice.IsConnected)
            {
                return ConnectionState.ConnectionActive;
            }
            else
            {
                return ConnectionState.ConnectionReady;
            }
        }
        /// <summary>
        /// Returns true at once when a session already exists. Otherwise it sets Initializing,
        /// connects to the known device by Id, and lets APDeviceFactory build the wrapper, then
        /// calls OnConnected before InitDeviceAsync. A null wrapper or any exception clears
        /// Initializing and APDevice, reports through Globals.ManageException and returns false.
        /// Because APDevice is cleared, the next call starts a fresh connection instead of taking
        /// the early return.
        /// </summary>
        public async Task<bool> InitAPDeviceAsync()
        {
            try
            {
                if (APDevice != null)
                {
                    return true;
                }

                this.Initializing = true;
                IDevice defDevice = await Globals.Ble.Adapter.ConnectToKnownDeviceAsync(Id, new ConnectParameters(autoConnect: false, forceBleTransport: true));
                APDevice = await APDeviceFactory.CreateAPDevice(defDevice);
                if (APDevice == null)
                {
                    throw new Exception(CynoTix.assets.resources.Languages.device_not_supported);
                }

                await APDevice.OnConnected();
                await APDevice.InitDeviceAsync();
                
                this.Initializing = false;
                return APDevice != null;
                
            }
            catch (Exception e)
            {
                this.Initializing = false;
                APDevice = null;
                Globals.ManageException(e);
            }
            return false;
        }
        /// <summary>
        /// Returns the first local row of the given type, or null; when several rows match, their
        /// order is not specified.
        /// </summary>
        public async static Task<DevicesLog> FindByDeviceType(byte devicesTypesId)
        {

            return await (await Globals.Ble.GetConnection()).Table<DevicesLog>().Where(x => x.DevicesTypesId == devicesTypesId).FirstOrDefaultAsync();

        }
        public async static Task<DevicesLog> FindById(Guid id)
        {
            return await (await Globals.Ble.GetConnection()).Table<DevicesLog>().Where(x => x.Id == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// The comparison is strict, so a row stamped exactly at lastSync is not selected.
        /// </summary>
        public async static Task<List<DevicesLog>> FindToSync(DateTime lastSyncDate)
        {
            var conn = await Globals.Ble.GetConnection();
            return await conn.Table<DevicesLog>().Where(x => x.Updatedate > lastSyncDate).ToListAsync();
        }
        public async static Task DeleteById(Guid id)
        {
            var conn = await Globals.Ble.GetConnection();
            await conn.Table<DevicesLog>().Where(x => x.Id == id).DeleteAsync();
        }
        public async static Task<List<DevicesLog>> GetAll(byte devicesTypeId)
        {
            var conn = await Globals.Ble.GetConnection();
            return await conn.Table<DevicesLog>().Where(dl => dl.DevicesTypesId == devicesTypeId).ToListAsync();
        }
        /// <summary>
        /// lastSync is sent in the sortable "s" format, which carries no time-zone suffix.
        /// </summary>
        public async static Task<List<DevicesLog>> FindToSyncRemote(Guid subjectslogId2, DateTime lastSync)
        {
            return await CloudController.CloudRequest<List<DevicesLog>>(Globals.ApiUrl + "DevicesLog/Multiple?subjectsLogId2=" + subjectslogId2.ToString() + "&lastSync=" + lastSync.ToString("s"), HttpMethod.Get);
        }
        /// <summary>
        /// Stamps Updatedate in UTC before saving so that FindToSync picks the row up; Update below
        /// does the same.
        /// </summary>
        public override Task Create()
        {
            Updatedate = DateTime.UtcNow;
            return base.Create();
        }
        public override Task Update()
        {
            Updatedate = DateTime.UtcNow;
            return base.Update();
        }
        /// <summary>
        /// Saving first gives the row a fresh Updatedate, so SyncRemote includes it whenever
        /// lastSync is earlier than now.
        /// </summary>
        public async Task UpdateAndSync(DateTime lastSync)
        {
            await this.Update();
            await SyncRemote(lastSync);
        }
        public async static Task<Boolean> ResetRemote()
        {
            try
            {
                
            }catch(Exception e)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads the local rows to upload before pulling. For every subject log it then fetches
        /// remote rows changed since lastSync and saves those that already exist locally; remote
        /// rows unknown locally are skipped. Because the upload list was read first, rows
        /// overwritten by the pull are not posted back in this call. Any failure is reported
        /// through Globals.ManageException and returns false, and no upload happens if the pull
        /// fails.
        /// </summary>
        public async static Task<Boolean> SyncRemote(DateTime lastSync)
        {
            try
            {
                var devicesLogs = await FindToSync(lastSync);

                var subjctsLog = await Subjectslog.GetAll();
                foreach (var subjlog in subjctsLog)
                {
                    var devicesLogsRemote = await FindToSyncRemote(subjlog.Id2, lastSync);
                    foreach (var deviceLog in devicesLogsRemote)
                    {
                        if ((await FindById(deviceLog.Id)) != null)
                        {
                            // Update restamps Updatedate with the local UTC time, replacing the
                            // remote value.
                            await deviceLog.Update();
                        }
                    }
                }

                // No request is made when nothing has changed locally.
                if (devicesLogs.Count > 0)
                {
                    await CloudController.CloudRequest<HttpStatusCode>(Globals.ApiUrl + "DevicesLog/Multiple", HttpMethod.Post, JArray.FromObject(devicesLogs).ToString());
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

    /// <summary>
    /// Plain carrier of an action code with its device record and subject id; it has no storage of
    /// its own.
    /// </summary>
    public class DevicesLogSubjectsLogAction
    {
        public byte DevicesActionsId { get; set; }
        public DevicesLog DevicesLog { get; set; }
        public string SubjectsLogId { get; set; }
    }
}
