/*
 * Describes one event exchanged over the SignalR hub: a type, source and destination subject ids,
 * and a free-form payload. FromJsonString reads these fields by name from a JSON string. It leaves
 * the payload as a JObject for the caller to convert to a concrete type.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using BelriTro.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxreLio.Models;
using CynoTix.Services;
using CynoTix.Views;
using CynoTix.Services.Bluetooth;
using CynoTix;
using CynoTix.Models.BelriTro;
using BelriTro.Models;
using CynoTix.Models;

namespace BelriTro.Services.Messaging
{
    public class SignalREventArgs : EventArgs
    {
        public SignalREventType Type;
        public string SourceSubjectslogid;
        public string DestSubjectslogid;
        public object Payload;

        public static SignalREventArgs FromJsonString(string signalEventString)
        {
            var signalREventArgs = new SignalREventArgs();
            JObject json = JObject.Parse(signalEventString);

            // Type is read as an integer and cast, so a number with no matching member still
            // produces an enum value, which will match no named case.
            signalREventArgs.Type = (SignalREventType)json.GetJsonFieldValue<int>("Type");
            signalREventArgs.SourceSubjectslogid = json.GetJsonFieldValue<string>("SourceSubjectslogid");
            signalREventArgs.DestSubjectslogid = json.GetJsonFieldValue<string>("DestSubjectslogid");
            signalREventArgs.Payload = json.GetJsonFieldValue<JObject>("Payload");
            return signalREventArgs;
        }
    }
}
