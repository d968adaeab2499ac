/*
 * Declares an empty service type with only a parameterless constructor.
 */
namespace CynoTix.Services.Notifications
{
    public class OneSignalService
    {
        public OneSignalService()
        {
            
        }
    }
}
