using System;
using NWaves.Utils;
using Unity.Collections;

namespace NWaves.Transforms
{
    /// <summary>
    /// The tables of NWaves' RealFft held in Persistent native memory, so a job can run the
    /// transform (see StftBurst.DirectJob). A real FFT of size N is done as a complex FFT of
    /// size N / 2, so _fftSize is half the size. Dispose must be called.
    /// </summary>
    public class RealFftBurst : IDisposable
    {
        internal readonly int _fftSize;

        /// <summary>
        /// Twiddle step of each butterfly stage: entry p is the angle 2π·2^p / _fftSize.
        /// </summary>
        internal NativeArray<float> _cosTbl;
        internal NativeArray<float> _sinTbl;

        /// <summary>
        /// Coefficients that split the half-size complex spectrum into the real signal's one.
        /// </summary>
        internal NativeArray<float> _ar;
        internal NativeArray<float> _ai;
        internal NativeArray<float> _br;
        internal NativeArray<float> _bi;

        public RealFftBurst(int size)
        {
            Guard.AgainstNotPowerOfTwo(size, "Size of FFT");

            _fftSize = size / 2;

            var tblSize = (int)Math.Log(_fftSize, 2);
            _cosTbl = new NativeArray<float>(tblSize, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            _sinTbl = new NativeArray<float>(tblSize, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);

            for (int i = 1, pos = 0; i < _fftSize; i *= 2, pos++)
            {
                _cosTbl[pos] = (float)Math.Cos(2 * Math.PI * i / _fftSize);
                _sinTbl[pos] = (float)Math.Sin(2 * Math.PI * i / _fftSize);
            }

            _ar = new NativeArray<float>(_fftSize, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            _ai = new NativeArray<float>(_fftSize, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            _br = new NativeArray<float>(_fftSize, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            _bi = new NativeArray<float>(_fftSize, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);

            var f = Math.PI / _fftSize;
            for (var i = 0; i < _fftSize; i++)
            {
                _ar[i] = (float)(0.5 * (1 - Math.Sin(f * i)));
                _ai[i] = (float)(-0.5 * Math.Cos(f * i));
                _br[i] = (float)(0.5 * (1 + Math.Sin(f * i)));
                _bi[i] = (float)(0.5 * Math.Cos(f * i));
            }
        }

        public void Dispose()
        {
            _cosTbl.Dispose();
            _sinTbl.Dispose();
            _ar.Dispose();
            _ai.Dispose();
            _br.Dispose();
            _bi.Dispose();
        }
    }
}
