// Stand-in for Unity.Collections: NativeArray<T> over real managed memory, allocators and the job-safety attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }

    public enum NativeArrayOptions { UninitializedMemory, ClearMemory }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }

    /// <summary>A view over a managed buffer (its own, or a texture's raw bytes reinterpreted).</summary>
    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] _array;
        private byte[] _bytes;

        /// <summary>
        /// The allocator and options are ignored, and elements always start zeroed, even with
        /// UninitializedMemory, which in Unity leaves the memory as it was.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            _array = new T[length];
            _bytes = null;
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            _array = (T[])array.Clone();
            _bytes = null;
        }

        internal static NativeArray<T> Wrap(byte[] bytes)
        {
            if (typeof(T) == typeof(byte))
            {
                return new NativeArray<T> { _array = (T[])(object)bytes };
            }
            return new NativeArray<T> { _bytes = bytes };
        }

        public bool IsCreated => _array != null || _bytes != null;

        public int Length => _array?.Length ?? (_bytes == null ? 0 : _bytes.Length / System.Runtime.CompilerServices.Unsafe.SizeOf<T>());

        public T this[int index]
        {
            get => _array != null ? _array[index] : System.Runtime.InteropServices.MemoryMarshal.Cast<byte, T>(_bytes)[index];
            set
            {
                if (_array != null)
                {
                    _array[index] = value;
                }
                else
                {
                    System.Runtime.InteropServices.MemoryMarshal.Cast<byte, T>(_bytes.AsSpan())[index] = value;
                }
            }
        }

        /// <summary>
        /// Only the struct copy this is called on is emptied; other copies keep the buffer and stay
        /// usable, unlike Unity, whose safety checks invalidate every copy.
        /// </summary>
        public void Dispose()
        {
            if (!IsCreated)
            {
                throw new ObjectDisposedException("The NativeArray has been deallocated.");
            }
            _array = null;
            _bytes = null;
        }

        public T[] ToArray()
        {
            var result = new T[Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this[i];
            }
            return result;
        }

        public void CopyFrom(T[] array)
        {
            if (array.Length != Length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            for (int i = 0; i < array.Length; i++)
            {
                this[i] = array[i];
            }
        }

        public static void Copy(NativeArray<T> src, NativeArray<T> dst, int length) => Copy(src, 0, dst, 0, length);

        public static void Copy(NativeArray<T> src, int srcIndex, NativeArray<T> dst, int dstIndex, int length)
        {
            Check(src.Length, srcIndex, dst.Length, dstIndex, length);
            for (int i = 0; i < length; i++)
            {
                dst[dstIndex + i] = src[srcIndex + i];
            }
        }

        public static void Copy(T[] src, int srcIndex, NativeArray<T> dst, int dstIndex, int length)
        {
            Check(src.Length, srcIndex, dst.Length, dstIndex, length);
            for (int i = 0; i < length; i++)
            {
                dst[dstIndex + i] = src[srcIndex + i];
            }
        }

        private static void Check(int srcLength, int srcIndex, int dstLength, int dstIndex, int length)
        {
            if (length < 0 || srcIndex < 0 || dstIndex < 0 || srcIndex + length > srcLength || dstIndex + length > dstLength)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Copy range is out of bounds");
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Length; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
