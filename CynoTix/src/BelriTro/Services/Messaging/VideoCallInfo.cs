/*
 * Data for one video call, returned by the hub and carried in action events. It holds the call id,
 * token and channel, plus the type, id and name of both ends. The icon methods map an end's type
 * to a fixed one-character string.
 */
using System;
using Newtonsoft.Json.Linq;
using CynoTix;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BelriTro.Services.Messaging
{
    public class VideoCallInfo
    {
        public Guid CallId { get; set; }
        public string Token { get; set; }
        public string Channel { get; set; }

        public VideoCallDestType DestType { get; set; }
        public string DestId { get; set; }
        public string DestName { get; set; }


        public VideoCallDestType SourceType { get; set; }
        public string SourceId { get; set; }
        public string SourceName { get; set; }

        public bool WithMonitor = true;

        /// <summary>
        /// User, Doctor and Support each get their own string, and any other type returns an empty
        /// string.
        /// </summary>
        public string CallerIcon(VideoCallDestType callerType)
        {
            switch (callerType)
            {
                case VideoCallDestType.User:
                    return "\uF007";
                case VideoCallDestType.Doctor:
                    return "\uF0F0";
                case VideoCallDestType.Support:
                    return "\uF108";
            }

            return "";
        }

        public string DestIcon() { return CallerIcon(this.DestType); }

        public string SourceIcon()
        {
            return CallerIcon(this.SourceType);
        }
    }
}
