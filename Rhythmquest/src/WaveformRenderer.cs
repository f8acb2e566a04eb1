using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

/// <summary>
/// Draws a clip's waveform into an R8 texture's pixel buffer, one column per pixel: a bar about the
/// middle row as tall as the loudest sample in the column's share of the sample range. Where the
/// range runs past either end of the clip the columns stay clear.
/// </summary>
public static class WaveformRenderer
{
    public static void Clear(Texture2D texture)
    {
        NativeArray<byte> pixels = texture.GetPixelData<byte>(0);
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = 0;
        }
        texture.Apply();
    }

    public static void Render(Texture2D texture, NativeArray<byte> pixels, AudioClip clip, NativeArray<float> samples, int startSample, int endSample)
    {
        new ParallelJob
        {
            Samples = samples,
            Pixels = pixels,
            Width = texture.width,
            Height = texture.height,
            Channels = clip.channels,
            ClipSamples = clip.samples,
            StartSample = startSample,
            EndSample = endSample,
        }.Schedule(texture.width, 64).Complete();
        texture.Apply();
    }

    [BurstCompile]
    public struct ParallelJob : IJobParallelFor
    {
        [ReadOnly]
        public NativeArray<float> Samples;

        [NativeDisableParallelForRestriction]
        public NativeArray<byte> Pixels;

        public int Width;
        public int Height;
        public int Channels;
        public int ClipSamples;
        public int StartSample;
        public int EndSample;

        public void Execute(int x)
        {
            long from = StartSample + (long)(EndSample - StartSample) * x / Width;
            long to = StartSample + (long)(EndSample - StartSample) * (x + 1) / Width;
            float peak = 0;
            for (long s = Math.Max(from, 0); s < Math.Min(to, ClipSamples); s++)
            {
                for (int c = 0; c < Channels; c++)
                {
                    peak = Math.Max(peak, Math.Abs(Samples[(int)(s * Channels + c)]));
                }
            }

            float halfHeight = Math.Min(peak, 1) * Height / 2;
            for (int y = 0; y < Height; y++)
            {
                Pixels[y * Width + x] = peak > 0 && Math.Abs(y + 0.5f - Height / 2f) <= halfHeight ? (byte)255 : (byte)0;
            }
        }
    }
}
