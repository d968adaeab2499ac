/*
 * Declares two data carriers with only auto-properties and no behavior: one holds a measurement
 * with two values, a source code and an over-range flag with its limits, and the other ties a
 * subject log, an action code, an optional device log and a destination user to a MeasuresLog.
 */
using CynoTix.Services.Database;
using Microsoft.AspNetCore.SignalR.Client;
using IxreLio;
using IxreLio.Models;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace BelriTro.Models
{
    public class MeasureLogValuePayload {
        public short AlgorithmsId { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public byte Source { get; set; }
        public bool OverRange { get; set; }
        public double[] OverRangeLimits { get; set; }
    }
    public class SubjectMeasureEventData
    {
        public Guid SubjectsLogId2 { get; set; }
        public byte Action { get; set; }  
        public Guid? DevicesLogId { get; set; } //if Measure is from device
        public string DestUserId { get; set; }
        public MeasuresLog Measure { get; set; }
    }
}
