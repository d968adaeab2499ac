/*
 * Holds the fields of a BLE advertisement and decodes its 19-byte manufacturer-specific block into
 * nick, counters, vitals, battery level and beacon bytes. Assigning a different array to
 * ManufacturerSpecificData triggers the parse, and arrays of any other length leave the previous
 * values in place. HeartRateRangeColor maps HeartRate to one of six color bands.
 */
using BelriTro.Helpers;
using System;
using System.Text;
using Xamarin.Forms;

namespace BelriTro.Services.Bluetooth
{
    public class DevicesAdvertiseData
    {
        #region  public interface

        public byte[] Flags { get; set; }

        public byte[] CompleteLocalName { get; set; }
        private byte[] _manufacturerSpecificData;
        public byte[] ManufacturerSpecificData
        {
            get
            {
                return _manufacturerSpecificData;
            }
            set
            {
                // The check compares references, so changing the bytes of the same array in place
                // does not parse again.
                if (value != _manufacturerSpecificData)
                {
                    _manufacturerSpecificData = value;
                    ParseManufacturerSpecificData();
                }
            }
        }

        public string Nick { get; set; }

        public int Steps { get; set; }
        public int Distance { get; set; }
        public int Calories { get; set; }
        public byte HeartRate { get; set; }
        public byte BloodPressureSysolic { get; set; }
        public byte BloodPressureDiastolic { get; set; }
        public byte BatteryLevel { get; set; }
        public byte[] BeaconList { get; set; }


        /// <summary>
        /// Each band is checked in order against its upper bound; for example, HeartRate 95 fails
        /// the &lt; 70 and &lt; 90 tests and falls in the &lt; 110 band.
        /// </summary>
        public Color HeartRateRangeColor { get { return Color.FromHex(HeartRate < 70 ? "C5C5C5" : (HeartRate < 90 ? "24A1F3" : (HeartRate < 110 ? "114AAF" : (HeartRate < 130 ? "19D43B" : (HeartRate < 150 ? "FFA300" : "F64C3D"))))); } }


        #endregion  public interface

        #region public methods

        public void ParseManufacturerSpecificData()
        {
            if(ManufacturerSpecificData == null || ManufacturerSpecificData.Length != 19 )
            {
                return;
            }

            // Layout: bytes 0 to 2 are the nick as UTF-8, 3 to 8 are three two-byte values read
            // with BytesLE2Short, 9 to 12 are single bytes, and 13 to 18 are the six beacon bytes.
            Nick = Encoding.UTF8.GetString(DataFunctions.SubArray(ManufacturerSpecificData, 0, 3));
            Steps = DataFunctions.BytesLE2Short(ManufacturerSpecificData, 3);
            Calories = DataFunctions.BytesLE2Short(ManufacturerSpecificData, 5);
            Distance = DataFunctions.BytesLE2Short(ManufacturerSpecificData, 7);
            HeartRate = ManufacturerSpecificData[9];
            BloodPressureSysolic = ManufacturerSpecificData[10];
            BloodPressureDiastolic = ManufacturerSpecificData[11];
            BatteryLevel = ManufacturerSpecificData[12];
            BeaconList = DataFunctions.SubArray(ManufacturerSpecificData, 13, 6);
        }

        #endregion public methods

    }
}
