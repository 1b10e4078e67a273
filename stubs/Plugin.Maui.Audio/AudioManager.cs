// Stand-in for the Plugin.Maui.Audio package (not served here): AudioManager.Current, CreatePlayer,
// Seek and Play as 002's alarms call them. There is no sound device: a player loads the sound's
// bytes, and Seek and Play have nothing to drive.
namespace Plugin.Maui.Audio;

public interface IAudioManager
{
    IAudioPlayer CreatePlayer(Stream audioStream);
}

public interface IAudioPlayer
{
    void Seek(double position);
    void Play();
}

public class AudioManager : IAudioManager
{
    public static IAudioManager Current { get; } = new AudioManager();

    public IAudioPlayer CreatePlayer(Stream audioStream)
    {
        // Loading reads the whole sound, as a real player does before it can play.
        audioStream.CopyTo(Stream.Null);
        return new AudioPlayer();
    }

    private sealed class AudioPlayer : IAudioPlayer
    {
        public void Seek(double position)
        {
        }

        public void Play()
        {
        }
    }
}
