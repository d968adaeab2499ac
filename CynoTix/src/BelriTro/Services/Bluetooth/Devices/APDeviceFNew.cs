/*
 * Maps each of APDeviceF's Bluetooth lookups (streaming, backend and session services and their
 * characteristics) to a fixed UUID for one device variant. Every getter returns a static field, so
 * the ids are the same for all instances and none of them is null here.
 */
using BelriTro.Models;
using System;

namespace BelriTro.Services.Bluetooth.Devices
{
    class APDeviceFNew : APDeviceF
    {
        /// <summary>
        /// The three services differ only in the first group (0010, 0020, 0030); each
        /// characteristic keeps its service's middle digit and counts up from it, e.g. streaming
        /// data 0011 sits under streaming service 0010.
        /// </summary>
        static Guid SERVICE_STREAMING = new Guid("0bea0010-86ab-a17a-7527-3b9a45d13423");
        static Guid SERVICE_BACKEND   = new Guid("0bea0020-86ab-a17a-7527-3b9a45d13423");
        static Guid SERVICE_SESSION   = new Guid("0bea0030-86ab-a17a-7527-3b9a45d13423");

        static Guid CHARACTERISTIC_STREAMING_DATA        = new Guid("0bea0011-86ab-a17a-7527-3b9a45d13423");
        /// <summary>
        /// The backend service 0020 has four characteristics, 0021 to 0024, and firmware is the
        /// last of them.
        /// </summary>
        static Guid CHARACTERISTIC_BACKEND_DEVICEREGISTER = new Guid("0bea0021-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_BACKEND_MESSAGE        = new Guid("0bea0022-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_BACKEND_TIMESTAMP      = new Guid("0bea0023-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_BACKEND_FIRMWARE       = new Guid("0bea0024-86ab-a17a-7527-3b9a45d13423");
        static Guid CHARACTERISTIC_SESSION_RECORDDATA     = new Guid("0bea0031-86ab-a17a-7527-3b9a45d13423");

        public override Guid? GetBackendDeviceRegisterCharacteristicId()
        {
            return CHARACTERISTIC_BACKEND_DEVICEREGISTER;
        }

        /// <summary>
        /// Returns a real id, while APDeviceFOld returns null for this lookup.
        /// </summary>
        public override Guid? GetBackendFirmwareCharacteristicId()
        {
            return CHARACTERISTIC_BACKEND_FIRMWARE;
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
