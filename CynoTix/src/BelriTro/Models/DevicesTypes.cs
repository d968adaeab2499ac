/*
 * Device category record with id, name and notes, plus byte constants for the known category
 * codes.
 */
using BelriTro.Models.Base;

namespace BelriTro.Models
{
    public class DevicesTypes : BaseModelCynoTix
    {
        public const byte DEVICE_VSW = 1;
        public const byte AMBIENCE_SENSOR = 2;
        public const byte DEVICE_MOBILE = 3;
        public const byte ACCESS_CONTROL = 4;
        public short Id { get; set; }
        public string Name1 { get; set; }
        public string Notes1 { get; set; }
    }
}
