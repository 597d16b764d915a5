// Stand-in for UnityEngine.AudioSource and AudioClip (Unity's audio module): sounds nothing; keeps
// clip, volume, mute, loop and the play position, which runs in virtual unscaled time until the clip's
// length (looping clips wrap). PlayOneShot counts as playing for that clip's length.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private int _samples;
        private int _frequency;

        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip._samples = lengthSamples;
            clip._frequency = frequency;
            return clip;
        }

        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _volume = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        public float pitch = 1f;

        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private float _time;
        [NonSerialized] private float _oneShotLeft;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float time
        {
            get { return _time; }
            set { _time = value; }
        }

        public bool isPlaying
        {
            get { return (_playing && !_paused) || _oneShotLeft > 0f; }
        }

        // Like Unity, a disabled or inactive source plays nothing.
        public void Play()
        {
            // Unity also logs a warning when asked to play a disabled source; here the call just
            // returns.
            if (_clip == null || !isActiveAndEnabled) return;
            _playing = true;
            _paused = false;
            _time = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // volumeScale is ignored here; Unity plays the one-shot at volume times volumeScale.
            if (clip != null && isActiveAndEnabled) _oneShotLeft = Mathf.Max(_oneShotLeft, clip.length);
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _time = 0f;
            _oneShotLeft = 0f;
        }

        public void Pause()
        {
            if (_playing) _paused = true;
        }

        public void UnPause()
        {
            _paused = false;
        }

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            float delta = Time.unscaledDeltaTime * pitch;
            if (_oneShotLeft > 0f) _oneShotLeft = Mathf.Max(0f, _oneShotLeft - delta);
            if (!_playing || _paused) return;
            if (_clip == null)
            {
                Stop();
                return;
            }
            _time += delta;
            float length = _clip.length;
            if (_time < length) return;
            if (loop && length > 0f)
            {
                _time %= length;
            }
            else
            {
                _playing = false;
                _time = 0f;
            }
        }
    }
}
