using BelriTro.Services.Bluetooth;

namespace CynoTix.Services.Bluetooth.Devices
{
    /// <summary>
    /// Kind of a session record (byte 0) in an F device's workout log; the values are
    /// DevicesConstants.RECORD_*.
    /// </summary>
    public enum AmbRecordType : byte
    {
        Start = DevicesConstants.RECORD_WOSTART,
        End = DevicesConstants.RECORD_WOSTOP,
        Sample = DevicesConstants.RECORD_MEASURE,
        ProximityTimestamp = DevicesConstants.RECORD_PROXIMITY_TIMESTAMP,
        ProximityMac = DevicesConstants.RECORD_PROXIMITY_MAC_ADDRESS
    }
}
