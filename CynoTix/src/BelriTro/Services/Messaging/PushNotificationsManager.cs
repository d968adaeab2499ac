/*
 * GetToken always returns an empty string, and InitPushNotifications only reads the
 * pushNotification flag from app config before returning.
 */
using System.Threading.Tasks;

namespace BelriTro.Services.Messaging
{
    public class PushNotificationsManager
    {
        public string GetToken
        {
            get
            {
                return "";
            }
        }
        
        public async Task InitPushNotifications()
        {
            if (!await Globals.AppConfig.GetValue<bool>("pushNotification"))
                return;
        }

        void SetupEvents()
        {
        }
    }
}
