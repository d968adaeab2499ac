/*
 * Plays embedded sounds in a loop through one shared player until StopAudio is called.
 */
using Plugin.SimpleAudioPlayer;
using System.IO;
using System.Reflection;

namespace CynoTix.Services.MediaPlayer
{
    internal static class AudioPlayerService
    {
        private static ISimpleAudioPlayer player;

        private static ISimpleAudioPlayer GetPlayerIstance()
        {
            if (player == null)
            {
                // The player is taken lazily from the plugin on first use and reused afterwards.
                player = CrossSimpleAudioPlayer.Current;
            }
            // Any sound already playing is stopped before the player is returned, so a new sound
            // replaces the old one.
            StopAudio();
            return player;
        }

        private static Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The resource name is the fixed prefix plus the file name, for example
            // "CynoTix.Sounds.basic_tone.mp3"; a name that matches no resource yields a
            // null stream.
            return assembly.GetManifestResourceStream("CynoTix.Sounds." + filename);
        }

        public static void StartIncomingCallAudio()
        {
            Stream stream = GetStreamFromFile("basic_tone.mp3");
            PlayStream(stream);
        }

        public static void StartIdleCallAudio()
        {
            Stream stream = GetStreamFromFile("phone_idle.mp3");
            PlayStream(stream);
        }

        private static void PlayStream(Stream stream)
        {
            player = GetPlayerIstance();
            player.Load(stream);
            // Looping keeps the sound playing until StopAudio is called.
            player.Loop = true;
            player.Play();
        }

        public static void StopAudio()
        {
            // Does nothing when the player was never created or is idle.
            if (player != null && player.IsPlaying)
            {
                player.Stop();
            }
        }


    }
}
