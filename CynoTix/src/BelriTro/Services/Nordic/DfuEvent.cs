/*
 * Event data for one DFU update step: its state, a progress number and a message.
 */
using System;
using Laerdal.Dfu.Enums;
namespace BelriTro.Services.Nordic
{
    public class DfuEvent : EventArgs
    {
        public DfuState Event { get; set; }
        public int Progress { get; set; }
        public string Message { get; set; }
    }
}
