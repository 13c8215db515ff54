/*
 * Contract for audio playback: loading or playing a named file, seeking, playing, pausing and
 * stopping. It also exposes volume, position, state and the current file, and fires built-in beep
 * effects.
 */
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Services
{
    /// <summary>
    /// Built-in success and failure cues for PlaySoundEffect, which also takes an optional delay
    /// defaulting to 0.
    /// </summary>
    public enum eSoundEffect
    {
        BeepSuccess,
        BeepFail
    }


    public interface ISoundService
    {
        Task<SoundFile> PlayAsync(string filename, string extension = null, int delay = 0);
        Task<SoundFile> SetMediaAsync(string filename);
        Task GoToAsync(double position);

        void Play();
        void Stop();
        void Pause();



        double Volume { get; set; }
        double CurrentTime { get; }
        bool IsPlaying { get; }


        SoundFile CurrentFile { get; }

        void PlaySoundEffect(eSoundEffect aSoundEffect, int delay = 0);
    }
}
