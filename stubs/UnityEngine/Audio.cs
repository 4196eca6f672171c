// Stand-in for Unity's audio (AudioClip, AudioSource, FFTWindow, AudioMixer); nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FFTWindow
    {
        Rectangular,
        BlackmanHarris
    }

    public class AudioClip : Object
    {
        /// <summary>Interleaved: sample s of channel c is at s * channels + c.</summary>
        private float[] _data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        /// <summary>Duration in seconds.</summary>
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

        /// <summary>A silent clip of lengthSamples samples per channel; stream is ignored.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                _data = new float[lengthSamples * channels]
            };
        }

        internal override Object CloneAsset()
        {
            var clone = (AudioClip)base.CloneAsset();
            clone._data = (float[])_data.Clone();
            return clone;
        }

        /// <summary>Writes interleaved data starting at offsetSamples (per channel); writes past the end wrap to the start.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || _data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) _data[(offsetSamples * channels + i) % _data.Length] = data[i];
            return true;
        }

        /// <summary>Reads interleaved data starting at offsetSamples (per channel); reads past the end wrap to the start.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || _data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = _data[(offsetSamples * channels + i) % _data.Length];
            return true;
        }

        internal float Sample(int index, int channel) { return _data[index * channels + channel]; }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _volume = 1f;
        private float _pitch = 1f;
        [NonSerialized]
        private bool _playing;
        [NonSerialized]
        private float _anchorTime;
        [NonSerialized]
        private float _anchorPosition;

        public bool loop { get; set; }

        /// <summary>Assigning a clip stops playback.</summary>
        public AudioClip clip
        {
            get { return _clip; }
            set { if (!ReferenceEquals(_clip, value)) { _clip = value; _playing = false; } }
        }

        /// <summary>Clamped to 0..1.</summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set
            {
                _anchorPosition = RawPosition();
                _anchorTime = Time.unscaledTime;
                _pitch = value;
            }
        }

        /// <summary>From Play until Stop, or until the clip ends when not looping. Needs a clip and an active, enabled source.</summary>
        public bool isPlaying
        {
            get { return _playing && _clip != null && isActiveAndEnabled && (loop || RawPosition() < _clip.length); }
        }

        /// <summary>Playback position in seconds (unscaled time elapsed since Play times pitch, wrapped when looping); 0 when not playing.</summary>
        public float time
        {
            get
            {
                if (!isPlaying) return 0f;
                float p = RawPosition();
                return loop && _clip.length > 0f ? Mathf.Repeat(p, _clip.length) : p;
            }
        }

        /// <summary>Restarts the clip from the beginning; does nothing on an inactive or disabled source.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled) return;
            _playing = true;
            _anchorTime = Time.unscaledTime;
            _anchorPosition = 0f;
        }

        public void Stop()
        {
            _playing = false;
        }

        private float RawPosition()
        {
            return _playing ? _anchorPosition + (Time.unscaledTime - _anchorTime) * _pitch : 0f;
        }

        /// <summary>
        /// Magnitudes of a DFT over samples.Length * 2 clip samples centred on the playback position
        /// (zeros outside the clip, wrapped when looping; scaled by volume), windowed, divided by the
        /// window length: a full-scale sine gives about 0.5 in its bin with a rectangular window.
        /// All zeros when not playing.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying || _clip.samples == 0) return;
            int n = samples.Length * 2;
            int ch = Mathf.Clamp(channel, 0, _clip.channels - 1);
            int start = (int)(time * _clip.frequency) - n / 2;
            var x = new double[n];
            for (int i = 0; i < n; i++)
            {
                int s = start + i;
                if (loop) s = ((s % _clip.samples) + _clip.samples) % _clip.samples;
                if (s >= 0 && s < _clip.samples) x[i] = _clip.Sample(s, ch) * _volume * Window(window, i, n);
            }
            var cos = new double[n];
            var sin = new double[n];
            for (int m = 0; m < n; m++)
            {
                cos[m] = Math.Cos(2 * Math.PI * m / n);
                sin[m] = Math.Sin(2 * Math.PI * m / n);
            }
            for (int k = 0; k < samples.Length; k++)
            {
                double re = 0, im = 0;
                for (int i = 0; i < n; i++)
                {
                    int m = (int)((long)k * i % n);
                    re += x[i] * cos[m];
                    im -= x[i] * sin[m];
                }
                samples[k] = (float)(Math.Sqrt(re * re + im * im) / n);
            }
        }

        /// <summary>The Blackman-Harris window (four cosine terms), or none.</summary>
        private static double Window(FFTWindow window, int i, int n)
        {
            if (window != FFTWindow.BlackmanHarris) return 1.0;
            double w = 2 * Math.PI * (n > 1 ? (double)i / (n - 1) : 0.0);
            return 0.35875 - 0.48829 * Math.Cos(w) + 0.14128 * Math.Cos(2 * w) - 0.01168 * Math.Cos(3 * w);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>Stores an exposed parameter; returns true.</summary>
        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        /// <summary>False and 0 when the parameter was never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }
}
