/*
 * Keeps a zero-terminated UTF-8 copy of a string pinned, so its address stays fixed for native
 * calls, and converts to and from string implicitly. The pinned buffer lives until Dispose or
 * finalization, or until SetText frees it and pins a new one. Pointers taken earlier do not stay
 * valid past any of these.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Common.Droid.VKRenderer.DVkCore
{
    /// <summary>
    /// Pins a null-terminated UTF-8 copy of a string so native code can hold a byte pointer to it.
    /// </summary>
    public class FixedUtf8String : IDisposable
    {
        private GCHandle _handle;
        /// <summary>
        /// Byte count including the terminator, e.g. 4 for "abc".
        /// </summary>
        private UInt32 _numBytes;

        public unsafe Byte* StringPtr => (Byte*)_handle.AddrOfPinnedObject().ToPointer();

        public FixedUtf8String(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            byte[] bytes = Encoding.UTF8.GetBytes(s + "\0");
            _handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            _numBytes = (UInt32)bytes.Length;
        }

        public void SetText(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            // Frees the previous buffer first, so any byte pointer taken before this call no
            // longer refers to the text.
            _handle.Free();

            byte[] bytes = Encoding.UTF8.GetBytes(s + "\0");
            _handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            _numBytes = (UInt32)bytes.Length;
        }

        private unsafe string GetString()
        {
            // Decodes all stored bytes, terminator included, then strips every '\0'; this also
            // removes null characters that were inside the original text.
            string str = Encoding.UTF8.GetString(StringPtr, (int)_numBytes);
            // Remove null terminators
            return str.Replace('\0'.ToString(), "");
        }

        ~FixedUtf8String()
        {
            Dispose();
        }

        /// <summary>
        /// Frees only while the handle is allocated, so a finalizer that runs after an explicit
        /// Dispose does not free twice.
        /// </summary>
        public void Dispose()
        {
            bool isNotNull = !(_handle == null);
            if (isNotNull && _handle.IsAllocated)
            {
                _handle.Free();
            }
        }

        public static unsafe implicit operator byte*(FixedUtf8String utf8String)
        {
            return utf8String.StringPtr;
        }

        public static unsafe implicit operator IntPtr(FixedUtf8String utf8String)
        {
            return new IntPtr(utf8String.StringPtr);
        }

        /// <summary>
        /// Each conversion pins a new buffer that the returned object owns.
        /// </summary>
        public static implicit operator FixedUtf8String(string s)
        {
            return new FixedUtf8String(s);
        }

        public static implicit operator String(FixedUtf8String utf8String)
        {
            return utf8String.GetString();
        }
    }
}
