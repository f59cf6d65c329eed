/*
 * Static helpers that fill byte buffers from one shared cryptographic random generator, created
 * once in the static constructor, and reinterpret the bytes as integers or a double.
 */
using System;
using System.Security.Cryptography;

namespace RalsaRo.Util
{
    public static class RandomGenerator
    {
        readonly static RandomNumberGenerator generator;
        static RandomGenerator()
        {
            generator = RandomNumberGenerator.Create();
        }

        public static int GetNext()
        {
            var bytes = new byte[4];
            generator.GetBytes(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        public static uint GetNextUnsigned()
        {
            var bytes = new byte[4];
            generator.GetBytes(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }

        public static long GetNextLong()
        {
            var bytes = new byte[8];
            generator.GetBytes(bytes);
            return BitConverter.ToInt64(bytes, 0);
        }

        public static ulong GetNextLongUnsigned()
        {
            var bytes = new byte[8];
            generator.GetBytes(bytes);
            return BitConverter.ToUInt64(bytes, 0);
        }

        public static double GetNextDouble()
        {
            var bytes = new byte[8];
            generator.GetBytes(bytes);
            // Integer division by 2048 keeps the top 53 bits, which divided by 2^53 give a value
            // in [0, 1); the largest is (2^53 − 1)/2^53.
            return BitConverter.ToUInt64(bytes, 0) / 2048UL / (double)(1UL << 53);
        }
    }
}
