using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Common.Droid.VKRenderer.DVkCore
{
    /// <summary>
    /// Pins a boxed copy of a struct for native calls. Changes made through Pointer do not show in
    /// Object.
    /// </summary>
    public class FixedVar<T> : IDisposable where T : struct
    {
        private GCHandle _handle;

        public unsafe void* Pointer => _handle.AddrOfPinnedObject().ToPointer();

        public readonly uint Size;
        public readonly T Object;

        /// <summary>
        /// Creates a fixed memory buffer to be passed into native memory.
        /// 
        /// TIP: If you just need a pointer for the structure to be passed to a native method, use
        /// the implicit operators below
        /// </summary>
        /// <param name="item"></param>
        public FixedVar(T item)
        {
            Object = item;
            Size = (uint)Marshal.SizeOf<T>();
            // Alloc boxes the struct, so the pinned memory holds a copy of item.
            _handle = GCHandle.Alloc(item, GCHandleType.Pinned);
        }

        public void Dispose()
        {
            // Calling Dispose twice throws, because the handle is already freed. The finalizer
            // checks IsAllocated first, but Dispose does not.
            _handle.Free();
        }

        ~FixedVar()
        {
            if (_handle.IsAllocated)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Allows you to quickly create native structures in an unsafe context with this:
        /// FixedVar&lt;T&gt; fixedVar = myStruct;
        /// </summary>
        /// <param name="val"></param>
        public static implicit operator FixedVar<T>(T val)
        {
            return new FixedVar<T>(val);
        }

    }
}
