/*
 * Payload of an instant-message action event: one icon byte and the message text.
 */
using Newtonsoft.Json.Linq;

namespace BelriTro.Services.Messaging
{
    public class InstantMessagePayload
    {
        public byte Icon; //Unicode char     
        public string Message;
    }
}
