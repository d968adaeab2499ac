/*
 * Supplies APDeviceF with the fixed Bluetooth service and characteristic UUIDs of one device
 * variant, each read from a static field. The firmware lookup is the only one with no UUID and
 * returns null, so code working through the base type must handle a null result from that getter.
 */
using BelriTro.Models;
using System;

namespace BelriTro.Services.Bluetooth.Devices
{
    class APDeviceFOld : APDeviceF
    {
        /// <summary>
        /// Ids run in one sequence in the first group, each service followed by its
        /// characteristics: streaming 0001 then data 0002, backend 0003 then 0004 to 0006, session
        /// 0007 then record data 0008.
        /// </summary>
        static Guid SERVICE_STREAMING = new Guid("0bea0001-86ab-a17a-7527-3b9a45d13423");
        static Guid SERVICE_BACKEND   = new Guid("0bea0003-86ab-a17a-7527-3b9a45d13423");
        static Guid SERVICE_SESSION   = new Guid("0bea0007-86ab-a17a-7527-3b9a45d13423");

        static Guid CHARACTERISTIC_STREAMING_DATA        = new Guid("0bea0002-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_BACKEND_DEVICEREGISTER = new Guid("0bea0004-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_BACKEND_MESSAGE        = new Guid("0bea0005-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_BACKEND_TIMESTAMP      = new Guid("0bea0006-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_SESSION_RECORDDATA     = new Guid("0bea0008-86ab-a17a-7527-3b9a45d13423");

        public override Guid? GetBackendDeviceRegisterCharacteristicId()
        {
            return CHARACTERISTIC_BACKEND_DEVICEREGISTER;
        }

        /// <summary>
        /// No firmware characteristic is defined among the fields above, so this returns null,
        /// which the Guid? return type allows.
        /// </summary>
        public override Guid? GetBackendFirmwareCharacteristicId()
        {
            return null;
        }

        public override Guid? GetBackendMessageCharacteristicId()
        {
            return CHARACTERISTIC_BACKEND_MESSAGE;
        }

        public override Guid? GetBackendServiceId()
        {
            return SERVICE_BACKEND;
        }

        public override Guid? GetBackendTimestampCharacteristicId()
        {
            return CHARACTERISTIC_BACKEND_TIMESTAMP;
        }

        public override Guid? GetSessionRecordDataCharacteristicId()
        {
            return CHARACTERISTIC_SESSION_RECORDDATA;
        }

        public override Guid? GetSessionServiceId()
        {
            return SERVICE_SESSION;
        }

        public override Guid? GetStreamingDataCharacteristicId()
        {
            return CHARACTERISTIC_STREAMING_DATA;
        }

        public override Guid? GetStreamingServiceId()
        {
            return SERVICE_STREAMING;
        }
    }
}
