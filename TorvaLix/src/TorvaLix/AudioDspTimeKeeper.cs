/*
 * Maps the realtime clock onto the audio DSP clock with a least-squares line, audio = _coeff1 ×
 * realtime + _coeff0, fitted over the last kCount sample pairs taken in FixedUpdate. Start seeds a
 * full window, and UpdateRegression refits after every sample. The static helpers convert with the
 * current coefficients, and CurrentAudioTime reads from the line once the window is full. A pause
 * or an audio configuration change empties the window. Until kCount new samples arrive, the fit is
 * then a plain offset with slope 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorvaLix
{
    public class AudioDspTimeKeeper : MonoBehaviour
    {
        /// <summary>
        /// Paired windows: index i of each list comes from the same step, and both lists are
        /// trimmed and added to together, so they stay the same length.
        /// </summary>
        private List<double> _frameTimes = new List<double>(kCount);
        private List<double> _audioTimes = new List<double>(kCount);
        /// <summary>
        /// Largest value CurrentAudioTime has returned; set back to 0 on reset.
        /// </summary>
        private double _lastAudioTime;
        private double _coeff0;
        private double _coeff1;

        private const int kCount = 120;

        private static AudioDspTimeKeeper _instance => SingletonBehavior<AudioDspTimeKeeper>.Get();

        public static void Init() => SingletonBehavior<AudioDspTimeKeeper>.Get();

        /// <summary>
        /// Example: with _coeff1 = 1 and _coeff0 = 2, realtime 5.0 maps to audio time 7.0, and
        /// RealtimeAtAudioTime(7) gives 5 back.
        /// </summary>
        public static double AudioTimeAtRealtime(double time) => time * _instance._coeff1 + _instance._coeff0;
        public static float RealtimeAtAudioTime(float time) => (float) ((time - _instance._coeff0) / _instance._coeff1);

        public static double CurrentAudioTime()
        {
            var dspTime = AudioSettings.dspTime;
            if (_instance._frameTimes.Count >= kCount)
            {
                dspTime = Time.realtimeSinceStartupAsDouble * _instance._coeff1 + _instance._coeff0;
            }

            // Moving only forward keeps the returned time from going backwards when a refit lowers
            // the prediction; only a reset lowers the floor, to 0.
            if (dspTime > _instance._lastAudioTime)
            {
                _instance._lastAudioTime = dspTime;
            }

            return _instance._lastAudioTime;
        }

        protected virtual void Start()
        {
            AudioSettings.OnAudioConfigurationChanged += ResetAudio;
            // Fills the window at once with a history at slope 1 that ends now, one fixed step
            // apart, so the fitted clock is used from the first frame instead of after kCount fixed
            // steps, and the first real samples only refine it.
            for (int i = 0; i < kCount; i++)
            {
                _frameTimes.Add(Time.realtimeSinceStartupAsDouble - (kCount - 1 - i) * Time.fixedDeltaTime);
                _audioTimes.Add(AudioSettings.dspTime - (kCount - 1 - i) * Time.fixedDeltaTime);
            }

            UpdateRegression();
        }

        protected virtual void OnDestroy()
        {
            AudioSettings.OnAudioConfigurationChanged -= ResetAudio;
        }

        protected virtual void FixedUpdate()
        {
            if (_frameTimes.Count >= kCount)
            {
                _frameTimes.RemoveAt(0);
            }

            _frameTimes.Add(Time.realtimeSinceStartupAsDouble);
            if (_audioTimes.Count >= kCount)
            {
                _audioTimes.RemoveAt(0);
            }

            _audioTimes.Add(AudioSettings.dspTime);
            UpdateRegression();
        }

        protected virtual void OnApplicationPause(bool paused)
        {
            ResetAudio();
        }

        private void UpdateRegression()
        {
            if (_frameTimes.Count < kCount)
            {
                // Too few samples for a fit, so the slope is 1 and the offset is the current gap
                // between the two clocks.
                _coeff0 = (AudioSettings.dspTime - Time.realtimeSinceStartupAsDouble);
                _coeff1 = 1;
                return;
            }

            double frameTimeAvg = 0;
            foreach (var val in _frameTimes)
            {
                frameTimeAvg += val;
            }

            double audioTimeAvg = 0;
            foreach (var val in _audioTimes)
            {
                audioTimeAvg += val;
            }

            frameTimeAvg /= _frameTimes.Count;
            audioTimeAvg /= _audioTimes.Count;

            double variance = 0;
            double covariance = 0;
            for (int i = 0; i < kCount; i++)
            {
                variance += (_frameTimes[i] - frameTimeAvg) * (_frameTimes[i] - frameTimeAvg);
                covariance += (_frameTimes[i] - frameTimeAvg) * (_audioTimes[i] - audioTimeAvg);
            }

            // Identical frame times would make the slope a division by zero, so a slope of 1 is
            // used instead.
            if (variance == 0)
            {
                _coeff1 = 1;
            }
            else
            {
                _coeff1 = covariance / variance;
            }

            // Puts the fitted line through the mean point of both windows.
            _coeff0 = audioTimeAvg - _coeff1 * frameTimeAvg;
        }

        public static void ResetRegression()
        {
            _instance.ResetAudio();
        }

        private void ResetAudio(bool reset)
        {
            ResetAudio();
        }

        private void ResetAudio()
        {
            _frameTimes.Clear();
            _audioTimes.Clear();
            _lastAudioTime = 0;
            UpdateRegression();
        }
    }
}
