/*
 * Estimates a song's tempo and first-beat offset from an AudioClip using Unity Burst jobs and
 * NWaves signals. FilterSplit turns the first 30 seconds into one mono magnitude signal padded
 * with half a second of silence at each end. ComputePeaks turns that into a normalized onset
 * curve, one value per STFT frame, from how poorly each frame's spectrum matches a phase
 * extrapolation of the two frames before it. GetTempos runs comb filters over that curve for every
 * candidate BPM, ranks the BPMs by how often each one gives the strongest response, and calls
 * GetStartTime for the top-ranked one only. Every native buffer is allocated with TempJob and
 * disposed within the method that allocated it, once its job has completed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Unity.Jobs;
using Unity.Burst;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using NWaves.Signals;
using NWaves.Transforms;
using NWaves.Filters;

using System.Numerics;
using NWaves.Audio;
using NWaves.Operations;
using NWaves.Windows;
using Application = UnityEngine.Device.Application;
using Debug = UnityEngine.Debug;
using Complex = System.Numerics.Complex;

public class BpmAnalyzer
{
    /// <summary>
    /// The candidate BPMs run from 60 to 180 in steps of 0.5, which gives floor(120 / 0.5) + 1 =
    /// 241 candidates; a candidate's index i maps to BPM 60 + 0.5 * i throughout the jobs below.
    /// </summary>
    private const float kMinBpm = 60f;
    private const float kMaxBpm = 180f;
    private const float kBpmInterval = 0.5f;

    private const float kAnalysisDuration = 30f;

    /// <summary>
    /// FilterSplit pads both ends with this much silence, and GetStartTime subtracts it again so
    /// that start times are measured from the real start of the audio.
    /// </summary>
    private const float kSilenceDuration = 0.5f;

    /// <summary>
    /// GetStartTime writes the two fields below, and only when the BPM being timed is exactly 110.
    /// </summary>
    public static float[] _onsets;
    public static float[] _predictions;
    public static float[] _strengths;

    public static DiscreteSignal[] FilterSplit(AudioClip clip)
    {
        Debug.LogFormat("filtersplit {0}", Time.realtimeSinceStartup);
        // The analysis is capped at 30 s or the clip length, whichever is shorter. At 44100 Hz the
        // cap is 1,323,000 frames per channel.
        int neededSamples = Mathf.RoundToInt(kAnalysisDuration * clip.frequency);
        neededSamples = Mathf.Min(neededSamples, clip.samples);

        // GetData returns interleaved channels, so the buffer needs frames × channels floats.
        float[] samples = new float[neededSamples * clip.channels];
        clip.GetData(samples, 0);

        // get absolute signal
        Debug.LogFormat("filtersplit {0}", Time.realtimeSinceStartup);

        NativeArray<float> convertedSignal = new NativeArray<float>(samples, Allocator.TempJob);
        NativeArray<float> absoluted = new NativeArray<float>(neededSamples, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);

        var job = new AudioDataJob
        {
            input = convertedSignal,
            output = absoluted,
            channels = clip.channels,
        };
        // One job iteration runs per frame, and Complete blocks until all of them finish, so the
        // source buffer can be disposed straight after.
        JobHandle handle = job.Schedule(neededSamples, 1);
        handle.Complete();

        convertedSignal.Dispose();
        Debug.LogFormat("filtersplit {0}", Time.realtimeSinceStartup);

        var toReturn = new DiscreteSignal(clip.frequency, absoluted);
        // At 44100 Hz each pad is round(22050) = 22050 zero samples, so a 30 s excerpt becomes 31
        // s long.
        var silence = DiscreteSignal.Constant(0, Mathf.RoundToInt(clip.frequency * kSilenceDuration), clip.frequency);
        toReturn = silence.Concatenate(toReturn).Concatenate(silence);

        absoluted.Dispose();
        // The result is a single-element array, and ComputePeaks takes one of these signals.
        return new DiscreteSignal[] { toReturn };
    }

    public static DiscreteSignal ComputePeaks(DiscreteSignal signal)
    {
        Debug.LogFormat("computepeaks {0}", Time.realtimeSinceStartup);
        // perform log on the absolute splits
        NativeArray<float> logResult = new NativeArray<float>(signal.Samples.Length, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        // The log stage compresses loudness as log10(x + 1), so silence stays at 0 and a magnitude
        // of 9 becomes 1.
        NativeArray<float> logInput = new NativeArray<float>(signal.Samples, Allocator.TempJob);
        var logJob = new LogJob
        {
            input = logInput,
            output = logResult
        };
        JobHandle handle = logJob.Schedule(logResult.Length, 1);
        handle.Complete();

        logInput.Dispose();

        // Get peaks
        var stft = new StftBurst(256, 8);
        try
        {
            // real and imaginary hold stftCount frames back to back, each binCount values long.
            // That is why binCount is real.Length / stftCount and why PeakStftJob indexes them as
            // binCount * frame + bin.
            var (real, imaginary, stftCount) = stft.Direct(logResult);
            Debug.LogFormat("computePeaks {0}", Time.realtimeSinceStartup);

            logResult.Dispose();

            int binCount = real.Length / stftCount;
            var errors = new List<float>(stftCount * binCount);
            var recPhases = new List<float>(stftCount * binCount);

            // Each error needs the two frames before it, so the first two frames get no error.
            // jobErrors[k] belongs to frame k + 2.
            NativeArray<float> jobErrors = new NativeArray<float>(stftCount - 2, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
            var peakStftJob = new PeakStftJob
            {
                stftCount = stftCount,
                binCount = binCount,
                real = real,
                imaginary = imaginary,
                startIndex = 2,
                errors = jobErrors
            };
            handle = peakStftJob.Schedule(stftCount - 2, 1);
            handle.Complete();

            real.Dispose();
            imaginary.Dispose();

            Debug.LogFormat("computePeaks {0}", Time.realtimeSinceStartup);

            // The error signal's rate is frames per second of the padded input. For example, a 10
            // s signal at 44100 Hz that yields 2000 frames gets 44100 * 2000 / 441000 = 200.
            var errorsSignal = new DiscreteSignal(Mathf.RoundToInt((float)signal.SamplingRate * stftCount / signal.Length), jobErrors);

            var stftExtension = new float[jobErrors.Length];
            // This window covers 50 ms of frames; at 200 frames per second it is 10 frames.
            var lookBehindNumFrames = Mathf.RoundToInt(errorsSignal.SamplingRate * 0.05f);
            var error = 0f;
            // The loop keeps a running sum of the last lookBehindNumFrames errors: it adds the
            // newest error and drops the one that falls out of the window. Each sum is divided by
            // the full window length, so the first entries average over fewer real values and come
            // out smaller.
            for (var i = 0; i < stftExtension.Length; i++)
            {
                if (i >= lookBehindNumFrames)
                {
                    error -= jobErrors[i - lookBehindNumFrames];
                }
                error += jobErrors[i];
                stftExtension[i] = (error / lookBehindNumFrames);
            }
            Debug.LogFormat("computePeaks {0}", Time.realtimeSinceStartup);

            Debug.LogFormat("{0} {1} {2} {3}", signal.SamplingRate, stftCount, signal.Length, Mathf.RoundToInt((float)signal.SamplingRate * stftCount / signal.Length));

            var errorsExtension = new DiscreteSignal(errorsSignal.SamplingRate, stftExtension);
            jobErrors.Dispose();

            // Subtracting the moving average leaves only rises above the recent level.
            // Half-rectifying then zeroes the negative parts, and NormalizeMax scales the largest
            // peak to 1.
            errorsSignal = errorsSignal.Subtract(errorsExtension);
            errorsSignal.HalfRectify();
            errorsSignal.NormalizeMax();
            Debug.LogFormat("computePeaksdone {0}", Time.realtimeSinceStartup);

            return errorsSignal;
        }
        finally
        {
            stft.Dispose();
        }
    }

    /// <summary>
    /// Averages the absolute values of all channels in frame i, turning interleaved audio into one
    /// mono magnitude sample. For stereo, i = 5 reads input[10] and input[11].
    /// </summary>
    [BurstCompile]
    private struct AudioDataJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> input;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> output;
        public int channels;
        public void Execute(int i)
        {
            var distanceSum = 0f;

            for (int j = 0; j < channels; j++)
            {
                distanceSum += math.abs(input[i * channels + j]);
            }

            output[i] = distanceSum / channels;
        }
    }

    /// <summary>
    /// Computes one onset error per frame at stftIndex + startIndex, comparing that frame with the
    /// two frames before it, bin by bin.
    /// </summary>
    [BurstCompile]
    private struct PeakStftJob : IJobParallelFor
    {
        public int stftCount;
        public int binCount;
        public int startIndex;
        [ReadOnly] public NativeArray<float> real;
        [ReadOnly] public NativeArray<float> imaginary;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> errors;

        public void Execute(int stftIndex)
        {
            var error = 0f;
            for (var n = 0; n < binCount; n++)
            {
                var stft1 = new System.Numerics.Complex(real[binCount * (stftIndex + startIndex) + n],
                                                        imaginary[binCount * (stftIndex + startIndex) + n]);
                var stft2 = new System.Numerics.Complex(real[binCount * (stftIndex - 1 + startIndex) + n],
                                                        imaginary[binCount * (stftIndex - 1 + startIndex) + n]);
                var stft3 = new System.Numerics.Complex(real[binCount * (stftIndex - 2 + startIndex) + n],
                                                        imaginary[binCount * (stftIndex - 2 + startIndex) + n]);
                // Bins whose magnitude fell since the previous frame add nothing, so only rising
                // energy counts toward an onset.
                if (stft1.Magnitude < stft2.Magnitude)
                {
                    continue;
                }
                // The expected phase continues the last phase step linearly: phase(t−1) +
                // (phase(t−1) − phase(t−2)). The code below measures how far the actual phase
                // departs from that.
                var stftClampedPhaseDelta = 2 * stft2.Phase - stft3.Phase;
                var stftPrincipalPhaseDelta = stft1.Phase - stftClampedPhaseDelta;
                // C#'s % keeps the sign of its left operand, so the step below folds only the
                // positive side.
                stftPrincipalPhaseDelta %= Math.PI * 2d;
                if (stftPrincipalPhaseDelta > Math.PI)
                {
                    stftPrincipalPhaseDelta -= Math.PI * 2d;
                }
                // The predicted bin keeps the previous frame's magnitude and the wrapped expected
                // phase. Its distance from the actual bin is the error for that bin.
                var recPhase = System.Numerics.Complex.FromPolarCoordinates(stft2.Magnitude, stft1.Phase - stftPrincipalPhaseDelta);
                var stftError = (float)(recPhase - stft1).Magnitude;
                // apply weighting of error based on magnitude -
                // if the bin is essentially noise, it is weighted low
                error += stftError * (float)(stft1.Magnitude);
            }

            errors[stftIndex] = error;
        }
    }

    [BurstCompile]
    private struct LogJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> input;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> output;
        public void Execute(int i)
        {
            output[i] = Mathf.Log10(input[i] + 1);
        }
    }

    /// <summary>
    /// For candidate BPM index i, runs three feedback comb filters with delays of 1, 2 and 4 beats.
    /// It writes their sum into row i of allCombed, which occupies [i * signal.Length, (i + 1) *
    /// signal.Length).
    /// </summary>
    [BurstCompile]
    private struct CombJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> signal;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> allCombed;
        public float kMinBpm;
        public float kBpmInterval;
        public int samplingRate;
        public float coeff1;
        public float coeff2;
        public float coeff3;
        public void Execute(int i)
        {
            float bpm = kMinBpm + (kBpmInterval * i);
            int offset = i * signal.Length;
            var beatDuration = 60f / bpm;
            // At 120 BPM and 200 samples per second, a beat lasts 0.5 s, which gives delays of
            // 100, 200 and 400 samples.
            var beatDurationSamples = (int)math.round(beatDuration * samplingRate);
            var twoBeatDurationSamples = (int)math.round(beatDuration * 2 * samplingRate);
            var fourBeatDurationSamples = (int)math.round(beatDuration * 4 * samplingRate);
            NativeArray<float> combFilterOutput1 = new NativeArray<float>(signal.Length, Allocator.Temp, NativeArrayOptions.UninitializedMemory);
            NativeArray<float> combFilterOutput2 = new NativeArray<float>(signal.Length, Allocator.Temp, NativeArrayOptions.UninitializedMemory);
            NativeArray<float> combFilterOutput3 = new NativeArray<float>(signal.Length, Allocator.Temp, NativeArrayOptions.UninitializedMemory);

            CombFeedbackFilterBurst.Filter(signal, combFilterOutput1, beatDurationSamples, coeff1);
            CombFeedbackFilterBurst.Filter(signal, combFilterOutput2, twoBeatDurationSamples, coeff2);
            CombFeedbackFilterBurst.Filter(signal, combFilterOutput3, fourBeatDurationSamples, coeff3);
            for (int j = 0; j < signal.Length; j++)
            {
                allCombed[offset + j] = combFilterOutput1[j]
                              + combFilterOutput2[j]
                              + combFilterOutput3[j];
            }
        }
    }

    /// <summary>
    /// For each sample i, finds the candidate BPM whose combed row is largest at i. Because the
    /// comparison is strict, ties keep the lower BPM. If no row is above 0, the BPM stays 0 and the
    /// maximum stays 0.
    /// </summary>
    [BurstCompile]
    private struct MaxJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> allCombed;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> maxes;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> bpms;
        public int signalLength;
        public int bpmCount;
        public float kMinBpm;
        public float kBpmInterval;
        public void Execute(int i)
        {
            float current = 0f;
            float bpm = 0f;
            for (int j = 0; j < bpmCount; j++)
            {
                float checkBpm = j * kBpmInterval + kMinBpm;
                var index = j * signalLength + i;
                var value = allCombed[index];
                if (value > current)
                {
                    current = value;
                    bpm = checkBpm;
                }
            }
            bpms[i] = bpm;
            maxes[i] = current;
        }
    }

    /// <summary>
    /// Scores candidate BPM i by summing the squared per-sample maxima over the samples where that
    /// BPM won.
    /// </summary>
    [BurstCompile]
    private struct StrengthJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> maxes;
        [ReadOnly] public NativeArray<float> bpms;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> strengths;
        public float kMinBpm;
        public float kBpmInterval;
        public void Execute(int i)
        {
            float sum = 0f;

            float targetBpm = i * kBpmInterval + kMinBpm;

            for (int j = 0; j < maxes.Length; j++)
            {
                // Exact float equality works here because MaxJob and this job compute the BPM with
                // the same formula. A BPM of 0 from MaxJob never matches, since every target is at
                // least 60.
                sum += math.select(0f, maxes[j] * maxes[j], bpms[j] == targetBpm);
            }

            strengths[i] = sum;
        }
    }

    /// <summary>
    /// Finds the beat phase of the row for bpmIndex in allCombed. It picks peaks in that row,
    /// smooths their strengths, folds them modulo one beat length, and takes the best offset. The
    /// result is returned in seconds, with the leading silence already removed.
    /// </summary>
    public static float GetStartTime(NativeArray<float> allCombed, int bpmIndex, int length, float bpm, int samplingRate, NativeArray<float> originalSignal)
    {

        int offset = bpmIndex * length;

        float beatDuration = 60f / bpm;
        int beatDurationSamples = Mathf.RoundToInt(beatDuration * samplingRate);
        NativeArray<float> strengths = new NativeArray<float>(length, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        NativeArray<float> maxes = new NativeArray<float>(length, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        NativeArray<float> means = new NativeArray<float>(length, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        var signal = new NativeArray<float>(originalSignal.Length, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        // Copies the whole row for this BPM. It also keeps a copy smoothed by a 7-point Hamming
        // window, which supplies the peak values.
        NativeArray<float>.Copy(allCombed, offset, signal, 0, signal.Length);
        var signalCopy = new DiscreteSignal(samplingRate, signal.ToArray(), false);
        var hamming = new DiscreteSignal(samplingRate, Window.Hamming(7), false);
        signalCopy = Operation.Convolve(signalCopy, hamming);

        // Each sample gets a local maximum over 200 ms back to 5 ms ahead, and a local mean over
        // 50 ms back to 5 ms ahead.
        var job = new StrengthsJob
        {
            beatDurationSamples = beatDurationSamples,
            allCombed = allCombed,
            signal = signal,
            offset = offset,
            length = length,
            maxes = maxes,
            means = means,
            w1 = Mathf.RoundToInt(0.2f * samplingRate),
            w2 = Mathf.RoundToInt(0.005f * samplingRate),
            w3 = Mathf.RoundToInt(0.05f * samplingRate),
            w4 = Mathf.RoundToInt(0.005f * samplingRate),
        };

        var handle = job.Schedule(length, 1);
        handle.Complete();
        // Accepted peaks must lie more than 20% of a beat apart. At 120 BPM and 200 samples per
        // second, that is 20 samples.
        var maxSampleDuration = Mathf.RoundToInt(beatDuration * 0.2f * samplingRate);

        // With this starting value, index 0 still counts as inside the window, so peaks can be
        // accepted from index 1 onward.
        int timeLastPeakSearched = -maxSampleDuration;
        for (int i = 0; i < maxes.Length; i++)
        {
            var peakTime = 0f;
            // this kind of window-limiting implies the beat duration is constant 
            // for the given song
            if (timeLastPeakSearched + maxSampleDuration >= i)
            {
                peakTime = 0f;

            }
            else
            {
                // A sample counts as a peak only when it is its window's maximum, exceeds 0.25,
                // and stands 0.25 above its local mean.
                if (signal[i] > means[i] + 0.25f && maxes[i] > 0.25f)
                {
                    timeLastPeakSearched = i;
                    // The offset of 7 / 2 = 3 lines the sample up with the smoothed copy, whose
                    // convolution output has the window's tail appended.
                    peakTime = signalCopy.Samples[i + hamming.Length / 2];
                }
            }
            strengths[i] = peakTime;
        }

        signal.Dispose();
        maxes.Dispose();
        means.Dispose();

        // The peak strengths are smoothed with a 5-point Hamming window and normalized to a
        // maximum of 1. They are then copied back starting 2 samples in, so they line up with the
        // unsmoothed indices.
        var strengthsSignal = new DiscreteSignal(samplingRate, strengths);
        var shortHamming = new DiscreteSignal(samplingRate, Window.Hamming(5), false);
        var strengthsSignalTransformed = Operation.Convolve(strengthsSignal, shortHamming);
        strengthsSignalTransformed.NormalizeMax();
        NativeArray<float>.Copy(strengthsSignalTransformed.Samples, shortHamming.Length / 2, strengths, 0, strengths.Length);

        if (bpm == 110f)
        {
            _strengths = strengths.ToArray();
        }

        // predictions[i] sums the strengths at i, i + B, i + 2B and so on, where B is the beat
        // length in samples. It therefore scores a start offset of i samples within one beat.
        NativeArray<float> predictions = new NativeArray<float>(beatDurationSamples, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        StartTimeJob startTimeJob = new StartTimeJob()
        {
            output = predictions,
            strengths = strengths,
            beatDurationSamples = beatDurationSamples
        };

        var strengthsJobHandle = startTimeJob.Schedule(beatDurationSamples, 1);
        strengthsJobHandle.Complete();

        strengths.Dispose();

        Debug.LogFormat("getstarttime {0}", bpm);
        Debug.Log(samplingRate);
        DiscreteSignal predictionsSignal = new DiscreteSignal(samplingRate, predictions);
        predictions.Dispose();
        predictionsSignal.NormalizeMax();

        if (bpm == 110f)
        {
            _predictions = predictionsSignal.Samples.ToArray();
        }

        // Finds the best offset; on ties the earliest one wins.
        var max = -1;
        var maxValue = -1f;
        for (int i = 0; i < beatDurationSamples; i++)
        {
            if (predictionsSignal.Samples[i] > maxValue)
            {
                maxValue = predictionsSignal.Samples[i];
                max = i;
            }
        }

        // Example at 120 BPM and 200 samples per second: max = 60 gives 0.3 − 0.5 = −0.2. That is
        // more than 50 ms below zero, so a beat is added, giving 0.3. max = 95 gives −0.025, which
        // snaps to 0.
        var timeOffset = max / (float)samplingRate;
        timeOffset -= kSilenceDuration;

        // Adds whole beats until the offset is greater than minus one beat.
        for (; timeOffset <= -beatDuration; timeOffset += beatDuration)
        {
        }
        if (timeOffset < 0)
        {
            if (timeOffset > -0.05f)
            {
                timeOffset = 0;
            }
            else
            {
                timeOffset += beatDuration;
            }
        }
        return timeOffset;
    }

    /// <summary>
    /// Computes, for each sample of the copied row, the windowed mean and whether the sample equals
    /// its windowed maximum. Each window is clipped to [0, length − 1].
    /// </summary>
    [BurstCompile]
    private struct StrengthsJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> allCombed;
        [ReadOnly] public NativeArray<float> signal;

        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> maxes;

        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> means;

        public int beatDurationSamples;
        public int length;
        public int offset;
        public int w1;
        public int w2;
        public int w3;
        public int w4;

        public void Execute(int i)
        {
            int tMaxStart = Mathf.Max(0, i - w1);
            int tMaxEnd = Mathf.Min(length - 1, i + w2);
            float localMax = 0f;
            for (int j = tMaxStart; j <= tMaxEnd; j++)
            {
                localMax = math.max(localMax, signal[j]);
            }

            int tMeanStart = Mathf.Max(0, i - w3);
            int tMeanEnd = Mathf.Min(length - 1, i + w4);
            float localSum = 0f;
            for (int j = tMeanStart; j <= tMeanEnd; j++)
            {
                localSum += signal[j];
            }
            float localMean = localSum / (tMeanEnd - tMeanStart + 1);
            // maxes[i] holds the sample itself when it is the window's maximum and 0 otherwise, so
            // later checks on maxes[i] also test for being a local peak.
            float localMaximum = math.select(0f, signal[i], signal[i] == localMax);

            means[i] = localMean;
            maxes[i] = localMaximum;
        }
    }

    /// <summary>
    /// For each offset i in one beat, sums every B-th strength starting at i.
    /// </summary>
    [BurstCompile]
    private struct StartTimeJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> strengths;
        [WriteOnly]
        [NativeDisableParallelForRestriction]
        public NativeArray<float> output;
        public int beatDurationSamples;
        public void Execute(int i)
        {
            float sum = 0f;

            for (int j = i; j < strengths.Length; j += beatDurationSamples)
            {
                sum += strengths[j];
            }

            output[i] = sum;
        }
    }

    /// <summary>
    /// Ranks all candidate BPMs by normalized strength, in descending order. Only the first entry
    /// gets a computed StartTime; every other entry keeps 0.
    /// </summary>
    public static List<BpmInfo> GetTempos(DiscreteSignal peaks)
    {
        Debug.LogFormat("gettempos {0}", Time.realtimeSinceStartup);
        List<BpmInfo> tempoInfos = new List<BpmInfo>();

        int bpmCount = Mathf.FloorToInt((kMaxBpm - kMinBpm) / kBpmInterval) + 1;
        int allCombedSize = bpmCount * peaks.Length;


        NativeArray<float> signal = new NativeArray<float>(peaks.Samples, Allocator.TempJob);
        NativeArray<float> allCombed = new NativeArray<float>(allCombedSize, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        Debug.Log(signal.Length);
        var combJob = new CombJob
        {
            signal = signal,
            allCombed = allCombed,
            kMinBpm = kMinBpm,
            kBpmInterval = kBpmInterval,
            samplingRate = peaks.SamplingRate,
            coeff1 = -0.6f,
            coeff2 = -0.7f,
            coeff3 = -0.8f
        };
        Debug.LogError(bpmCount);
        // Executes one CombJob per candidate BPM, 241 in all. allCombed therefore holds 241 rows,
        // each as long as the onset curve.
        var combHandle = combJob.Schedule(bpmCount, 1);
        combHandle.Complete();

        Debug.LogFormat("gettempos {0}", Time.realtimeSinceStartup);

        // Both arrays start as copies of the curve only to get its length. MaxJob overwrites every
        // element.
        NativeArray<float> maxes = new NativeArray<float>(peaks.Samples, Allocator.TempJob);
        NativeArray<float> bpms = new NativeArray<float>(peaks.Samples, Allocator.TempJob);
        var maxJob = new MaxJob
        {
            maxes = maxes,
            bpms = bpms,
            allCombed = allCombed,
            signalLength = peaks.Length,
            bpmCount = bpmCount,
            kMinBpm = kMinBpm,
            kBpmInterval = kBpmInterval
        };

        var maxHandle = maxJob.Schedule(maxes.Length, 1);
        maxHandle.Complete();

        Debug.LogFormat("gettempos {0}", Time.realtimeSinceStartup);

        // StrengthJob reads maxes and bpms in full, so it has to run after MaxJob completes.
        NativeArray<float> strengths = new NativeArray<float>(bpmCount, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
        StrengthJob strengthsJob = new StrengthJob
        {
            maxes = maxes,
            bpms = bpms,
            strengths = strengths,
            kMinBpm = kMinBpm,
            kBpmInterval = kBpmInterval,
        };

        var strengthsJobHandle = strengthsJob.Schedule(bpmCount, 1);
        strengthsJobHandle.Complete();

        maxes.Dispose();
        bpms.Dispose();

        Debug.LogFormat("gettempos {0}", Time.realtimeSinceStartup);

        DiscreteSignal strengthSignal = new DiscreteSignal(peaks.SamplingRate, strengths);
        strengths.Dispose();
        // NormalizeMax scales the highest score to 1. Each entry's BPM is derived again from its
        // index.
        strengthSignal.NormalizeMax();
        for (int i = 0; i < strengthSignal.Samples.Length; i++)
        {
            tempoInfos.Add(new BpmInfo()
            {
                Bpm = i * kBpmInterval + kMinBpm,
                PredictionStrength = strengthSignal[i],
                StartTime = 0,
                Index = i,
            });
        }

        Debug.LogFormat("gettempos {0}", Time.realtimeSinceStartup);
        // OrderByDescending is a stable sort, so BPMs with equal strength keep their ascending
        // order.
        tempoInfos = tempoInfos.OrderByDescending(info => info.PredictionStrength).ToList();
        Debug.LogError(bpmCount);

        for (int i = 0; i < 1; i++)
        {
            var info = tempoInfos[i];
            var bpmIndex = Mathf.RoundToInt((info.Bpm - kMinBpm) / kBpmInterval);
            // Before timing, the chosen BPM's row in allCombed is recomputed with all three
            // coefficients at −2. This overwrites the ranking-pass row that GetStartTime then
            // reads.
            var combJob2 = new CombJob
            {
                signal = signal,
                allCombed = allCombed,
                kMinBpm = kMinBpm,
                kBpmInterval = kBpmInterval,
                samplingRate = peaks.SamplingRate,
                coeff1 = -2,
                coeff2 = -2,
                coeff3 = -2,
            };
            // Execute is called directly, so the row is computed synchronously on this thread
            // rather than scheduled.
            combJob2.Execute(bpmIndex);
            info.StartTime = GetStartTime(allCombed, bpmIndex, peaks.Length, info.Bpm, peaks.SamplingRate, signal);
            Debug.Log(info.StartTime);
            // BpmInfo is a struct, so the updated copy has to be written back into the list.
            tempoInfos[i] = info;
        }
        Debug.LogFormat("gettempos done {0}", Time.realtimeSinceStartup);

        allCombed.Dispose();
        signal.Dispose();

        return tempoInfos;
    }
    /// <summary>
    /// Bpm and Index are linked: Bpm = 60 + 0.5 × Index. PredictionStrength lies in [0, 1] after
    /// normalization.
    /// </summary>
    public struct BpmInfo
    {
        public float Bpm;
        public float PredictionStrength;
        public float StartTime;
        public int Index;
    }
}
