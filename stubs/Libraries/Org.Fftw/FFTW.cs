// Stands in for the FFT binding; the transforms are handed on to MathNet.Numerics.
using System;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace Org.Fftw
{
    /// <summary>
    /// Complex discrete Fourier transforms of a fixed size.
    /// </summary>
    public class FFTW
    {
        private int _size;

        public static FFTW Instance { get; } = new FFTW();

        /// <summary>
        /// Sets the transform size; the second argument, the thread count, is not needed here.
        /// </summary>
        public void Init(int size, int threads)
        {
            _size = size;
        }

        /// <summary>
        /// Unscaled forward transform (exponent -1) of real samples. Returns the full spectrum as interleaved
        /// (re, im) pairs, 2 * size values.
        /// </summary>
        public float[] ExecuteForward(float[] data)
        {
            var buffer = new Complex[_size];
            for (var i = 0; i < _size && i < data.Length; i++)
                buffer[i] = new Complex(data[i], 0);
            Fourier.Forward(buffer, FourierOptions.Matlab);
            var result = new float[2 * _size];
            for (var i = 0; i < _size; i++)
            {
                result[2 * i] = (float)buffer[i].Real;
                result[2 * i + 1] = (float)buffer[i].Imaginary;
            }
            return result;
        }

        /// <summary>
        /// Backward transform of an interleaved (re, im) spectrum, divided by the size so that it
        /// undoes ExecuteForward. Returns the real parts, size values.
        /// </summary>
        public float[] ExecuteBackward(float[] spectrum)
        {
            var buffer = new Complex[_size];
            for (var i = 0; i < _size; i++)
                buffer[i] = new Complex(spectrum[2 * i], spectrum[2 * i + 1]);
            Fourier.Inverse(buffer, FourierOptions.Matlab);
            var result = new float[_size];
            for (var i = 0; i < _size; i++)
                result[i] = (float)buffer[i].Real;
            return result;
        }
    }
}
