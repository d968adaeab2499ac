/*
 * Pairs a task type with a JSON object of free-form attributes for that task.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BelriTro.Services.Bluetooth
{
    public class BleTask
    {
        public BleTaskType Type;
        public JObject Attributes;
    }
}
