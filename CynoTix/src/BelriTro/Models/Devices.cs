/*
 * Device model catalogue entry. Byte constants name the model and platform codes, and the class
 * maps to a local Devices table reached through the Globals.Ble connection. Single records are
 * fetched from the cloud by id. InitData must run before any local query so that the table exists.
 */
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using SQLite;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    [Table("Devices")]
    public class Devices : BaseModelBle
    {
        public const byte DEVICE_IOS = 1;
        public const byte DEVICE_ANDROID = 2;
        public const byte DEVICE_AP_V1 = 10;
        public const byte DEVICE_AP_V2 = 11;
        public const byte DEVICE_S7 = 12;
        public const byte DEVICE_S1 = 15;
        public const byte DEVICE_I7 = 13;
        public const byte DEVICE_R7 = 14;
        public const byte DEVICE_C2 = 15;
        public const byte DEVICE_S3 = 16;
        public const byte DEVICE_UNKNOWN = 0;
        [PrimaryKey, AutoIncrement]
        public byte Id { get; set; }
        public byte ModelId { get; set; }
        public byte DeviceTypeId { get; set; }
        public string Notes1 { get; set; }
        public string Notes2 { get; set; }

        private static async Task<SQLiteAsyncConnection> GetConnection()
        {
            // All local access goes through Globals.Ble rather than Globals.Db, the same
            // connection DevicesLog uses.
            return await Globals.Ble.GetConnection();
        }
        public static async Task InitData()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            await conn.CreateTableAsync<Devices>();
        }
        public static async Task<Devices> GetRemote(byte id)
        {
            // The id is appended as a path segment, so id 12 requests Devices/12.
            return await CloudController.CloudRequest<Devices>(Globals.ApiUrl + "Devices/" + id, HttpMethod.Get);
        }
    }
}
