using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.BLE;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using SQLite;
using BelriTro.Helpers;
using BelriTro.Services;
using static System.Math;

namespace BelriTro.Models
{
    /// <summary>
    /// TABELLA DI LOG DEI DATI DI ADVERTISING
    /// </summary>
    [Table("AdvertiseLog")]
    public class AdvertiseLog : BaseModelCynoTix
    {
        /// <summary>
        /// SQLite assigns the Id on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public Int64 Id { get; set; }

        public String Nick { get; set; }

        /// <summary>
        /// ID DEL DISPOSITIVO
        /// </summary>
        public Guid DeviceId { get; set; }


        /// <summary>
        /// NOME DEL DISPOSITIVO
        /// </summary>
        public Byte[] DeviceName { get; set; }


        /// <summary>
        /// RSSI DEL SEGNALE ATTUALE
        /// </summary>
        public Int32 Rssi { get; set; }


        /// <summary>
        /// TIMESTAMP LOCALE/RTC DEL TELEFONO
        /// </summary>
        public DateTime Timestamp { get; set; }


        /// <summary>
        /// CALORIE CALCOLATE
        /// </summary>
        public Int16 Calories { get; set; }


        /// <summary>
        /// PASSI CONTATI
        /// </summary>
        public Int16 Steps { get; set; }


        /// <summary>
        /// BATTITO CARDIACO
        /// </summary>
        public Byte HeartRate { get; set; }

        /// <summary>
        /// SATURAZIONE O2 NEL SANGUE
        /// </summary>
        public byte Saturation { get; set; } = 0;

        /// <summary>
        /// LIVELLO DI STRESS
        /// </summary>
        public byte StressLevel { get; set; } = 0;

        /// <summary>
        /// FREQUENZA RESPIRATORIA
        /// </summary>
        public byte RespiratoryRate { get; set; } = 0;

        /// <summary>
        /// VALORE DI PRESSIONE SISTOLICA (MMHG)
        /// </summary>
        public Byte BloodPressureSysolic { get; set; }

        /// <summary>
        /// VALORE DI PRESSIONE DIASTOLICA (MMHG)
        /// </summary>
        public Byte BloodPressureDiastolic { get; set; }

        /// <summary>
        /// LIVELLO DI CARICA BATTERIA
        /// </summary>
        public Byte BatteryLevel { get; set; }

        /// <summary>
        /// INDICE DI CONFIDENZA DELL'ALGORITMO NELLA STIMA
        /// </summary>
        public Byte TrustLevel { get; set; }

        /// <summary>
        /// Not written by ToCsv or ToLog.
        /// </summary>
        public Int16 HeartRateVariability { get; set; } = 0;

        /// <summary>
        /// ULTIMO BATTITO CARDIACO LETTO
        /// </summary>
        public Byte RawHeartRate { get; set; }

        /// <summary>
        /// APIDENZA SUL CORRETTO FUNZIONAMENTO DEL SENSORE
        /// </summary>
        public Byte RawTrustLevel { get; set; }

        /// <summary>
        /// CONTATORE DI SICUREZZA
        /// </summary>
        public Byte Counter { get; set; }


        /// <summary>
        /// TEMPERATURA MISURATA
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// MAC DEL DISPOSITIVO PIO' VICINO
        /// </summary>
        [Ignore]
        public PhysicalAddress NearDeviceMac { get; set; }

        /// <summary>
        /// RSSI DEL DISPOSITIVO PIO' VICINO
        /// </summary>
        public Byte NearDeviceRssi { get; set; } = 0;

        public AdvertiseLog()
        {
        }

        public AdvertiseLog(Guid deviceId, String nick)
        {
            DeviceId = deviceId;
            Nick = nick;
        }

        /// <summary>
        /// Must run before any query on the table; CreateTableAsync also adds new columns to an
        /// existing table.
        /// </summary>
        public static async Task InitData()
        {
            var conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<AdvertiseLog>();
        }

        /// <summary>
        /// Fields are separated by semicolons, and Rssi, Steps and the later sensor fields are left
        /// out. Timestamp uses the current culture's format, and a Nick containing ";" breaks the
        /// columns.
        /// </summary>
        public string ToCsv()
        {
            string csvSep = ";";
            return (Id.ToString() + csvSep +
                    DeviceId.ToString() + csvSep +
                    Nick + csvSep +
                    Timestamp.ToString() + csvSep +
                    Calories.ToString() + csvSep +
                    HeartRate.ToString() + csvSep +
                    BloodPressureSysolic.ToString() + csvSep +
                    BloodPressureDiastolic.ToString() + csvSep +
                    BatteryLevel.ToString() + csvSep +
                    TrustLevel.ToString() + csvSep +
                    RawHeartRate.ToString() + csvSep +
                    RawTrustLevel.ToString() + csvSep +
                    Counter.ToString()
                );
        }

        /// <summary>
        /// The time shown is the current time, not Timestamp.
        /// </summary>
        public string ToLog()
        {
            return (System.DateTime.Now.ToString("T") +
                    " - " +
                    DeviceId.ToString().Substring(25, 8) +
                    " - " +
                    (Nick == null ? "".PadRight(8) : Nick.PadRight(8, ' ').Substring(0, 8)) +
                    " [" +
                    Rssi.ToString() +
                    "]:  CAL=" +
                    String.Format("{0,4}", Calories) +
                    " BL=" +
                    BatteryLevel.ToString() +
                    " HR=" +
                    String.Format("{0,3}", HeartRate) +
                    " TL=" +
                    TrustLevel.ToString() +
                    " RHR=" +
                    String.Format("{0,3}", RawHeartRate) +
                    " RTL=" +
                    RawTrustLevel.ToString() +
                    " CNT=" +
                    Counter.ToString()
                );
        }

        /// <summary>
        /// Returns every stored row in Timestamp order, with no paging.
        /// </summary>
        public static async Task<List<AdvertiseLog>> GetAdvertiseLogs()
        {
            return await (await Globals.Db.GetConnection()).QueryAsync<AdvertiseLog>("SELECT * FROM AdvertiseLog " +
                   "ORDER BY " +
                        "Timestamp", new object[] { });
        }

    }
}
