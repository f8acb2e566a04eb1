/*
 * Computes a short-time Fourier transform inside a Burst-compiled parallel job. The constructor
 * fixes the FFT size, creates a real FFT helper and keeps a persistent copy of the window. Direct
 * slices the input into hop-spaced frames, schedules one job iteration per frame and waits for it
 * to finish. Each iteration windows its frame, runs the real-input FFT as a half-size complex FFT
 * using the helper's twiddle and split tables, and writes its spectrum into its own slot of the
 * shared output arrays. Dispose frees the window copy and the helper, while the arrays returned by
 * Direct are persistent and belong to the caller.
 */
using NWaves.Utils;
using NWaves.Windows;
using System;
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;

namespace NWaves.Transforms
{
    /// <summary>
    /// Pairs a list of magnitude arrays with a list of phase arrays.
    /// </summary>
    public struct MagnitudePhaseList
    {
        public List<float[]> Magnitudes { get; set; }
        public List<float[]> Phases { get; set; }
    }

    public class StftBurst : IDisposable
    {
        private readonly int _fftSize;
        private readonly RealFftBurst _fft;

        private readonly int _hopSize;
        private readonly int _windowSize;
        private readonly WindowType _window;
        private readonly NativeArray<float> _windowSamples;

        public int Size => _fftSize;

        /// <summary>
        /// fftSize is used only when it is at least windowSize. Otherwise, including the default 0,
        /// the window size is rounded up to a power of two, so windowSize 1000 gives 1024. The
        /// window table is copied into persistent native memory so the Burst job can read it.
        /// </summary>
        public StftBurst(int windowSize = 1024, int hopSize = 256, WindowType window = WindowType.Hann, int fftSize = 0)
        {
            _fftSize = fftSize >= windowSize ? fftSize : windowSize.NextPowerOfTwo();
            _fft = new RealFftBurst(_fftSize);

            _hopSize = hopSize;
            _windowSize = windowSize;
            _window = window;
            _windowSamples = new NativeArray<float>(Windows.Window.OfType(_window, _windowSize), Allocator.Persistent);
        }

        public void Dispose()
        {
            _windowSamples.Dispose();
            _fft.Dispose();
        }

