/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace BelriTro.Services.Messaging
{
    public class VideoCallController
    {
        public VideoCallController()
        {
        }
    }
}
