using System;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Array helpers of the Fieldbus message data.
    /// </summary>
    internal static class ArrayExtensions
    {
        /// <summary>
        /// Returns a copy of <paramref name="length"/> items of <paramref name="data"/> from <paramref name="index"/> on.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            // A length of 0 gives an empty array. Array.Copy throws if index plus length runs past
            // the end of data.
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
