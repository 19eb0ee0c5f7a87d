// Stand-in for Unity's AudioSource: keeps the clip, volume, loop flag and play/pause state; makes no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool mPlaying;
        bool mPaused;
        float mVolume = 1f;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        // Kept within 0..1.
        public float volume
        {
            get { return mVolume; }
            set { mVolume = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool isPlaying
        {
            get { return mPlaying && !mPaused; }
        }

        public void Play()
        {
            mPlaying = true;
            mPaused = false;
        }

        public void Stop()
        {
            mPlaying = false;
            mPaused = false;
        }

        public void Pause()
        {
            if (mPlaying)
            {
                mPaused = true;
            }
        }

        public void UnPause()
        {
            mPaused = false;
        }

        // A one-shot is a sound laid over the source; it does not change the source's own state.
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
