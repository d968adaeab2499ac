/*
 * Payload for measure start or end actions: a measure id plus Monitor and Background flags that
 * choose the handling path.
 */
using Newtonsoft.Json.Linq;

namespace BelriTro.Services.Messaging
{
    public class MeasureMessagePayload
    {
        public byte MeasureId;      
        public bool Background = false;
        public bool Monitor = false;
    }
}