        /// <summary>
        /// Returns one slot of Size floats per frame in each array, and the caller must dispose
        /// both persistent arrays. The count is the number of full frames plus one trailing frame.
        /// With input 2048, window 1024 and hop 256 there are (2048-1024)/256+1 = 5 full frames and
        /// 6 slots, while input shorter than the window gives 0 full frames and 1 slot.
        /// </summary>
        public (NativeArray<float> real, NativeArray<float> imaginary, int count) Direct(NativeArray<float> input)
        {
            var stftFrames = (input.Length >= _windowSize) ?
                                (input.Length - _windowSize) / _hopSize + 1 :
                                0;

            var totalLength = (stftFrames + 1) * _fftSize;
            var rStft = new NativeArray<float>(totalLength, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            var iStft = new NativeArray<float>(totalLength, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);

            // A batch size of 1 spreads frames across workers, and Complete blocks until every
            // frame is written, so the arrays are filled on return.
            new DirectJob
            {
                rStft = rStft,
                iStft = iStft,
                _fftSize = _fftSize,
                _fftFftSize = _fft._fftSize,
                _windowSize = _windowSize,
                _hopSize = _hopSize,
                _windowSamples = _windowSamples,
                input = input,
                _ai = _fft._ai,
                _bi = _fft._bi,
                _ar = _fft._ar,
                _br = _fft._br,
                _cosTbl = _fft._cosTbl,
                _sinTbl = _fft._sinTbl
            }
            .Schedule(stftFrames + 1, 1).Complete();

            return (rStft, iStft, stftFrames + 1);
        }

        [BurstCompile]
        private struct DirectJob: IJobParallelFor
        {
            [ReadOnly]
            public NativeArray<float> input;
            [ReadOnly]
            public NativeArray<float> _windowSamples;

            /// <summary>
            /// Parallel writes are allowed because iteration n writes only from n*Size onward,
            /// inside its own frame slot.
            /// </summary>
            [WriteOnly, NativeDisableParallelForRestriction]
            public NativeArray<float> rStft;
            [WriteOnly, NativeDisableParallelForRestriction]
            public NativeArray<float> iStft;

            public int _fftSize;

            public int _fftFftSize;
            public int _windowSize;
            public int _hopSize;

            public int kStart;

            [ReadOnly]
            public NativeArray<float> _ar;
            [ReadOnly]
            public NativeArray<float> _br;
            [ReadOnly]
            public NativeArray<float> _ai;
            [ReadOnly]
            public NativeArray<float> _bi;

            [ReadOnly]
            public NativeArray<float> _cosTbl;
            [ReadOnly]
            public NativeArray<float> _sinTbl;

            public void Execute(int stftIndex)
            {
                // block is cleared on allocation, so anything past the copied samples stays zero,
                // padding short frames and the span between windowSize and the FFT size.
                NativeArray<float> block = new NativeArray<float>(_fftSize, Allocator.Temp);
                NativeArray<float> _real = new NativeArray<float>(_fftSize, Allocator.Temp, NativeArrayOptions.UninitializedMemory);
                NativeArray<float> _imag = new NativeArray<float>(_fftSize, Allocator.Temp, NativeArrayOptions.UninitializedMemory);

                var pos = stftIndex * _hopSize;

                var end = _windowSize;
                // Clips frames that run past the input. With input 2048, hop 256 and window 1024,
                // frame 5 starts at 1280 and copies 768 samples.
                if (pos + end > input.Length)
                {
                    end = input.Length - pos;
                }

                NativeArray<float>.Copy(input, pos, block, 0, end);

                for (int i = 0; i < _windowSamples.Length; i++)
                {
                    block[i] *= _windowSamples[i];
                }

                var stftOffset = stftIndex * _fftSize;

                // The real FFT packs even samples into the real part and odd samples into the
                // imaginary part of the half-size complex FFT.
                for (int i = 0, k = 0; i < _fftFftSize; i++)
                {
                    _real[i] = block[k++];
                    _imag[i] = block[k++];
                }

                #region FFT

                // Radix-2 decimation in frequency: each stage halves the span len and combines
                // samples size apart into their sum and twiddled difference. The output ends in
                // bit-reversed order, which is fixed below, and ptr advances the trig tables by
                // one entry per stage.
                int len = _fftFftSize;
                int hlen = _fftFftSize >> 1;
                int mask = _fftFftSize - 1;

                int ptr = 0;

                for (; len >= 2; len >>= 1)
                {
                    int size = len >> 1;
                    float wtempr = 1;
                    float wtempi = 0;

                    float cos = _cosTbl[ptr];
                    // Negating the sine makes each twiddle step turn in the negative direction, as
                    // the forward transform's exponent requires.
                    float sin = -_sinTbl[ptr];

                    ptr += 1;

                    for (int offset = 0; offset < size; offset++)
                    {
                        for (int i = offset; i < _fftFftSize; i += len)
                        {
                            int j = i + size;

                            var reven = _real[i] + _real[j];
                            var ieven = _imag[i] + _imag[j];
                            var rodd = _real[i] - _real[j];
                            var iodd = _imag[i] - _imag[j];
                            _real[j] = rodd * wtempr - iodd * wtempi;
                            _imag[j] = iodd * wtempr + rodd * wtempi;
                            _real[i] = reven;
                            _imag[i] = ieven;
                        }

                        // Advances the twiddle by one step of the stage angle through complex
                        // multiplication.
                        var temp_wtemp = wtempr * cos - wtempi * sin;
                        wtempi = wtempi * cos + wtempr * sin;
                        wtempr = temp_wtemp;
                    }
                }

                // swap
                var index = 0;
                var reversedIndex = 0;

                // Bit-reversal reordering: reversedIndex tracks the bit-reversed counterpart of
                // index. Swapping only when the first is larger swaps each pair exactly
                // once.
                for (; index < mask; index++)
                {
                    if (index > reversedIndex)
                    {
                        var t = _real[reversedIndex];
                        var t2 = _imag[reversedIndex];

                        _real[reversedIndex] = _real[index];
                        _imag[reversedIndex] = _imag[index];

                        _real[index] = t;
                        _imag[index] = t2;
                    }

                    // Increments a bit-reversed counter by clearing leading ones from the top bit
                    // down, then setting the first zero bit. For 8 points, index 4 starts from
                    // reversedIndex 6: this clears bits 4 and 2 and sets 1, so elements 4 and 1
                    // swap.
                    int bit = hlen;
                    for (; reversedIndex >= bit; reversedIndex -= bit, bit >>= 1) { }

                    reversedIndex += bit;
                }

                #endregion


                // Splits the half-size complex result Z into the real-input spectrum: bin k =
                // Z[k]*A[k] + conj(Z[N-k])*B[k], with N = _fftFftSize and A, B the helper's split
                // tables. For k = 0, N-k wraps to 0, so Z[0] serves for both terms.
                rStft[stftOffset] = _real[0] * _ar[0] - _imag[0] * _ai[0] + _real[0] * _br[0] + _imag[0] * _bi[0];
                iStft[stftOffset] = _imag[0] * _ar[0] + _real[0] * _ai[0] + _real[0] * _bi[0] - _imag[0] * _br[0];
                for (int k = 1; k < _fftFftSize; k += 1)
                {
                    rStft[stftOffset + k] = _real[k] * _ar[k] - _imag[k] * _ai[k] + _real[_fftFftSize - k] * _br[k] + _imag[_fftFftSize - k] * _bi[k];
                    iStft[stftOffset + k] = _imag[k] * _ar[k] + _real[k] * _ai[k] + _real[_fftFftSize - k] * _bi[k] - _imag[_fftFftSize - k] * _br[k];
                }

                // Bin N comes from Z[0] alone as real minus imaginary, with a zero imaginary part.
                // Slots above bin N in the frame are not written here.
                rStft[stftOffset + _fftFftSize] = _real[0] - _imag[0];
                iStft[stftOffset + _fftFftSize] = 0;

                // Temp buffers are per iteration and are released before the next frame runs.
                block.Dispose();
                _real.Dispose();
                _imag.Dispose();
            }
        }
    }
}
