/*
 * Tests BpmAnalyzer and its filter types on synthetic input. ClickTrack writes interleaved click
 * samples into an AudioClip, and FilterSplit turns that clip into a padded magnitude signal for
 * ComputePeaks and GetTempos to analyse. The comb filter, the STFT and the start-time search are
 * checked directly against hand-worked values and against an NWaves RealFft.
 */
using System;
using System.Linq;
using NWaves.Filters;
using NWaves.Transforms;
using NWaves.Windows;
using Unity.Collections;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class BpmAnalyzerTests
{
    /// <summary>Decaying 1 kHz clicks of 10 ms, the second channel at half level.</summary>
    private static AudioClip ClickTrack(float bpm, float start, float seconds, int channels, int rate)
    {
        // Clicks start at start and repeat every 60/bpm seconds; each lasts rate/100 samples (10
        // ms). The first + k < frames check stops a late click from writing past the end. Samples
        // are interleaved, so frame f, channel c sits at f * channels + c.
        int frames = (int)(seconds * rate);
        var data = new float[frames * channels];
        for (double t = start; t < seconds; t += 60.0 / bpm)
        {
            int first = (int)Math.Round(t * rate);
            for (int k = 0; k < rate / 100 && first + k < frames; k++)
            {
                // A 1 kHz sine under exp(-441 k / rate), which near the click's end, k = rate/100,
                // has fallen to about exp(-4.41), roughly 1.2 percent.
                float v = (float)(Math.Sin(2 * Math.PI * 1000 * k / rate) * Math.Exp(-k * 441.0 / rate));
                for (int c = 0; c < channels; c++)
                {
                    data[(first + k) * channels + c] = v / (c + 1);
                }
            }
        }
        var clip = AudioClip.Create("clicks", frames, channels, rate, false);
        clip.SetData(data, 0);
        return clip;
    }

    [Fact]
    public void ClickTrackGivesItsTempoFirstWithTheFirstClickAsStart()
    {
        Host.Reset();
        // 120 bpm from 0.25 s over 3 s gives clicks at 0.25, 0.75, ..., 2.75 s, six in all.
        var clip = ClickTrack(120, 0.25f, 3, 1, 44100);

        var signal = BpmAnalyzer.FilterSplit(clip)[0];
        var tempos = BpmAnalyzer.GetTempos(BpmAnalyzer.ComputePeaks(signal));

        Assert.Equal(241, tempos.Count);
        Assert.Equal(120f, tempos[0].Bpm);
        Assert.Equal(0.25f, tempos[0].StartTime, 0.01f);
    }

    [Fact]
    public void FilterSplitAveragesChannelMagnitudesOverAtMostThirtySecondsPaddedWithSilence()
    {
        Host.Reset();
        var clip = ClickTrack(60, 0, 31, 2, 4000);

        var signal = BpmAnalyzer.FilterSplit(clip)[0];

        // 30 s read, half a second of zeros on each side.
        Assert.Equal(2000 + 120000 + 2000, signal.Length);
        var data = new float[4];
        clip.GetData(data, 0);
        // signal[1999] is the last padding zero and signal[2001] is frame 1, so signal index 2000
        // + n matches frame n. data[2] and data[3] are frame 1's two channel samples.
        Assert.Equal(0f, signal[1999]);
        Assert.Equal((Math.Abs(data[2]) + Math.Abs(data[3])) / 2, signal[2001], 6);
    }

    [Fact]
    public void CombFilterFeedsBackTheOutputDelaySamplesEarlier()
    {
        // y[n] = x[n] - coeff * y[n - delay]
        var input = new NativeArray<float>(new float[] { 1, 0, 0, 2, 0, 0, 0, 0 }, Allocator.Temp);
        var output = new NativeArray<float>(input.Length, Allocator.Temp);

        // Tracing with delay 3 and coeff -0.5: y[0] = 1, y[3] = 2 + 0.5 * 1 = 2.5, and y[6] = 0 +
        // 0.5 * 2.5 = 1.25.
        CombFeedbackFilterBurst.Filter(input, output, 3, -0.5f);

        Assert.Equal(new float[] { 1, 0, 0, 2.5f, 0, 0, 1.25f, 0 }, output.ToArray());
    }

    /// <summary>
    /// With 256-sample frames and a hop of 8, 1000 samples hold (1000 - 256) / 8 + 1 = 94 full
    /// frames, and the extra one makes 95. 100 samples hold no full frame, so only the extra frame
    /// is counted.
    /// </summary>
    [Theory]
    [InlineData(1000, 95)]
    [InlineData(100, 1)]
    public void StftCountsFullFramesPlusOneExtra(int inputLength, int expectedFrames)
    {
        var stft = new StftBurst(256, 8);
        var input = new NativeArray<float>(Enumerable.Range(0, inputLength).Select(i => (float)Math.Sin(i)).ToArray(), Allocator.Temp);

        var (real, imaginary, count) = stft.Direct(input);
        stft.Dispose();

        Assert.Equal(expectedFrames, count);
        Assert.Equal(expectedFrames * 256, real.Length);
        Assert.Equal(expectedFrames * 256, imaginary.Length);
    }

    [Fact]
    public void StftFrameIsTheRealFftOfTheWindowedFrame()
    {
        var x = Enumerable.Range(0, 300).Select(i => (float)Math.Sin(i * 0.3) + i % 5 * 0.1f).ToArray();
        var stft = new StftBurst(256, 8);
        var (real, imaginary, count) = stft.Direct(new NativeArray<float>(x, Allocator.Temp));
        stft.Dispose();

        var window = Window.OfType(WindowType.Hann, 256);
        var frame = new float[256];
        // Frame 1 starts one hop, 8 samples, into x and is Hann-windowed before the reference FFT.
        for (int n = 0; n < 256; n++)
        {
            frame[n] = x[8 + n] * window[n];
        }
        var re = new float[129];
        var im = new float[129];
        new RealFft(256).Direct(frame, re, im);

        // Frame 1's values start at offset 256 in real and imaginary. A 256-point real FFT has 129
        // bins, 0 to 128, which are compared to three decimal places.
        for (int k = 0; k <= 128; k++)
        {
            Assert.Equal(re[k], real[256 + k], 3);
            Assert.Equal(im[k], imaginary[256 + k], 3);
        }
    }

    /// <summary>
    /// At 60 bpm and 100 Hz a beat is 100 samples; the first 50 are the front padding. A peak
    /// 3 samples before the padding ends snaps to 0; one 20 samples before moves on a beat.
    /// </summary>
    [Theory]
    [InlineData(47, 0f)]
    [InlineData(30, 0.8f)]
    public void StartTimeSnapsSmallNegativeOffsetsToZeroAndEarlierOnesToTheNextBeat(int phase, float expected)
    {
        Host.Reset();
        var combed = new NativeArray<float>(500, Allocator.TempJob);
        for (int i = phase; i < combed.Length; i += 100)
        {
            combed[i] = 1;
        }

        // For phase 30 the start is (30 - 50 + 100) / 100 = 0.8 s.
        float start = BpmAnalyzer.GetStartTime(combed, 0, combed.Length, 60, 100, combed);

        Assert.Equal(expected, start, 0.0001f);
    }
}
