namespace Common.Utilities
{
    /// <summary>
    /// Builds a 64-bit hash of a sequence of values (FNV-1a over their bytes), e.g. the key of a
    /// cached pipeline or render pass. The same values in the same order give the same hash.
    /// </summary>
    public class Hasher
    {
        private const ulong OffsetBasis = 14695981039346656037UL;
        private const ulong Prime = 1099511628211UL;

        public ulong Value { get; private set; } = OffsetBasis;

        private void HashByte(byte b)
        {
            Value = (Value ^ b) * Prime;
        }

        public void Hash(ulong value)
        {
            for (int i = 0; i < 8; i++)
                HashByte((byte)(value >> (8 * i)));
        }

        public void Hash(long value) => Hash((ulong)value);

        public void Hash(uint value)
        {
            for (int i = 0; i < 4; i++)
                HashByte((byte)(value >> (8 * i)));
        }

        public void Hash(int value) => Hash((uint)value);

        public void Hash(bool value) => HashByte(value ? (byte)1 : (byte)0);

        public void Hash(float value) => Hash((uint)System.BitConverter.SingleToInt32Bits(value));

        /// <summary>
        /// Hashes the characters and then the length, so "ab"+"c" and "a"+"bc" differ. Null
        /// hashes as the empty string.
        /// </summary>
        public void Hash(string value)
        {
            value = value ?? string.Empty;
            foreach (var c in value)
            {
                HashByte((byte)c);
                HashByte((byte)(c >> 8));
            }
            Hash((uint)value.Length);
        }
    }
}
