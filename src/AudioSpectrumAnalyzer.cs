/*
 * Turns an AudioSource's current FFT spectrum into a fixed number of frequency bands. Each band is
 * the mean of a run of bins that widens with the band index, divided by the highest single bin
 * that band has ever recorded.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class AudioSpectrumAnalyzer
    {
        private float[] _freqBands;
        /// <summary>
        /// Per-band peaks are never reset, so each band is scaled against the loudest bin seen over
        /// the analyzer's whole lifetime.
        /// </summary>
        private float[] _freqBandsMax;
        private int _numFrequencyBands;
        private int _numSamples;

        // http://answers.unity3d.com/questions/157940/getoutputdata-and-getspectrumdata-they-represent-t.html

        private float[] _samples;

        public AudioSpectrumAnalyzer(int numSamples, int numFrequencyBands)
        {
            _numFrequencyBands = numFrequencyBands;
            _numSamples = numSamples;
            _freqBands = new float[numFrequencyBands];
            _freqBandsMax = new float[numFrequencyBands];
            _samples = new float[numSamples];
        }

        public float[] AnalyzeFrequencyBands(AudioSource audio)
        {
            // it also scales down in relation to the max value for a frame

            audio.GetSpectrumData(_samples, 0, FFTWindow.BlackmanHarris);

            int currentBin = 0;
            for (int currentBand = 0; currentBand < _numFrequencyBands; currentBand++)
            {
                // Band widths run 1, 2, 3, 5, 7, 9… bins: 2n−1, but at least n+1.
                int numBinsPerBand = currentBand * 2 - 1;
                if (numBinsPerBand < currentBand + 1)
                    numBinsPerBand = currentBand + 1;

                // The last band takes all remaining bins except one. For example, 512 samples and
                // 8 bands give earlier widths totalling 38, so the last band spans 473 bins.
                if (currentBand == (_numFrequencyBands - 1))
                    numBinsPerBand = _numSamples - currentBin - 1;

                numBinsPerBand = Mathf.Max(numBinsPerBand, 1);
                float totalSampleValueForBand = 0f;

                // take the max values for any bands that may be getting merged
                for (int j = 0; j < numBinsPerBand; j++)
                {
                    totalSampleValueForBand += _samples[currentBin];
                    _freqBandsMax[currentBand] = Mathf.Max(_freqBandsMax[currentBand], _samples[currentBin]);
                    currentBin++;
                }

                totalSampleValueForBand /= numBinsPerBand;

                // shrink the sound intensities to the max we just got
                if (_freqBandsMax[currentBand] > 0f)
                {
                    _freqBands[currentBand] = totalSampleValueForBand / _freqBandsMax[currentBand];
                }
                else
                {
                    _freqBands[currentBand] = 0f;
                }
            }

            // Returns the internal buffer, so the next call overwrites values a caller still
            // holds.
            return _freqBands;
        }
    }
}
