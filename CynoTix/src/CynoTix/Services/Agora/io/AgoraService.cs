/*
 * Keeps Agora settings in static members, so one app key, token and room name serve the whole
 * process.
 */
namespace CynoTix.Services.Agora.io
{
    public class AgoraService
    {
        public const string AGORA_KEY = "YOUR_AGORA_APP_ID";

        static string _agoraToken;
        public static string Token
        {
            get => _agoraToken;
            set => _agoraToken = value;
        }

        private static string _roomName;
        /// <summary>
        /// Unset until assigned; reads before then return null, as does Token.
        /// </summary>
        public static string RoomName
        {
            get => _roomName;
            set => _roomName = value;
        }
    }
}
