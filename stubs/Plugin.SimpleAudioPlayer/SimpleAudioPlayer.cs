// Stand-in for Plugin.SimpleAudioPlayer (not served by NuGet here): keeps the player's state
// (loaded, looping, playing) and plays no sound.
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);
        bool Loop { get; set; }
        void Play();
        bool IsPlaying { get; }
        void Stop();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; set; } = new SilentAudioPlayer();
    }

    public class SilentAudioPlayer : ISimpleAudioPlayer
    {
        public bool IsLoaded { get; private set; }
        public bool Loop { get; set; }
        public bool IsPlaying { get; private set; }

        public bool Load(Stream audioStream)
        {
            IsPlaying = false;
            IsLoaded = audioStream != null;
            return IsLoaded;
        }

        public void Play() { if (IsLoaded) IsPlaying = true; }

        public void Stop() => IsPlaying = false;
    }
}
